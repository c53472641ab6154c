/*
 * Creates a project through the home page's create form, then checks the redirect to the new site,
 * the site's heading, owner and enabled Add link, its entry in the user's project list and the
 * confirmation mail. A second create with the same name must be refused, and the project must
 * still be listed once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NUnit.Framework;

namespace SiteProjects.Tests
{
    public class CreateProjectTests
    {
        [Test]
        public void A_new_project_opens_with_its_owner_and_mail_and_its_name_cannot_be_used_again()
        {
            Browser erin = new Browser("erin");
            // Names such as CreateProject$ctl00$imbCreateProject are the UniqueIDs that ASP.NET
            // renders for the controls.
            Page created = erin.Post(erin.Get("/default.aspx"), "CreateProject$ctl00$imbCreateProject", new Dictionary<string, string>
            {
                { "CreateProject$ctl00$txtCreateProjectName", "Alpha Test" },
                { "CreateProject$ctl00$txtDescription", "Testing the creation" },
            });
            Assert.AreEqual(302, created.Status);
            // The URL uses the name in lower case, with '_' in place of the space: "Alpha Test"
            // becomes alpha_test.
            Assert.AreEqual(Browser.Site + "/projects/alpha_test/default.aspx", created.Location);

            // The Add link of Project Users is enabled only for a member of "alpha_test Owners".
            Page site = erin.Get(created.Location);
            StringAssert.Contains("<h1>Alpha Test</h1>", site.Html);
            StringAssert.Contains(">Erin Evans</a>", site.Html);
            StringAssert.Contains("__doPostBack(&#39;ProjectUsers$ctl00$hlkAddLink", site.Html);
            StringAssert.Contains("href=\"/projects/alpha_test\" target=\"_blank\">Alpha Test</a>", erin.Get("/_layouts/MyProjects/MyProjects.aspx").Html);

            // WithSubject waits for one mail, and Single then fails if none or more than one
            // arrived.
            Mail mail = Mail.WithSubject("Project -Alpha Test Created Successfully").Single();
            StringAssert.Contains("erin@contoso.com", mail.To);
            StringAssert.Contains("Dear Erin Evans", mail.Body);

            // The layouts page hosts the same form under a different control prefix.
            Page again = erin.Post(erin.Get("/_layouts/CreateProject/Create_Project.aspx"), "UserControlCreateProject$imbCreateProject", new Dictionary<string, string>
            {
                { "UserControlCreateProject$txtCreateProjectName", "Alpha Test" },
            });
            StringAssert.Contains("color:Red;\">Your Project name is already used for another project, please change the name and try again", again.Html);
            // A count of exactly one shows that the refused name added no second project.
            Assert.AreEqual(1, Regex.Matches(erin.Get("/_layouts/MyProjects/MyProjects.aspx").Html, ">Alpha Test</a>").Count);
        }
    }
}
