/*
 * Lets a user logged in through Session["UserData"] list, view, create, edit and delete articles;
 * without that session it redirects to the Home controller's Error action. The index shows only
 * articles whose AID is set, and Create forces AID to null and UID to the session user, so a new
 * article stays off the list until its AID changes. Edit and delete compare the session user's UID
 * with the article's UID. The POST Edit also reloads the stored UID and AID from the database, so
 * the posted form cannot move ownership or change AID. Failures are reported through Information
 * objects sent as route values rather than as HTTP status codes.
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
    public class UserArticlesController : Controller
    {
        private projects4geeksEntities db = new projects4geeksEntities();
        /// <summary>
        /// Unlike the admin controller, this message's link points to the user login page and is
        /// shown by Home's Error action.
        /// </summary>
        public Information LoginToContinue = new Information("Error", "You should login before you continue.", "Click to login", "/Home/login");


        public ActionResult Index()
        {
            if (Session["UserData"] != null)
            {
                // Include eager-loads the related Admin, User and Language, so the view can show
                // them without a separate query for each article.
                var articles = db.Articles.Include(a => a.Admin).Include(a => a.User).Include(a => a.Language);
                // Only articles with an AID are listed. For example, an article just made through
                // Create has AID null and is left out.
                List<Article> Article = articles.Where(n => n.AID != null).ToList();
                return View(Article);
            }

            else
            return RedirectToAction("Error", "Home", LoginToContinue);
        }

        // GET: /UserArticles/Details/5

        public ActionResult Details(int id = 0)
        {
            if (Session["UserData"] != null)
            {
                // Any logged-in user can view any existing article. A missing row goes to the
                // error page instead of a 404.
                Article article = db.Articles.Find(id);
                if (article == null)
                {
                    Information Info = new Information();
                    Info.Title = "Error";
                    Info.link = "/UserArticles/Index";
                    Info.Description = "Context not found!";
                    Info.button = "Go to main page";
                    return RedirectToAction("Error", "Home", Info);
                }
                return View(article);
            }
            else
                return RedirectToAction("Error", "Home", LoginToContinue);
        }

        // GET: /UserArticles/Create

        public ActionResult Create()
        {
            if (Session["UserData"] != null)
            {
                // Each list's ViewBag key matches the Article foreign-key property it fills: AID,
                // UID or LID.
                ViewBag.AID = new SelectList(db.Admins, "AID", "Name");
                ViewBag.UID = new SelectList(db.Users, "UID", "FName");
                ViewBag.LID = new SelectList(db.Languages, "LID", "Language1");
                return View();
            }
            else
                return RedirectToAction("Error", "Home", LoginToContinue);
        }

        // POST: /UserArticles/Create

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(Article article)
        {
            if (Session["UserData"] != null)
            {
                if (ModelState.IsValid)
                {
                    // Add only starts tracking the article, so the UID and AID set below replace
                    // whatever the form posted before SaveChanges runs.
                    db.Articles.Add(article);
                    // The session holds the logged-in User, whose UID becomes the article's owner.
                    User U = Session["UserData"] as User;
                    article.UID = U.UID;
                    article.AID = null;
                    db.SaveChanges();
                    return RedirectToAction("Index");
                }

                // When the model is invalid, the lists are rebuilt with the posted values
                // preselected and the form is shown again.
                ViewBag.AID = new SelectList(db.Admins, "AID", "Name", article.AID);
                ViewBag.UID = new SelectList(db.Users, "UID", "FName", article.UID);
                ViewBag.LID = new SelectList(db.Languages, "LID", "Language1", article.LID);
                return View(article);
            }
            else
                return RedirectToAction("Error", "Home", LoginToContinue);
        }

        // GET: /UserArticles/Edit/5

        public ActionResult Edit(int id = 0)
        {
            if (Session["UserData"] != null)
            {
                Article article = db.Articles.Find(id);
                // The existence check runs before the ownership check, so a missing id reports
                // "not found" rather than "not authorized".
                User U = Session["UserData"] as User;
                if (article == null)
                {
                    Information Info = new Information();
                    Info.Title = "Error";
                    Info.link = "/UserArticles/Index";
                    Info.Description = "Context not found!";
                    Info.button = "Go to main page";
                    return RedirectToAction("Error", "Home", Info);
                }
                // Only the owner may open the edit form. For example, session UID 5 and article
                // UID 7 lead to the error page.
                if (U.UID != article.UID)
                {
                    Information Info = new Information();
                    Info.Title = "Error";
                    Info.link = "/UserArticles/Index";
                    Info.Description = "You are not aurthorized to edit this context.";
                    Info.button = "Go to main page";
                    return RedirectToAction("Error", "Home", Info);
                }
                ViewBag.AID = new SelectList(db.Admins, "AID", "Name", article.AID);
                ViewBag.UID = new SelectList(db.Users, "UID", "FName", article.UID);
                ViewBag.LID = new SelectList(db.Languages, "LID", "Language1", article.LID);
                return View(article);
            }
            else
                return RedirectToAction("Error", "Home", LoginToContinue);
        }

        // POST: /UserArticles/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(Article article)
        {
            if (Session["UserData"] != null)
            {
                User U = Session["UserData"] as User;
                if (ModelState.IsValid)
                {
                    // storedUID stays null unless the posted UID matches the session user and the
                    // row still exists, and a null value forces the error branch.
                    object storedUID = null;
                    if (U.UID == article.UID)
                    {
                        // GetDatabaseValues queries the current row for the attached key and
                        // returns null if the row has been deleted.
                        db.Articles.Attach(article);
                        var storedValues = db.Entry(article).GetDatabaseValues();
                        if (storedValues != null)
                        {
                            storedUID = storedValues["UID"];
                            // AID is taken from the stored row, so a posted AID is discarded. The
                            // cast is needed because property values come back as object.
                            article.AID = (int?)storedValues["AID"];
                        }
                    }
                    // For example, with session UID 5, posting UID 5 for a row stored with UID 7
                    // fails here because 7 ≠ 5. Posting UID 7 fails at the first test and leaves
                    // storedUID null. object.Equals compares the boxed ids by value.
                    if (U.UID == article.UID && storedUID != null && object.Equals(storedUID, article.UID))
                    {
                        // Modified writes every column from the attached entity, which now carries
                        // the stored AID.
                        db.Entry(article).State = EntityState.Modified;
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    else
                    {
                        Information Info = new Information();
                        Info.Title = "Error";
                        Info.link = "/UserArticles/Index";
                        Info.Description = "You are not aurthorized to edit this context.";
                        Info.button = "Go to main page";
                        return RedirectToAction("Error", "Home", Info);
                    }

                }

                // Reached only when the model state is invalid. The form is redisplayed with the
                // posted values.
                ViewBag.AID = new SelectList(db.Admins, "AID", "Name", article.AID);
                ViewBag.UID = new SelectList(db.Users, "UID", "FName", article.UID);
                ViewBag.LID = new SelectList(db.Languages, "LID", "Language1", article.LID);
                return View(article);
            }
            else
                return RedirectToAction("Error", "Home", LoginToContinue);
        }

        // GET: /UserArticles/Delete/5

        public ActionResult Delete(int id = 0)
        {
            if (Session["UserData"] != null)
            {
                // No ownership check happens here; DeleteConfirmed applies it before anything is
                // removed.
                Article article = db.Articles.Find(id);
                if (article == null)
                {
                    Information Info = new Information();
                    Info.Title = "Error";
                    Info.link = "/UserArticles/Index";
                    Info.Description = "Context not found!";
                    Info.button = "Go to main page";
                    return RedirectToAction("Error", "Home", Info);
                }
                return View(article);
            }
            else
                return RedirectToAction("Error", "Home", LoginToContinue);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            if (Session["UserData"] != null)
            {
                User U = Session["UserData"] as User;
                Article article = db.Articles.Find(id);
                if (article == null)
                {
                    Information Missing = new Information();
                    Missing.Title = "Error";
                    Missing.link = "/UserArticles/Index";
                    Missing.Description = "Context not found!";
                    Missing.button = "Go to main page";
                    return RedirectToAction("Error", "Home", Missing);
                }
                // The UID compared here comes from the database row, not from the form, so only
                // the stored owner can delete.
                if (U.UID == article.UID)
                {
                    db.Articles.Remove(article);
                    db.SaveChanges();
                    return RedirectToAction("Index");
                }
                Information Info = new Information();
                Info.Title = "Error";
                Info.link = "/UserArticles/Index";
                Info.Description = "You are not aurthorized to delete this context.";
                Info.button = "Go to main page";
                return RedirectToAction("Error", "Home", Info);
            }
            else
                return RedirectToAction("Error", "Home", LoginToContinue);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the context shared by every action before the base controller is disposed.
            db.Dispose();
            base.Dispose(disposing);
        }
    }
}
