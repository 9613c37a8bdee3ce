using Project4Geeks.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Project4Geeks.Controllers
{
    public class HomeController : Controller
    {
       /// <summary>
       /// One context per controller instance; it is released in Dispose at the end of the request.
       /// </summary>
       Models.projects4geeksEntities dc = new Models.projects4geeksEntities();

        public ActionResult Index()
        {
            return View();
        }

        public ActionResult Error(Information obj)
        {
            return View(obj);
        }
        public ActionResult Login()
        {
            return View();
        }

        /* This function is used to save the User Information; while registration */

        [HttpPost]
        public ActionResult RegisterUser()
        {
            // Object of User Model Class

            User obj = new User();
           string email = Request["Email"];
                 
            var emailTaken = dc.Users.Where(n=>n.RollNo==email).Any();
            if (emailTaken==true)
            {
                Information information = new Information();
                information.Title = "Not A valid Email";
                information.Description = "This Email already exists!";
                information.button = "Try Again";
                information.link = "/Home/login";
                // The Information properties travel as route values in the query string, and Error
                // binds them back into its parameter.
                return RedirectToAction("Error", "Home", information);
             }
           
            /* Fill the Object with User Input in Registration Form */  
            
            obj.RollNo = Request["Email"];
            obj.FName =  Request["Fname"];
            obj.LName =  Request["Lname"];
            obj.Password = Request["pass"];

            /* Saving User Selected Image in Content Folder  */
            for (int i = 0; i < Request.Files.Count; i++)
            { 
                var file = Request.Files[i];

                // Every file gets the same base name per user, so a later file with the same
                // extension overwrites an earlier one. Image keeps the last accepted file.
                var fileName = PhotoFileName(obj.RollNo, file.ContentType);
                if (fileName == null)
                {
                    continue;
                }
                var path = "~/Content/Files/" + fileName;
                obj.Image = "/Content/Files/" + fileName;
                file.SaveAs(Server.MapPath(path));
            }

            /* Save the Object in User Database*/
            dc.Users.Add(obj);
            // Files are written to disk before this save. A failed save leaves them in place.
            dc.SaveChanges();
            /* After Saving    Redirect to Information Page */
            return RedirectToAction("Information", "Home");
        }

        /*validating user  */
        /*passing email and password from the login page and checking whether user is present
         in use table or not. if present it will be redirecting to user profile */
        /*if not redirected to error page  */
        /* Function to Check Whether User Entered Username and Password is valid or not */

        [HttpPost]

        public ActionResult LoginValidate()
        {
            var name = Request["email"];
            var pass = Request["password"];
            List<User> l;
            if (name!=null && pass!=null)
            {
                name = name.ToUpper();
                // The email is upper-cased before matching RollNo, and only exactly one matching
                // row logs in.
                l = dc.Users.Where(n => n.RollNo == name).Where(n => n.Password == pass).ToList();
                if (l.Count == 1)
                {
                    // UserProfileController treats a non-null UserData as logged in, and its Edit
                    // post compares this entity's UID.
                    Session["UserData"] = l[0];
                    return RedirectToAction("Index", "UserProfile", new { id = l[0].UID });
                }
            }
            Information obj = new Information();
            obj.Title = "Login Error";
            obj.Description = "Invalid Username or password";
            obj.button = "Try Again";
            obj.link="/Home/login";

            return RedirectToAction("Error", "Home", obj);
        }

        /// <summary>
        /// Returns null to mean "skip this file". Callers never save a file under a null name.
        /// </summary>
        internal static string PhotoFileName(string rollNo, string contentType)
        {
            // A null content type becomes "", which splits into one part and is rejected below.
            var parts = (contentType ?? "").Split('/');
            if (rollNo == null || parts.Length < 2)
            {
                return null;
            }
            var name = rollNo + "." + parts[1];
            // The name is the roll number plus the MIME subtype, so rollNo "X1" with "image/png"
            // gives "X1.png". Any invalid file-name character or directory part rejects it.
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name != Path.GetFileName(name))
            {
                return null;
            }
            // The built extension must itself map to an image type, so a declared type such as
            // "text/html" yields "X1.html" and is refused.
            if (!MimeMapping.GetMimeMapping(name).StartsWith("image/", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return name;
        }

        /* Function to Go To InformationPage Page */
        public ActionResult Information()
        {
            return View();
        }
       
       /* Function to Logout, We Destory the Session */
        public ActionResult Logout()
        {
            Session["UserData"] = null;
            Session.Abandon();
            Session.Clear();

            return RedirectToAction("Index");

        }

        protected override void Dispose(bool disposing)
        {
            dc.Dispose();
            base.Dispose(disposing);
        }
    }
}
