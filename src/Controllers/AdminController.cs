/*
 * Authenticates administrators against the Admins table and keeps the matched Admin entity in
 * Session["AdminData"], which the language actions check before reading or adding languages. A
 * failed login or a missing session both redirect to the Error action with an Information object
 * as route values, so the Error view can show a title, description, button text and link. Logout
 * clears the session, after which the guarded actions fall back to the login prompt.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Project4Geeks.Models;

namespace Project4Geeks.Controllers
{
    public class AdminController : Controller
    {
        projects4geeksEntities db = new projects4geeksEntities();
        /// <summary>
        /// Shared message for guarded actions reached without an admin in session; its link leads
        /// back to the login page.
        /// </summary>
        public Information LoginToContinue = new Information("Error", "You should login before you continue.", "Click to login", "/Admin/index");
        // GET: Admin
        public ActionResult Index()
        {
            return View();
        }
        [HttpPost]
        public ActionResult LoginCheck(Admin Obj )
        {
            // Name and Password must both match; when several rows match, only the first is stored
            // in the session.
            var list =  db.Admins.Where(n => n.Name == Obj.Name).Where(n => n.Password == Obj.Password).ToList();
            if (list.Any())
            {
                Session["AdminData"] = list[0]; 
                return RedirectToAction("Index", "AdminUsers");
            }
            else
            {
                var Obj1 = new Information();
                Obj1.Title = "Error";
                Obj1.button = "Try again";
                Obj1.Description = "Invalid user or password";
                Obj1.link = "/Admin/index";
                // Obj1 travels as route values on the redirect and is rebuilt by model binding in
                // Error.
                return RedirectToAction("Error", "Admin", Obj1);

            }
            
        }
        public ActionResult  Languages()
        {
            if (Session["AdminData"] != null)
                return View(db.Languages.ToList());
            else
                return RedirectToAction("Error", "Admin", LoginToContinue);
        }
        [HttpPost]
        public ActionResult AddLanguages(Language Obj)
        {
            if (Session["AdminData"] != null)
            {
                // Obj is bound straight from the posted form and saved as a new row.
                db.Languages.Add(Obj);
                db.SaveChanges();
                return RedirectToAction("Languages");
            }
            else
                return RedirectToAction("Error", "Admin", LoginToContinue);
        }
        public ActionResult Logout ()
        {
            // Abandon ends the session once the request finishes, while RemoveAll empties its
            // items at once.
            Session.Abandon();
            Session.RemoveAll();
            return RedirectToAction("Index");
        }
        public ActionResult Error(Information Obj)
        {
            return View(Obj);
        }

        protected override void Dispose(bool disposing)
        {
            db.Dispose();
            base.Dispose(disposing);
        }
    }
}
