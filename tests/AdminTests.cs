/*
 * Drives the admin area end to end over HTTP against the shared running site, checking outcomes
 * both in returned pages and directly in the database through Site.Sql. Each test first calls
 * Admin, which logs in with fixed credentials and returns the cookie-holding client whose session
 * the later requests reuse. NewUser inserts a user row by SQL, bypassing the pages. Fresh
 * GUID-based emails and titles keep tests apart while they share one database. Deletes and
 * approvals go through the form on the page via Submit, after checking that a plain GET to the
 * same action answers 404.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Project4Geeks.Tests
{
    [Collection("site")]
    public class AdminTests
    {
        readonly Site site;
        public AdminTests(Site site) => this.site = site;

        async Task<HttpClient> Admin()
        {
            var browser = site.Browser();
            // Success is judged by the path reached after redirects: a good login lands on
            // /AdminUsers, anything else fails the test here.
            Assert.Equal("/AdminUsers", (await browser.Post("/Admin/LoginCheck", ("Name", "admin"), ("Password", "admin"))).Path);
            return browser;
        }

        string NewUser()
        {
            var email = Site.NewEmail();
            // RollNo is the column holding the user's email; the trailing last_insert_rowid()
            // makes sqlite3 print the new UID, which is returned as text for use in URLs and SQL.
            return site.Sql($"INSERT INTO Users (FName, LName, RollNo, Password) VALUES ('Ann', 'Lee', '{email}', 'x'); SELECT last_insert_rowid();");
        }

        [Fact]
        public async Task LogInRefusesWrongPasswordAndLogOutEndsTheSession()
        {
            var browser = site.Browser();
            var wrong = await browser.Post("/Admin/LoginCheck", ("Name", "admin"), ("Password", "wrong"));
            Assert.Equal("/Admin/Error", wrong.Path);
            Assert.Contains("Invalid user or password", wrong.Html);
            browser = await Admin();
            Assert.Equal("/Admin", (await browser.Open("/Admin/Logout")).Path);
            // After logout the session no longer passes the admin check, so a protected page
            // redirects to the error page instead of rendering.
            Assert.Equal("/Admin/Error", (await browser.Open("/AdminUsers/Index")).Path);
        }

        [Fact]
        public async Task AddedLanguageIsListed()
        {
            var browser = await Admin();
            var page = await browser.Post("/Admin/AddLanguages", ("Language1", "Haskell"));
            Assert.Equal("/Admin/Languages", page.Path);
            Assert.Contains("<li>Haskell</li>", page.Html);
        }

        [Fact]
        public async Task CreateUserRefusesTakenEmailAndSecondImageAndSavesNoOtherFile()
        {
            var browser = await Admin();
            var email = Site.NewEmail();
            var fields = new[] { ("Fname", "Cy"), ("Lname", "Dee"), ("Email", email), ("pass", "pw") };
            // The photo is stored under the email as its file name, with the extension taken from
            // the image/png type, as the Details check below expects.
            var page = await browser.PostFiles("/AdminUsers/CreateUser", fields, ("photo", "cy.png", "image/png"));
            Assert.Contains($"<td>{email}</td>", page.Html);
            var uid = site.Sql($"SELECT UID FROM Users WHERE RollNo = '{email}'");
            Assert.Contains($"<img src=\"/Content/Files/{email}.png\"", (await browser.Open($"/AdminUsers/Details/{uid}")).Html);
            // The same fields posted again, without a file, hit the duplicate-email check.
            Assert.Contains("This Email already exists!", (await browser.PostFiles("/AdminUsers/CreateUser", fields)).Html);
            // Tuples are mutable value types held in the array, so this changes the email in place
            // for the following posts.
            fields[2].Item2 = "other" + email;
            var two = await browser.PostFiles("/AdminUsers/CreateUser", fields, ("a", "a.png", "image/png"), ("b", "b.png", "image/png"));
            Assert.Equal("/Admin/Error", two.Path);
            Assert.Contains("You can upload only 1 image.", two.Html);
            // The two-image request is refused before any row is written, so no user with that
            // email exists.
            Assert.Equal("0", site.Sql($"SELECT COUNT(*) FROM Users WHERE RollNo = 'other{email}'"));
            fields[2].Item2 = "text" + email;
            // A non-image upload is still accepted as a registration, but the file is not kept as
            // the photo, leaving Image NULL.
            await browser.PostFiles("/AdminUsers/CreateUser", fields, ("photo", "cv.txt", "text/plain"));
            Assert.Equal("1", site.Sql($"SELECT COUNT(*) FROM Users WHERE RollNo = 'text{email}' AND Image IS NULL"));
        }

        [Fact]
        public async Task EditAndDeleteUserWithAllThatIsTheirs()
        {
            var browser = await Admin();
            var uid = NewUser();
            var form = await browser.Open($"/AdminUsers/Edit/{uid}");
            // Form keeps every other field from the edit page, such as LName, and overrides only
            // the listed ones.
            await browser.Post($"/AdminUsers/Edit/{uid}", form.Form(("FName", "Bo"), ("RollNo", "bo" + uid), ("Password", "y"), ("Introduction", "Hi")));
            // sqlite3 separates columns with '|' and prints NULL as nothing, so the empty last
            // field shows Image is still NULL.
            Assert.Equal($"Bo|Lee|bo{uid}|y|Hi|", site.Sql($"SELECT FName, LName, RollNo, Password, Introduction, Image FROM Users WHERE UID = {uid}"));
            // An article and a question owned by the user, so the delete must also remove rows
            // that point at them.
            site.Sql($"INSERT INTO Articles (UID, LID) VALUES ({uid}, 1); INSERT INTO Questions (UID, LID) VALUES ({uid}, 1);");
            var delete = await browser.Open($"/AdminUsers/Delete/{uid}");
            Assert.Equal(HttpStatusCode.NotFound, (await browser.GetAsync($"/AdminUsers/DeleteConfirmed/{uid}")).StatusCode);
            Assert.Equal("/AdminUsers", (await browser.Submit(delete, $"/AdminUsers/DeleteConfirmed/{uid}")).Path);
            Assert.Equal("0", site.Sql($"SELECT (SELECT COUNT(*) FROM Users WHERE UID = {uid}) + (SELECT COUNT(*) FROM Articles WHERE UID = {uid}) + (SELECT COUNT(*) FROM Questions WHERE UID = {uid})"));
            // Once the user is gone, posting the same confirmation form again answers 404.
            Assert.Equal(HttpStatusCode.NotFound, (await browser.Send($"/AdminUsers/DeleteConfirmed/{uid}", delete.Form())).StatusCode);
        }

        [Theory]
        [InlineData("AdminArticles", "Articles", "ArID")]
        [InlineData("AdminProjects", "Projects", "PID")]
        public async Task ModerateArticlesAndProjects(string controller, string table, string key)
        {
            var browser = await Admin();
            var uid = NewUser();
            var title = Guid.NewGuid().ToString("N");
            var form = await browser.Open($"/{controller}/Create");
            // UID is posted in the form, so the admin names the author when creating.
            var pending = await browser.Post($"/{controller}/Create", form.Form(("Title", title), ("UID", uid), ("Description", "First")));
            // A newly created item is pending, meaning its AID is NULL; the query fails to find it
            // otherwise.
            var id = site.Sql($"SELECT {key} FROM {table} WHERE Title = '{title}' AND AID IS NULL");
            Assert.Contains($"/{controller}/Approve/{id}\"", pending.Html);
            Assert.Contains($"/{controller}/Approve/{id}\"", (await browser.Open($"/{controller}/Details/{id}?Approved=False")).Html);

            // Approve accepts only POST; a GET answers 404.
            Assert.Equal(HttpStatusCode.NotFound, (await browser.GetAsync($"/{controller}/Approve/{id}")).StatusCode);
            // After approval the item drops out of the pending list the page returns to.
            Assert.DoesNotContain($"/{controller}/Details/{id}?", (await browser.Submit(pending, $"/{controller}/Approve/{id}")).Html);
            Assert.Contains($"/{controller}/Details/{id}?Approved=True\"", (await browser.Open($"/{controller}/Approved")).Html);
            Assert.DoesNotContain($"/{controller}/Approve/{id}\"", (await browser.Open($"/{controller}/Details/{id}?Approved=True")).Html);

            form = await browser.Open($"/{controller}/Edit/{id}");
            // The check below shows the edit sets AID to 1 and changes Description while leaving
            // the author UID as it was.
            await browser.Post($"/{controller}/Edit/{id}", form.Form(("AID", "1"), ("Description", "Second")));
            Assert.Equal($"{uid}|1|Second", site.Sql($"SELECT UID, AID, Description FROM {table} WHERE {key} = {id}"));

            await browser.Submit(await browser.Open($"/{controller}/Delete/{id}"), $"/{controller}/DeleteConfirmed/{id}");
            Assert.Equal("0", site.Sql($"SELECT COUNT(*) FROM {table} WHERE {key} = {id}"));
        }

        [Fact]
        public async Task ModerateQuestions()
        {
            var browser = await Admin();
            var uid = NewUser();
            // Two questions with one answer each; the last SELECT prints both QIDs one per line in
            // ascending order, so ids[0] is the kept question and ids[1] the dropped one.
            var ids = site.Sql($"INSERT INTO Questions (LID, UID, Title, Statement) VALUES (1, {uid}, 'Kept', 'How?'), (1, {uid}, 'Dropped', 'Why?'); " +
                $"INSERT INTO Answers (QID, UID) SELECT QID, {uid} FROM Questions WHERE UID = {uid}; SELECT QID FROM Questions WHERE UID = {uid} ORDER BY QID;").Split('\n');
            var pending = await browser.Open("/AdminForums/Index");
            Assert.Contains("How?", (await browser.Open($"/AdminForums/Details/{ids[0]}?Approved=False")).Html);

            Assert.Equal("/AdminForums", (await browser.Submit(pending, $"/AdminForums/Approve/{ids[0]}")).Path);
            var approved = await browser.Open("/AdminForums/Approved");
            Assert.Contains($"/AdminForums/Details/{ids[0]}?Approved=True\"", approved.Html);
            var details = await browser.Open($"/AdminForums/Details/{ids[0]}?Approved=True");

            // The page parameter picks the redirect target: Index returns to /AdminForums,
            // Approved to /AdminForums/Approved.
            Assert.Equal(HttpStatusCode.NotFound, (await browser.GetAsync($"/AdminForums/DeleteConfirmed/{ids[1]}?page=Index")).StatusCode);
            Assert.Equal("/AdminForums", (await browser.Submit(pending, $"/AdminForums/DeleteConfirmed/{ids[1]}?page=Index")).Path);
            Assert.Equal("/AdminForums/Approved", (await browser.Submit(details, $"/AdminForums/DeleteConfirmed/{ids[0]}?page=Approved")).Path);
            // Deleting the questions also removed their answers, so both counts are zero.
            Assert.Equal("0", site.Sql($"SELECT (SELECT COUNT(*) FROM Questions WHERE UID = {uid}) + (SELECT COUNT(*) FROM Answers WHERE UID = {uid})"));
        }
    }
}
