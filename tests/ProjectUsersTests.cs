/*
 * Drives the project-users page and the project home page through a signed-in Browser, posting
 * form fields by their control names, then checks the rendered HTML and the mails captured by
 * Mail. Each test starts a fresh Browser for one account. Post takes the page it acts on, so a Get
 * must come first, and a follow-up Post reuses the page returned by the one before.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;

namespace SiteProjects.Tests
{
    public class ProjectUsersTests
    {
        [Test]
        public void An_owner_adds_a_person_to_a_group_and_the_welcome_mail_goes_to_his_directory_address()
        {
            Browser alice = new Browser("alice");
            Page page = alice.Get("/projects/apollo/_layouts/ProjectUsers/Project_Users.aspx");
            foreach (string name in new[] { "Alice Adams", "Bob Brown", "Carol Clark" })
                StringAssert.Contains(">" + name + "</a>", page.Html);
            // Only bob's profile link is checked; its href must begin with Browser.Site followed
            // by the person page and his encoded account name.
            StringAssert.Contains("href=\"" + Browser.Site + "/person.aspx?accountname=i%3A0%23.w|contoso\\bob\"", page.Html);

            // Clicking the add link returns the form whose submit button the next Post presses,
            // along with the picker, group and mail-checkbox values.
            Page adding = alice.Post(page, "UserControlProjectUsers$hlkAddLink");
            Page added = alice.Post(adding, "UserControlProjectUsers$imbSubmit", new Dictionary<string, string>
            {
                { "UserControlProjectUsers$myPeoplePicker", "frank" },
                { "UserControlProjectUsers$ddlProjectGroup", "apollo Members" },
                { "UserControlProjectUsers$chkIsMail", "on" },
            });
            StringAssert.Contains(">Frank Fisher</a>", added.Html);

            // Single fails if the add produced no welcome mail or more than one; the subject names
            // both the group and the site, so a mail for another group or site would not match.
            Mail mail = Mail.WithSubject("Welcome to the SharePoint group:apollo Members for project site:apollo.").Single();
            StringAssert.Contains("frank.fisher@contoso.com", mail.To);
            StringAssert.Contains("Alice Adams </a> has added you as a project user", mail.Body);
            StringAssert.Contains("allow you to Contribute", mail.Body);
        }

        [Test]
        public void A_failed_add_is_shown_and_sends_no_welcome_mail()
        {
            Browser bob = new Browser("bob");
            Page adding = bob.Post(bob.Get("/projects/cygnus/_layouts/ProjectUsers/Project_Users.aspx"), "UserControlProjectUsers$hlkAddLink");
            Page failed = bob.Post(adding, "UserControlProjectUsers$imbSubmit", new Dictionary<string, string>
            {
                { "UserControlProjectUsers$myPeoplePicker", "frank" },
                { "UserControlProjectUsers$ddlProjectGroup", "cygnus Visitors" },
                { "UserControlProjectUsers$chkIsMail", "on" },
            });
            // Adding frank to cygnus Visitors fails here, so the page must show the error and the
            // lookup for the matching welcome subject must come back empty.
            StringAssert.Contains("Group cannot be found.", failed.Html);
            CollectionAssert.IsEmpty(Mail.WithSubject("Welcome to the SharePoint group:cygnus Visitors for project site:cygnus.", 0));
        }

        [Test]
        public void A_forms_user_sees_the_project_users()
        {
            Page page = new Browser("grace").Get("/projects/apollo/_layouts/ProjectUsers/Project_Users.aspx");
            // grace is checked for a 200 status as well as her own name, so an error page that
            // happens to show her name would still fail the test.
            Assert.AreEqual(200, page.Status);
            StringAssert.Contains(">Grace Green</a>", page.Html);
        }

        [Test]
        public void A_member_who_is_not_an_owner_cannot_add_people()
        {
            Page page = new Browser("bob").Get("/projects/apollo/default.aspx");
            StringAssert.Contains(">Bob Brown</a>", page.Html);
            // The add link is rendered for bob under its client id but without the postback call
            // that would make it submit; the quote inside that script is HTML-encoded as &#39;.
            StringAssert.Contains("ProjectUsers_ctl00_hlkAddLink", page.Html);
            StringAssert.DoesNotContain("__doPostBack(&#39;ProjectUsers$ctl00$hlkAddLink", page.Html);
        }
    }
}
