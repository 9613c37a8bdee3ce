/*
 * Checks what an anonymous visitor sees: the home page links to both the user and the admin login,
 * and a protected user or admin page redirects to that area's own error page with a login link.
 */
using System.Threading.Tasks;
using Xunit;

namespace Project4Geeks.Tests
{
    [Collection("site")]
    public class SiteTests
    {
        readonly Site site;
        public SiteTests(Site site) => this.site = site;

        [Fact]
        public async Task HomePageRenders()
        {
            var page = await site.Browser().Open("/");
            Assert.Contains("href=\"/Home/Login\"", page.Html);
            Assert.Contains("href=\"/Admin\"", page.Html);
        }

        [Theory]
        [InlineData("/UserArticles/Index", "/Home/Error", "/Home/login")]
        [InlineData("/AdminProjects/Approved", "/Admin/Error", "/Admin/index")]
        public async Task PageBehindLoginSendsToErrorPage(string url, string errorPage, string link)
        {
            var page = await site.Browser().Open(url);
            Assert.Equal(errorPage, page.Path);
            Assert.Contains("You should login before you continue.", page.Html);
            Assert.Contains($"<a href=\"{link}\"><button type=\"button\">Click to login</button></a>", page.Html);
        }
    }
}
