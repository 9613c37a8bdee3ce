/*
 * Serves admin-only create, read, update and delete pages over the Users table. Every action first
 * checks that Session["AdminData"] is set; if it is not, it redirects to the Admin controller's
 * Error action with the LoginToContinue message. All actions share one data context per controller
 * instance, and Dispose releases it. CreateUser reads raw Request fields instead of its bound
 * parameter, rejects an email already stored as a RollNo, rejects more than one upload, and writes
 * the photo to disk before adding the row. Deletion takes two steps: Delete shows the record and
 * DeleteConfirmed removes it.
 */
using Project4Geeks.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Project4Geeks.Controllers
{
    public class AdminUsersController : Controller
    {
        /// <summary>
        /// Every action reads and writes through this context, so changes tracked in one request go
        /// out together on SaveChanges.
        /// </summary>
        private projects4geeksEntities db = new projects4geeksEntities();
        /// <summary>
        /// Passed as route values to the Error action, so its public properties become route values
        /// on the redirect.
        /// </summary>
        public Information LoginToContinue = new Information("Error", "You should login before you continue.", "Click to login", "/Admin/index");
        // GET: /AdminUsers/

        public ActionResult Index()
        {
            // The same null check on the session key guards every action in this controller.
            if(Session["AdminData"]!=null)
                return View(db.Users.ToList());
            else
                return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        
        // GET: /AdminUsers/Details/5

        public ActionResult Details(int id = 0)
        {
            if (Session["AdminData"] != null)
            {
                // Find looks the row up by primary key. When the route has no id, id falls back to
                // 0, and a null result becomes a 404.
                User user = db.Users.Find(id);
                if (user == null)
                {
                    return HttpNotFound();
                }
                return View(user);
            }
            else
                return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        // GET: /AdminUsers/Create

        public ActionResult Create()
        {
            if (Session["AdminData"] != null)
                return View();
            else
                return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        [HttpPost]
        public ActionResult CreateUser(User user)
        {
            if (Session["AdminData"] != null) { 
            var email = Request["Email"];
            // The email is saved into RollNo (see below), so the duplicate check compares against
            // RollNo. The bound user parameter is never read.
            var matches = db.Users.Where(n => n.RollNo == email);
            if (matches.Any())
            {
                Information I = new Information();
                I.Title = "Not A valid Email";
                I.Description = "This Email already exists!";
                I.button = "Try Again";
                I.link = "/AdminUsers/Index";
                return RedirectToAction("Error", "Admin", I);
            }


            User newUser = new User();
            newUser.FName = Request["Fname"];
            newUser.LName = Request["Lname"];
            newUser.Password = Request["pass"];
            newUser.RollNo = Request["Email"];
            // Two or more files are rejected before anything is written. With zero files the user
            // is saved with no Image.
            if(Request.Files.Count > 1)
            {
                Information Info = new Information();
                Info.Title = "Error";
                Info.Description = "You can upload only 1 image.";
                Info.button = "Back";
                Info.link = "/AdminUsers/Index";
                return RedirectToAction("Error", "Admin", Info);
            }
            for(int i=0;i< Request.Files.Count; i++)
            {
                HttpPostedFileBase file = Request.Files[i];
                // A null name skips that file, leaving Image unset for it.
                string fileName = HomeController.PhotoFileName(newUser.RollNo, file.ContentType);
                if (fileName == null)
                {
                    continue;
                }
                string path = "~/Content/Files/" + fileName;
                // Image stores the app-relative URL that pages use, while SaveAs needs the
                // physical path that MapPath returns.
                newUser.Image =  "/Content/Files/" + fileName;
                file.SaveAs(Server.MapPath(path));
            }
            // The row is added only after the file has been written, so an exception from SaveAs
            // leaves no new user.
            db.Users.Add(newUser);
            db.SaveChanges();
            return RedirectToAction("index");
            }
            else
                return RedirectToAction("Error", "Admin", LoginToContinue);
        }
        
        // GET: /AdminUsers/Edit/5

        public ActionResult Edit(int id = 0)
        {
            if(Session["AdminData"] != null)
            { 
                User user = db.Users.Find(id);
                if (user == null)
                {
                    return HttpNotFound();
                }
                return View(user);
            }
            else
                return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        // POST: /AdminUsers/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(User user)
        {
            if (Session["AdminData"] != null)
            {
                if (ModelState.IsValid)
                {
                    // Marking the entity Modified attaches it and writes every mapped column from
                    // the posted values, not only the changed ones.
                    db.Entry(user).State = EntityState.Modified;
                    db.SaveChanges();
                    return RedirectToAction("Index");
                }
            


            // An invalid model redisplays the form with the posted values.
            return View(user);
            }
            else
                return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        // GET: /AdminUsers/Delete/5

        public ActionResult Delete(int id = 0)
        {
            if (Session["AdminData"] != null)
            {
                User user = db.Users.Find(id);
                if (user == null)
                {
                    return HttpNotFound();
                }
                return View(user);
            }
            else
                return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            if (Session["AdminData"] != null)
            {
                // The row is reloaded by id so that an id that no longer exists gives a 404
                // instead of reaching Remove.
                User user = db.Users.Find(id);
                if (user == null)
                {
                    return HttpNotFound();
                }
                db.Users.Remove(user);
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            else
                return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the shared context before the base controller is disposed.
            db.Dispose();
            base.Dispose(disposing);
        }
    }
}
