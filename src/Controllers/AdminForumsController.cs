/*
 * Moderates forum questions, with AID as the state: null means pending (Index) and non-null means
 * approved (Approved). Approve stamps a pending question with the AID of the admin that LoginCheck
 * stored in Session["AdminData"], which moves it from the pending list to the approved one. Each
 * action checks that session entry first and otherwise redirects to AdminController's Error action
 * with LoginToContinue. Details keeps the caller's Approved flag in session for the view, and
 * DeleteConfirmed removes a question and returns to the list named by page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data.Entity;

using Project4Geeks.Models;

namespace Project4Geeks.Controllers
{
    public class AdminForumsController : Controller
    {
        private projects4geeksEntities db = new projects4geeksEntities();

        public Information LoginToContinue = new Information("Error", "You should login before you continue.", "Click to login", "/Admin/index");
        public ActionResult Index()
        {
            if (Session["AdminData"] != null)
            {
                // The Includes eager-load Admin, Language and User, so the list view gets them in
                // one query.
                var questions = db.Questions.Include(q => q.Admin).Include(q => q.Language).Include(q => q.User);
                var list = questions.Where(n => n.AID == null);
                return View(list.ToList());
            }
            else
                return RedirectToAction("Error", "Admin", LoginToContinue);
        }
        public ActionResult Approved()
        {
            if (Session["AdminData"] != null)
            {
                var questions = db.Questions.Include(q => q.Admin).Include(q => q.Language).Include(q => q.User);
                var list = questions.Where(n => n.AID != null);
                return View(list.ToList());
            }
            else
                return RedirectToAction("Error", "Admin", LoginToContinue);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Approve(int id)
        {
            if (Session["AdminData"] != null)
            {
                Question question = db.Questions.Find(id);
                if (question == null)
                {
                    return HttpNotFound();
                }
                // The session holds the Admin entity from LoginCheck, and its AID marks who
                // approved the question.
                question.AID = (Session["AdminData"] as Admin).AID;
                // Marking the entry Modified makes SaveChanges write the new AID.
                db.Entry(question).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            else
                return RedirectToAction("Error", "Admin", LoginToContinue);
        }
        public ActionResult Details(int id,bool Approved)
        {
            if (Session["AdminData"] != null)
            {
                Question question = db.Questions.Find(id);
                if (question == null)
                {
                    return HttpNotFound();
                }
                // The flag goes into session rather than the model, so the view can tell which
                // list the question came from.
                Session["Approved"] = Approved;
                return View(question);
            }
            else
                return RedirectToAction("Error", "Admin", LoginToContinue);
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id,string page)
        {
            if (Session["AdminData"] != null)
            {
                Question question = db.Questions.Find(id);
                if (question == null)
                {
                    return HttpNotFound();
                }
                db.Questions.Remove(question);
                db.SaveChanges();
                // Only the exact value "Index" returns to the pending list; any other value,
                // including null, goes to Approved.
                if(page== "Index")
                    return RedirectToAction("Index");
                else
                    return RedirectToAction("Approved");

            }
            else
                return RedirectToAction("Error", "Admin", LoginToContinue);
        }

        protected override void Dispose(bool disposing)
        {
            db.Dispose();
            base.Dispose(disposing);
        }


    }
} 
