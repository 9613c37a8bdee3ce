/*
 * Serves the admin pages for articles: listing pending and approved ones, approving, viewing,
 * creating, editing and deleting them through the Entity Framework context held in db. Every
 * action first checks that Session["AdminData"] is set and otherwise redirects to the Error action
 * of the Admin controller with LoginToContinue as route values. An article counts as pending while
 * its AID is null. Approve fills AID with the signed-in admin's AID, which moves the article from
 * the Index list to the Approved list. Create and Edit rebuild their three dropdown lists whenever
 * they show the form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Project4Geeks.Models;

namespace Project4Geeks.Controllers
{
    public class AdminArticlesController : Controller
    {
        /// <summary>
        /// One context per controller instance, released in Dispose; every action below queries and
        /// saves through it.
        /// </summary>
        private projects4geeksEntities db = new projects4geeksEntities();

        /// <summary>
        /// Passed as route values on each redirect taken when no admin is stored in the session.
        /// </summary>
        public Information LoginToContinue = new Information(
            "Error", 
            "You should login before you continue.", 
            "Click to login", 
            "/Admin/index");

        // GET: AdminArticles
        public ActionResult Index()
        {
            if (Session["AdminData"] != null)
            {
                // Pending articles are those no admin has approved yet, marked by a null AID.
                var newArt = db.Articles.Where(n => n.AID == null);
                return View(newArt.ToList());
            }
            return RedirectToAction("Error", "Admin", LoginToContinue);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Approve(int id)
        {
            if (Session["AdminData"] != null)
            {
                var article = db.Articles.Find(id);
                if (article == null)
                {
                    return HttpNotFound();
                }
                // Records the approving admin; a non-null AID is what makes the article appear in
                // Approved instead of Index.
                article.AID = (Session["AdminData"] as Admin).AID;
                // Marks every property as changed, so SaveChanges writes the whole row and not
                // just AID.
                db.Entry(article).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            return RedirectToAction("Error", "Admin", LoginToContinue);
        }
        public ActionResult Approved()
        {
            if (Session["AdminData"] != null)
            {
                var approvedArticles = db.Articles.Where(n => n.AID != null);
                return View(approvedArticles.ToList());
            }
            return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        // GET: AdminArticles/Details/5
        public ActionResult Details(int id = 0, bool Approved = false)
        {
            if (Session["AdminData"] != null)
            {
                Article article = db.Articles.Find(id);
                if (article == null)
                {
                    return HttpNotFound();
                }
                // Stored in the session rather than the model, so it stays set for later requests
                // in the same session until Details runs again.
                Session["Approved"] = Approved;
                return View(article);
            }
            return RedirectToAction("Error", "Admin", LoginToContinue);
        }
        // GET: AdminArticles/Create
        public ActionResult Create()
        {
            if (Session["AdminData"] != null)
            {
                // ViewBag keys match the Article foreign key property names AID, UID and LID, and
                // each list shows a name column while posting the key.
                ViewBag.AID = new SelectList(db.Admins, "AID", "Name");
                ViewBag.UID = new SelectList(db.Users, "UID", "FName");
                ViewBag.LID = new SelectList(db.Languages, "LID", "Language1");
                return View();
            }
            return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        // POST: AdminArticles/Create
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(Article article)
        {
            if (Session["AdminData"] != null)
            {
                if (ModelState.IsValid)
                {
                    db.Articles.Add(article);
                    db.SaveChanges();
                    return RedirectToAction("Index");
                }

                // ViewBag does not survive between requests, so an invalid post rebuilds the lists
                // with the posted values preselected before redisplaying the form.
                ViewBag.AID = new SelectList(db.Admins, "AID", "Name", article.AID);
                ViewBag.UID = new SelectList(db.Users, "UID", "FName", article.UID);
                ViewBag.LID = new SelectList(db.Languages, "LID", "Language1", article.LID);
                return View(article);
            }
            return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        // GET: AdminArticles/Edit/5
        public ActionResult Edit(int id = 0)
        {
            if (Session["AdminData"] != null)
            {
                Article article = db.Articles.Find(id);
                if (article == null)
                {
                    return HttpNotFound();
                }
                ViewBag.AID = new SelectList(db.Admins, "AID", "Name", article.AID);
                ViewBag.UID = new SelectList(db.Users, "UID", "FName", article.UID);
                ViewBag.LID = new SelectList(db.Languages, "LID", "Language1", article.LID);
                return View(article);
            }
            return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        // POST: AdminArticles/Edit/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(Article article)
        {
            if (Session["AdminData"] != null)
            {
                if (ModelState.IsValid)
                {
                    // The posted article is attached as modified, so every column is overwritten
                    // with the submitted values, and fields missing from the post are saved as
                    // their defaults.
                    db.Entry(article).State = EntityState.Modified;
                    db.SaveChanges();
                    return RedirectToAction("Index");
                }
                ViewBag.AID = new SelectList(db.Admins, "AID", "Name", article.AID);
                ViewBag.UID = new SelectList(db.Users, "UID", "FName", article.UID);
                ViewBag.LID = new SelectList(db.Languages, "LID", "Language1", article.LID);
                return View(article);
            }
            return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        // GET: AdminArticles/Delete/5
        public ActionResult Delete(int id = 0)
        {
            if (Session["AdminData"] != null)
            {
                Article article = db.Articles.Find(id);
                if (article == null)
                {
                    return HttpNotFound();
                }
                // Only shows the confirmation page; the row is removed by DeleteConfirmed on POST.
                return View(article);
            }
            return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            if (Session["AdminData"] != null)
            {
                Article article = db.Articles.Find(id);
                if (article == null)
                {
                    return HttpNotFound();
                }
                // Remove followed by SaveChanges issues the delete; an id that is already gone
                // makes Find return null above, giving a 404 instead.
                db.Articles.Remove(article);
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the context created together with this controller.
            db.Dispose();
            base.Dispose(disposing);
        }
    }
}
