/*
 * Lets a logged-in administrator list, approve, view, create, edit and delete Project rows through
 * Entity Framework. Each action first checks that Session["AdminData"] holds a value, and
 * otherwise redirects to the Admin controller's Error action with the LoginToContinue message. A
 * project counts as approved once its AID column is set, so Index and Approved split the table on
 * AID being null, and Approve fills AID from the admin stored in session.
 */
namespace Project4Geeks.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using Project4Geeks.Models;

    public class AdminProjectsController : Controller
    {
        /// <summary>
        /// One context per controller instance, shared by every action and released in Dispose.
        /// </summary>
        private projects4geeksEntities db = new projects4geeksEntities();

        //  It will be redirected from admin controller for information dispaly.

        public Information LoginToContinue = new Information("Error", "You should login before you continue.", "Click to login", "/Admin/index");
        

        // GET: /AdminProjects/

        public ActionResult Index()
        {
            if (Session["AdminData"] != null)
            {

                IQueryable<Project> NonApprovedProjects;

                // A null AID marks a project no admin has approved yet; Approved uses the opposite
                // filter, so each project shows in exactly one list.
                NonApprovedProjects = db.Projects.Where(n => n.AID == null);

                // ToList runs the query here, while the context is still alive, rather than during
                // view rendering.
                return View(NonApprovedProjects.ToList());
            }

            return RedirectToAction("Error", "Admin", LoginToContinue);
        }


        public ActionResult Approved()
        {
            if (Session["AdminData"] != null)
            {

                IQueryable<Project> ApprovedProjects;

                ApprovedProjects = db.Projects.Where(n => n.AID != null);

                return View(ApprovedProjects.ToList());
            }

            return RedirectToAction("Error", "Admin", LoginToContinue);
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Approve(int id)
        {
            if (Session["AdminData"] != null)
            {
                // Find looks the row up by primary key and returns null when there is none, which
                // becomes a 404 below.
                Project project = db.Projects.Find(id);
                if (project == null)
                {
                    return HttpNotFound();
                }

                // Approval records which admin approved it: the session object is read as Admin
                // and its AID is copied onto the project, which moves it from Index to Approved.
                project.AID = (Session["AdminData"] as Admin).AID;
                db.Entry(project).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("index");
            }

            return RedirectToAction("Error", "Admin", LoginToContinue);
        }


        /// <summary>
        /// Both parameters have defaults, so a request without id asks Find for key 0.
        /// </summary>
        public ActionResult Details(int id = 0, bool Approved = false)
        {

            if (Session["AdminData"] != null)
            {
                Project project = db.Projects.Find(id);
                if (project == null)
                {
                    return HttpNotFound();
                }

                // The Approved flag is kept in session rather than ViewBag, so it survives past
                // this request until the next Details call overwrites it.
                Session["Approved"] = Approved;

                return View(project);
            }

            return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        // GET: /AdminProjects/Create

        public ActionResult Create()
        {

            if (Session["AdminData"] != null)
            {
                // The three lists feed the admin, language and user dropdowns; nothing is
                // preselected for a new project.
                ViewBag.AID = new SelectList(db.Admins, "AID", "Name");
                ViewBag.LID = new SelectList(db.Languages, "LID", "Language1");
                ViewBag.UID = new SelectList(db.Users, "UID", "FName");
                return View();
            }

            return RedirectToAction("Error", "Admin", LoginToContinue);

        }

        // POST: /AdminProjects/Create

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(Project project)
        {

            if (Session["AdminData"] != null)
            {
                if (ModelState.IsValid)
                {
                    // The bound project is saved as posted, including any AID chosen in the form,
                    // so it may be created already approved.
                    db.Projects.Add(project);
                    db.SaveChanges();
                    return RedirectToAction("Index");
                }

                // ViewBag does not survive between requests, so the dropdowns are rebuilt on a
                // failed validation, preselecting the values the form sent.
                ViewBag.AID = new SelectList(db.Admins, "AID", "Name", project.AID);
                ViewBag.LID = new SelectList(db.Languages, "LID", "Language1", project.LID);
                ViewBag.UID = new SelectList(db.Users, "UID", "FName", project.UID);
                return View(project);
            }
            return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        // GET: /AdminProjects/Edit/5

        public ActionResult Edit(int id = 0)
        {

            if (Session["AdminData"] != null)
            {
                Project project = db.Projects.Find(id);
                if (project == null)
                {
                    return HttpNotFound();
                }
                ViewBag.AID = new SelectList(db.Admins, "AID", "Name", project.AID);
                ViewBag.LID = new SelectList(db.Languages, "LID", "Language1", project.LID);
                ViewBag.UID = new SelectList(db.Users, "UID", "FName", project.UID);
                return View(project);
            }

            return RedirectToAction("Error", "Admin", LoginToContinue);

        }

        // POST: /AdminProjects/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(Project project)
        {

            if (Session["AdminData"] != null)
            {
                if (ModelState.IsValid)
                {
                    // Marking the attached entity Modified makes SaveChanges update every mapped
                    // column from the posted values, not just the changed ones.
                    db.Entry(project).State = EntityState.Modified;
                    db.SaveChanges();
                    return RedirectToAction("Index");
                }
                ViewBag.AID = new SelectList(db.Admins, "AID", "Name", project.AID);
                ViewBag.LID = new SelectList(db.Languages, "LID", "Language1", project.LID);
                ViewBag.UID = new SelectList(db.Users, "UID", "FName", project.UID);
                return View(project);
            }
            return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        // GET: /AdminProjects/Delete/5

        public ActionResult Delete(int id = 0)
        {

            if (Session["AdminData"] != null)
            {
                Project project = db.Projects.Find(id);
                if (project == null)
                {
                    return HttpNotFound();
                }
                // This GET only shows the project; the row is removed by the POST to
                // DeleteConfirmed.
                return View(project);
            }

            return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            if (Session["AdminData"] != null)
            {
                // The row is looked up again instead of trusting the confirmation page, so an
                // already deleted id gives 404.
                Project project = db.Projects.Find(id);
                if (project == null)
                {
                    return HttpNotFound();
                }
                db.Projects.Remove(project);
                db.SaveChanges();
                return RedirectToAction("Index");
            }

            return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        protected override void Dispose(bool disposing)
        {
            // The context is released before the base controller's own cleanup.
            db.Dispose();
            base.Dispose(disposing);
        }

    }
}
