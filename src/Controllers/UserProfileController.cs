/*
 * Shows and edits user profiles for a visitor who is logged in, meaning
 * HomeController.LoginValidate has put a User into Session["UserData"]. Each action checks that
 * session entry, loads the user by id from the shared context, and otherwise redirects to
 * Home/Error with an Information object whose properties travel as route values. The POST Edit
 * also requires the session user's UID to match the posted one before it stores any uploaded
 * photos and writes the changes.
 */
using System;
using System.Data;
using System.Data.Entity;
using System.IO;
using System.Web;
using System.Web.Mvc;
using Project4Geeks.Models;
namespace Project4Geeks.Controllers
{
    public class UserProfileController : Controller
    {
        private projects4geeksEntities db = new projects4geeksEntities();
        /// <summary>
        /// Passed to Home/Error whenever Session["UserData"] is empty; its four values become
        /// query-string values that Error binds back into an Information.
        /// </summary>
        public Information LoginToContinue = new Information("Error", "You should login before you continue.", 
            "Click to login", "/Home/login");


        public ActionResult Index(int id)
        {

            User user = db.Users.Find(id);
            if (Session["UserData"] != null) // ensuring that user is logged in
            {
                if (user == null)
                {
                    Information info = new Information();
                    info.Title = "Error";
                    info.link = "/UserArticles/Index";
                    info.Description = "Context not found!";
                    info.button = "Go to main page";
                    return RedirectToAction("Error", "Home", info);
                }
                return View(user);
            }
            return RedirectToAction("Error","Home",LoginToContinue);
        }
        
        /* to see detailed user profile */

        public ActionResult Details(int id)     
        {
            if (Session["UserData"] != null)
            {
                User user = db.Users.Find(id);
                if (user == null)
                {
                    Information info = new Information();
                    info.Title = "Error";
                    info.link = "/UserArticles/Index";
                    info.Description = "Context not found!";
                    info.button = "Go to main page";
                    return RedirectToAction("Error", "Home", info);
                }
                return View(user);
            }
            return RedirectToAction("Error", "Home", LoginToContinue);
        }

     /* edit user profile*/
        public ActionResult Edit(int id)
        {
            if (Session["UserData"] != null)
            {
                User user = db.Users.Find(id);
                if (user == null)
                {
                    Information info = new Information();
                    info.Title = "Error";
                    info.link = "/UserArticles/Index";
                    info.Description = "Context not found!";
                    info.button = "Go to main page";
                    return RedirectToAction("Error", "Home", info);
                }
                return View(user);
            }
            return RedirectToAction("Error", "Home", LoginToContinue);
            
        }
        /* editted information is registored here */
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(User user)
        {
            if (Session["UserData"] != null)
            {
                User u = Session["UserData"] as User;
                // Both checks must pass: a posted form carrying another user's UID is never saved,
                // even when it is valid.
                if (ModelState.IsValid && u.UID == user.UID)
                {

                    // Each file that gets a name overwrites user.Image, so with several accepted
                    // files the last one wins; with none, the posted Image value is kept.
                    for (int i = 0; i < Request.Files.Count; i++)
                    {
                        var file = Request.Files[i];

                        // Files whose content type does not give an image name are skipped rather
                        // than failing the request.
                        var fileName = PhotoFileName(user.RollNo, file.ContentType);
                        if (fileName == null)
                        {
                            continue;
                        }
                        var path = "~/Content/Files/" + fileName;
                        user.Image = "/Content/Files/" + fileName;
                        file.SaveAs(Server.MapPath(path));
                    }
                    // Attaches the posted object and marks it wholly modified, so every column is
                    // written from the form's values, not only the changed ones.
                    db.Entry(user).State = EntityState.Modified;
                    db.SaveChanges();
                    return RedirectToAction("Index", new { id = user.UID });
                }
                // An invalid form for the user's own profile is shown again with its errors; any
                // other UID gets an error that links back to the session user's own profile.
                if (u.UID == user.UID)
                {
                    return View(user);
                }
                else
                {
                    Information info = new Information();
                    info.Title = "Error";
                    info.link = "/UserProfile/Index/" + u.UID;
                    info.Description = "You are not aurthorized to edit this context.";
                    info.button = "Go to main page";
                    return RedirectToAction("Error", "Home", info);
                }
            }
            return RedirectToAction("Error", "Home", LoginToContinue);
            
        }

        /// <summary>
        /// Builds "&lt;rollNo&gt;.&lt;subtype&gt;" from the content type, e.g. "AB12" and
        /// "image/png" give "AB12.png". A null rollNo, or a type with no slash (null becomes "",
        /// which splits into one part), gives null. Names holding invalid or path characters, or
        /// whose extension does not map to an image MIME type, also give null.
        /// </summary>
        private static string PhotoFileName(string rollNo, string contentType)
        {
            var parts = (contentType ?? "").Split('/');
            if (rollNo == null || parts.Length < 2)
            {
                return null;
            }
            var name = rollNo + "." + parts[1];
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name != Path.GetFileName(name))
            {
                return null;
            }
            if (!MimeMapping.GetMimeMapping(name).StartsWith("image/", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return name;
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the context that this controller instance created.
            db.Dispose();
            base.Dispose(disposing);
        }
    }
}
