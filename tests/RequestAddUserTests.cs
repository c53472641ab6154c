/*
 * Checks the request-to-add-user feature from the project home page, where its control names carry
 * the RequestAddUser$ctl00 prefix, and from the layouts page, where they carry
 * UserControlRequestAddUser. A request sends a mail titled with the project name to the
 * administrator address, listing the requested people in table cells. A sender who is not a site
 * administrator is refused with a message, and a post from the site root is refused as an invalid
 * URL.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;

namespace SiteProjects.Tests
{
    public class RequestAddUserTests
    {
        /// <summary>
        /// Both requests in the first test share this subject, so later lookups must tell their
        /// mails apart.
        /// </summary>
        const string Subject = "New User Added to: apollo";

        [Test]
        public void A_site_administrator_asks_for_a_new_person_and_for_people_from_the_directory()
        {
            Browser alice = new Browser("alice");
            Page sent = alice.Post(alice.Get("/projects/apollo/default.aspx"), "RequestAddUser$ctl00$imbSendMail", new Dictionary<string, string>
            {
                { "RequestAddUser$ctl00$txtusername", "Nina Novak" },
                { "RequestAddUser$ctl00$txtEmail", "nina@example.com" },
                { "RequestAddUser$ctl00$NewUser", "rdoCollaborator" },
            });
            StringAssert.Contains("Your request has been successfully sent", sent.Html);
            Mail newPerson = Mail.WithSubject(Subject).Single();
            StringAssert.Contains("ric.admin@contoso.com", newPerson.To);
            // The body must hold the full name, its first word "Nina", the e-mail, the role
            // without its radio-button prefix, a link back to the site under Browser.Site, and the
            // requesting account.
            foreach (string text in new[] { "<td>Nina Novak</td>", "<td>Nina</td>", "<td>nina@example.com</td>", "<td>Collaborator</td>",
                "href=\"" + Browser.Site + "/projects/apollo\">apollo</a>", "i:0#.w|contoso\\alice asks" })
                StringAssert.Contains(text, newPerson.Body);

            Page page = alice.Get("/projects/apollo/_layouts/RequestToAddUser/Request_AddUser.aspx");
            alice.Post(page, "UserControlRequestAddUser$imbRicSubmit", new Dictionary<string, string>
            {
                { "UserControlRequestAddUser$myPeoplePicker", "bob; carol" },
                { "UserControlRequestAddUser$RicUser", "rdoOwnerRic" },
            });
            // The subject now matches two mails, the new-person one and the directory one; the
            // directory mail is found as the one that is not newPerson and mentions the directory.
            List<Mail> mails = Mail.WithSubject(Subject, 2);
            Assert.AreEqual(2, mails.Count);
            Mail directory = mails.Find(m => m != newPerson && m.Body.Contains("from the directory"));
            StringAssert.Contains("as Owner", directory.Body);
            // Each name picked as "bob; carol" becomes its own row holding the full account name.
            StringAssert.Contains("<td class=\"style2\">i:0#.w|contoso\\bob</td>", directory.Body);
            StringAssert.Contains("<td class=\"style2\">i:0#.w|contoso\\carol</td>", directory.Body);
        }

        [Test]
        public void Only_an_administrator_of_a_project_site_may_send_a_request()
        {
            // The same fields are posted for both senders, so only the account and the URL differ
            // between the two outcomes.
            Dictionary<string, string> person = new Dictionary<string, string>
            {
                { "UserControlRequestAddUser$txtusername", "Omar Ortiz" },
                { "UserControlRequestAddUser$NewUser", "rdoOwner" },
            };
            Browser bob = new Browser("bob");
            Page refused = bob.Post(bob.Get("/projects/apollo/_layouts/RequestToAddUser/Request_AddUser.aspx"), "UserControlRequestAddUser$imbSendMail", person);
            StringAssert.Contains("sufficient priviledges to send request.", refused.Html);

            Browser alice = new Browser("alice");
            Page root = alice.Post(alice.Get("/_layouts/RequestToAddUser/Request_AddUser.aspx"), "UserControlRequestAddUser$imbSendMail", person);
            // alice's request from apollo succeeded in the first test, but posting from the site
            // root instead of under /projects/apollo yields Invalid URL.
            StringAssert.Contains(">Invalid URL</span>", root.Html);
        }
    }
}
