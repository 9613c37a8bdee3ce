/*
 * Runs the site as a child process for the tests and gives them HTTP helpers to work it like a
 * browser. The Site constructor starts start.sh with its own port and temporary data directory,
 * polls the home page until it answers, then seeds one language; Dispose kills the process tree
 * and deletes the directory. xUnit builds one Site for every class in the "site" collection.
 * BrowserExtensions turn each response into a Page of final path and decoded HTML, asserting
 * success, and Form rebuilds a page's form fields by regular expressions so tests can post forms
 * as a browser would.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Project4Geeks.Tests
{
    // Starts the site the README's way (start.sh) on its own port with a fresh database that
    // has one language, and hands out browsers: HttpClients with a cookie jar that follow redirects.
    public sealed class Site : IDisposable
    {
        /// <summary>
        /// The port is fixed, so two Site instances on one machine would compete for it.
        /// </summary>
        const int Port = 18080;
        public static readonly string Root = FindRoot();
        /// <summary>
        /// A fresh directory per fixture, passed to start.sh as P4G_DATA; Sql expects the database
        /// file projects4geeks.db inside it.
        /// </summary>
        public readonly string Data = Path.Combine(Path.GetTempPath(), "p4g-tests-" + Guid.NewGuid().ToString("N"));
        readonly Process process;

        public Site()
        {
            Directory.CreateDirectory(Data);
            var start = new ProcessStartInfo(Path.Combine(Root, "start.sh"));
            start.Environment["PORT"] = Port.ToString();
            start.Environment["P4G_DATA"] = Data;
            start.Environment["RUN_DIR"] = Path.Combine(Data, "run");
            process = Process.Start(start);
            using var browser = Browser();
            // Up to 181 tries one second apart, about three minutes; a refused connection surfaces
            // from .Result as an AggregateException and counts as not ready, and an exited process
            // fails at once.
            for (var i = 0; ; i++)
            {
                try
                {
                    if (browser.GetAsync("/").Result.IsSuccessStatusCode) break;
                }
                catch (AggregateException) { }
                if (i == 180 || process.HasExited) throw new InvalidOperationException("The site did not start.");
                Thread.Sleep(1000);
            }
            // Language 1 is what the tests use when they insert articles and questions by SQL.
            Sql("INSERT INTO Languages (LID, Language1) VALUES (1, 'C#')");
        }

        static string FindRoot()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "start.sh"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        /// <summary>
        /// The GUID in "N" form is 32 hex digits, so each call gives an email no other test has
        /// used.
        /// </summary>
        public static string NewEmail() => Guid.NewGuid().ToString("N") + "@example.org";

        /// <summary>
        /// Each client gets its own cookie jar, so sessions never mix between browsers;
        /// HttpClientHandler follows redirects by default, which is why a Page's path is where the
        /// redirects ended.
        /// </summary>
        public HttpClient Browser() =>
            new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
            { BaseAddress = new Uri($"http://127.0.0.1:{Port}") };

        // Runs SQL on the site's database with Debian's sqlite3, for rows no page makes.
        public string Sql(string sql)
        {
            // Arguments are passed as a list, so the SQL reaches sqlite3 as one argument with no
            // shell quoting; rows come out one per line with '|' between columns.
            var run = new ProcessStartInfo("sqlite3", new[] { Path.Combine(Data, "projects4geeks.db"), sql })
            { RedirectStandardOutput = true };
            using var p = Process.Start(run);
            // Trim drops the final newline, so a single value such as a count compares directly
            // with a string like "0".
            var output = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            return output;
        }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree, including what start.sh launched.
            process.Kill(true);
            process.WaitForExit();
            Directory.Delete(Data, true);
        }
    }

    /// <summary>
    /// Binds the fixture to the collection name; xUnit runs the tests of one collection one after
    /// another, so they never hit the site concurrently.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site> { }

    /// <summary>
    /// Path is the absolute path of the last request after redirects; Html is already
    /// entity-decoded.
    /// </summary>
    public record Page(string Path, string Html);

    public static class BrowserExtensions
    {
        public static async Task<Page> Open(this HttpClient browser, string url) =>
            await Read(await browser.GetAsync(url));

        public static async Task<Page> Post(this HttpClient browser, string url, params (string, string)[] fields) =>
            await Read(await browser.Send(url, fields));

        /// <summary>
        /// Returns the raw response without asserting success, for tests that expect a status such
        /// as 404.
        /// </summary>
        public static Task<HttpResponseMessage> Send(this HttpClient browser, string url, params (string, string)[] fields) =>
            browser.PostAsync(url, new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2))));

        // Clicks the button of the page's form that posts to action.
        public static async Task<Page> Submit(this HttpClient browser, Page page, string action)
        {
            // Fails the test if the page has no form posting to that action, so a missing button
            // is caught before anything is sent.
            Assert.Contains($"<form action=\"{action}\" method=\"post\">", page.Html);
            return await browser.Post(action, page.Form());
        }

        // Posts a multipart form: fields, then each file as (input name, file name, content type).
        public static async Task<Page> PostFiles(this HttpClient browser, string url, (string, string)[] fields, params (string, string, string)[] files)
        {
            var form = new MultipartFormDataContent();
            // Fields go in first, in the given order, as plain string parts.
            foreach (var (name, value) in fields) form.Add(new StringContent(value), name);
            foreach (var (name, fileName, type) in files)
            {
                // Every file carries the same four fixed bytes; uploads differ only in input name,
                // file name and content type.
                var content = new ByteArrayContent(new byte[] { 0x89, 0x50, 0x4E, 0x47 });
                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(type);
                form.Add(content, name, fileName);
            }
            return await Read(await browser.PostAsync(url, form));
        }

        // What a browser posts from the page's forms: each named input, selected option and
        // text area (an unselected list sends its first option), with the given changes.
        public static (string, string)[] Form(this Page page, params (string, string)[] changes)
        {
            var fields = new Dictionary<string, string>();
            // The leading space keeps " name=" from matching inside attributes like "data-name";
            // an absent attribute yields "".
            string Attribute(string tag, string name) => Regex.Match(tag, $" {name}=\"([^\"]*)\"").Groups[1].Value;
            foreach (Match input in Regex.Matches(page.Html, "<input [^>]*>"))
                if (Attribute(input.Value, "name") != "" && !Regex.IsMatch(input.Value, "type=\"(submit|file)\""))
                    fields[Attribute(input.Value, "name")] = Attribute(input.Value, "value");
            foreach (Match select in Regex.Matches(page.Html, "<select [^>]*name=\"([^\"]+)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
                fields[select.Groups[1].Value] = Regex.Matches(select.Groups[2].Value, "<option[^>]*>")
                    .Select(o => o.Value).OrderBy(o => !o.Contains("selected")).Select(o => Attribute(o, "value")).First();
            // The optional line break right after the opening tag is dropped, as browsers drop it
            // from the text area's value.
            foreach (Match area in Regex.Matches(page.Html, "<textarea [^>]*name=\"([^\"]+)\"[^>]*>\r?\n?(.*?)</textarea>", RegexOptions.Singleline))
                fields[area.Groups[1].Value] = area.Groups[2].Value;
            // Changes override fields found on the page or add new ones.
            foreach (var (name, value) in changes) fields[name] = value;
            return fields.Select(f => (f.Key, f.Value)).ToArray();
        }

        static async Task<Page> Read(HttpResponseMessage response)
        {
            var html = await response.Content.ReadAsStringAsync();
            // On failure the message shows status code, URL and body, so the server's error page
            // is visible in the test output.
            Assert.True(response.IsSuccessStatusCode, $"{(int)response.StatusCode} {response.RequestMessage.RequestUri}\n{html}");
            // Decoding lets tests match text such as "C#" or quotes without caring how the page
            // encoded them.
            return new Page(response.RequestMessage.RequestUri.AbsolutePath, WebUtility.HtmlDecode(html));
        }
    }
}
