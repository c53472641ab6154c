/*
 * Checks a member's project list. Its first grid page links each project's home in a new window
 * and shortens long descriptions, the pager postback shows later projects, and a user with no
 * project sees the empty-view message.
 */
using NUnit.Framework;

namespace SiteProjects.Tests
{
    public class MyProjectsTests
    {
        [Test]
        public void A_member_sees_her_projects_page_by_page_with_links_to_their_home_pages()
        {
            Browser alice = new Browser("alice");
            Page first = alice.Get("/default.aspx");
            StringAssert.Contains("href=\"/projects/apollo\" target=\"_blank\">Apollo</a>", first.Html);
            // A long description is cut to a prefix followed by "....".
            StringAssert.Contains(">Moon landing lo....</span>", first.Html);
            StringAssert.DoesNotContain(">Fornax</a>", first.Html);
            StringAssert.DoesNotContain(">Gemini</a>", first.Html);

            // "Page$2" is the argument of the grid pager's postback link.
            Page second = alice.Post(first, "MyProjects$ctl00$gvProjectList", argument: "Page$2");
            StringAssert.Contains("href=\"/projects/fornax\" target=\"_blank\">Fornax</a>", second.Html);
            StringAssert.DoesNotContain(">Apollo</a>", second.Html);

            StringAssert.Contains("<h1>Apollo</h1>", alice.Get("/projects/apollo").Html);
        }

        [Test]
        public void A_user_with_no_project_is_told_so()
        {
            Page page = new Browser("dave").Get("/_layouts/MyProjects/MyProjects.aspx");
            StringAssert.Contains("There are no items to show in this view.", page.Html);
            StringAssert.DoesNotContain("/projects/", page.Html);
        }
    }
}
