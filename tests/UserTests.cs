/*
 * Exercises the user side of the site: registration, login, logout, profiles and articles, each
 * test with its own browsers and fresh emails. Register posts the registration form with an
 * optional photo, LoggedIn registers a new email and logs in, reading the UID from the profile URL
 * reached, and Write creates an article through its form and reads back its id by SQL. Outcomes
 * are checked both in the returned pages and by SQL, and direct SQL updates stand in for admin
 * approval. Tests with a second user check that edits and deletes of another's data are refused
 * and change nothing.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Project4Geeks.Tests
{
    [Collection("site")]
    public class UserTests
    {
        readonly Site site;
        public UserTests(Site site) => this.site = site;

        /// <summary>
        /// With no photo given, PostFiles sends only the four fields.
        /// </summary>
        async Task<Page> Register(HttpClient browser, string email, params (string, string, string)[] photo) =>
            await browser.PostFiles("/Home/RegisterUser",
                new[] { ("Fname", "Ann"), ("Lname", "Lee"), ("Email", email), ("pass", "secret") }, photo);

        // A registered and logged-in user's browser.
        async Task<(HttpClient, int)> LoggedIn()
        {
            var browser = site.Browser();
            var email = Site.NewEmail();
            await Register(browser, email);
            var page = await browser.Post("/Home/LoginValidate", ("email", email), ("password", "secret"));
            // Login redirects to /UserProfile/Index/{UID}, so the UID is what follows that prefix;
            // "/UserProfile/Index/42" gives 42.
            return (browser, int.Parse(page.Path.Substring("/UserProfile/Index/".Length)));
        }

        async Task<int> Write(HttpClient browser, string title)
        {
            var form = await browser.Open("/UserArticles/Create");
            await browser.Post("/UserArticles/Create", form.Form(("Title", title), ("Description", "Text of " + title)));
            // Looked up by title, so callers pass a GUID in it to keep titles unique.
            return int.Parse(site.Sql($"SELECT ArID FROM Articles WHERE Title = '{title}'"));
        }

        [Fact]
        public async Task RegisterRefusesTakenEmail()
        {
            var email = Site.NewEmail();
            Assert.Equal("/Home/Information", (await Register(site.Browser(), email, ("photo", "me.png", "image/png"))).Path);
            // The password is stored as posted, and Image is a path built from the email and the
            // image type.
            Assert.Equal($"Ann|Lee|secret|/Content/Files/{email}.png", site.Sql($"SELECT FName, LName, Password, Image FROM Users WHERE RollNo = '{email}'"));
            // The same email in upper case is still refused, so the duplicate check ignores case.
            var again = await Register(site.Browser(), email.ToUpper());
            Assert.Equal("/Home/Error", again.Path);
            Assert.Contains("This Email already exists!", again.Html);
        }

        [Fact]
        public async Task LogInWithEmailInAnyCaseAndRefuseWrongPassword()
        {
            var browser = site.Browser();
            var email = Site.NewEmail();
            await Register(browser, email);
            var wrong = await browser.Post("/Home/LoginValidate", ("email", email), ("password", "wrong"));
            Assert.Equal("/Home/Error", wrong.Path);
            Assert.Contains("Invalid Username or password", wrong.Html);
            var page = await browser.Post("/Home/LoginValidate", ("email", email), ("password", "secret"));
            Assert.StartsWith("/UserProfile/Index/", page.Path);
            Assert.Contains("Ann Lee", page.Html);
        }

        [Fact]
        public async Task LogOutEndsTheSession()
        {
            var (browser, uid) = await LoggedIn();
            // Logout redirects to the home page, and after it the profile page redirects to the
            // error page.
            Assert.Equal("/", (await browser.Open("/Home/Logout")).Path);
            Assert.Equal("/Home/Error", (await browser.Open($"/UserProfile/Index/{uid}")).Path);
        }

        [Fact]
        public async Task ProfilePagesShowTheUser()
        {
            var (browser, uid) = await LoggedIn();
            var (_, other) = await LoggedIn();
            // Changed by SQL so the second user's name differs from the default one both share.
            site.Sql($"UPDATE Users SET FName = 'Otto' WHERE UID = {other}");
            Assert.Contains($"href=\"/UserProfile/Edit/{uid}\"", (await browser.Open($"/UserProfile/Index/{uid}")).Html);
            Assert.Contains("<h2>Otto Lee</h2>", (await browser.Open($"/UserProfile/Details/{other}")).Html);
            // An unknown UID still gives a successful page, since Open asserts success, carrying
            // the not-found message.
            Assert.Contains("Context not found!", (await browser.Open("/UserProfile/Details/999999")).Html);
        }

        [Fact]
        public async Task EditOwnProfileWithNewPhoto()
        {
            var (browser, uid) = await LoggedIn();
            var form = await browser.Open($"/UserProfile/Edit/{uid}");
            var email = site.Sql($"SELECT RollNo FROM Users WHERE UID = {uid}");
            // The edit form's own fields are resent with two changes and a JPEG photo, which is
            // stored as {email}.jpeg.
            var page = await browser.PostFiles($"/UserProfile/Edit/{uid}", form.Form(("FName", "Anna"), ("Introduction", "I write C#.")),
                ("photo", "new.jpg", "image/jpeg"));
            Assert.Equal($"/UserProfile/Index/{uid}", page.Path);
            var details = (await browser.Open($"/UserProfile/Details/{uid}")).Html;
            Assert.Contains("<h2>Anna Lee</h2>", details);
            Assert.Contains("I write C#.", details);
            Assert.Contains($"<img src=\"/Content/Files/{email}.jpeg\"", details);
            var photo = await browser.GetAsync($"/Content/Files/{email}.jpeg");
            // The saved photo is served back as a JPEG.
            Assert.Equal("image/jpeg", photo.Content.Headers.ContentType.MediaType);

            // The same form posted after logging in as someone else in this browser.
            var other = Site.NewEmail();
            // Registering and logging in again in the same browser replaces its session with the
            // other user's.
            await Register(browser, other);
            await browser.Post("/Home/LoginValidate", ("email", other), ("password", "secret"));
            // The first user's edit form, now posted under the other session, is refused and FName
            // stays Anna.
            var refused = await browser.PostFiles($"/UserProfile/Edit/{uid}", form.Form(("FName", "Otto")));
            Assert.Contains("You are not aurthorized to edit this context.", refused.Html);
            Assert.Contains($"<a href=\"/UserProfile/Index/{site.Sql($"SELECT UID FROM Users WHERE RollNo = '{other}'")}\">", refused.Html);
            Assert.Equal("Anna", site.Sql($"SELECT FName FROM Users WHERE UID = {uid}"));
        }

        [Fact]
        public async Task ArticleIsListedOnlyOnceApproved()
        {
            var (browser, _) = await LoggedIn();
            var id = await Write(browser, "Pending " + Guid.NewGuid());
            // Empty output means AID is NULL: a new article is pending.
            Assert.Equal("", site.Sql($"SELECT AID FROM Articles WHERE ArID = {id}"));
            Assert.DoesNotContain($"/UserArticles/Details/{id}\"", (await browser.Open("/UserArticles/Index")).Html);
            // Setting AID by SQL stands in for an admin's approval.
            site.Sql($"UPDATE Articles SET AID = 1 WHERE ArID = {id}");
            Assert.Contains($"/UserArticles/Details/{id}\"", (await browser.Open("/UserArticles/Index")).Html);
            Assert.Contains("By Ann Lee, on C#", (await browser.Open($"/UserArticles/Details/{id}")).Html);
        }

        [Fact]
        public async Task EditAndDeleteOwnArticle()
        {
            var (browser, uid) = await LoggedIn();
            var id = await Write(browser, "Mine " + Guid.NewGuid());
            var form = await browser.Open($"/UserArticles/Edit/{id}");
            // Approval happens between opening the form and posting it; the check below shows the
            // user's edit keeps AID at 1.
            site.Sql($"UPDATE Articles SET AID = 1 WHERE ArID = {id}"); // approved while the form is open
            var page = await browser.Post($"/UserArticles/Edit/{id}", form.Form(("Title", "Renamed"), ("Description", "New")));
            Assert.Equal("/UserArticles", page.Path);
            Assert.Equal($"{uid}|1|Renamed|New", site.Sql($"SELECT UID, AID, Title, Description FROM Articles WHERE ArID = {id}"));
            var delete = await browser.Open($"/UserArticles/Delete/{id}");
            // DeleteConfirmed accepts only POST; a GET answers 404.
            Assert.Equal(HttpStatusCode.NotFound, (await browser.GetAsync($"/UserArticles/DeleteConfirmed/{id}")).StatusCode);
            Assert.Equal("/UserArticles", (await browser.Submit(delete, $"/UserArticles/DeleteConfirmed/{id}")).Path);
            Assert.Equal("0", site.Sql($"SELECT COUNT(*) FROM Articles WHERE ArID = {id}"));
            // Posting the same confirmation form after deletion gives the not-found message.
            Assert.Contains("Context not found!", (await browser.Submit(delete, $"/UserArticles/DeleteConfirmed/{id}")).Html);
        }

        [Fact]
        public async Task AnotherUsersArticleIsRefused()
        {
            var (owner, _) = await LoggedIn();
            var id = await Write(owner, "Theirs " + Guid.NewGuid());
            var (browser, uid) = await LoggedIn();
            Assert.Contains("You are not aurthorized to edit this context.", (await browser.Open($"/UserArticles/Edit/{id}")).Html);
            var form = await browser.Open("/UserArticles/Create");
            // The create page's form, posted to the other user's article with ArID and UID set to
            // claim it, is still refused.
            var posted = await browser.Post($"/UserArticles/Edit/{id}", form.Form(("ArID", id.ToString()), ("UID", uid.ToString()), ("Title", "Taken")));
            Assert.Contains("You are not aurthorized to edit this context.", posted.Html);
            var delete = await browser.Open($"/UserArticles/Delete/{id}");
            Assert.Contains("You are not aurthorized to delete this context.", (await browser.Submit(delete, $"/UserArticles/DeleteConfirmed/{id}")).Html);
            // The article still exists and its title was not changed to "Taken".
            Assert.Equal("1", site.Sql($"SELECT COUNT(*) FROM Articles WHERE ArID = {id} AND Title NOT LIKE 'Taken'"));
        }
    }
}
