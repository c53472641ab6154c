/*
 * Covers the project request form, posted both from its layouts page and from the root home page.
 * A successful send mails the administrator and clears the form. When the mail server is down, the
 * page shows a red error and keeps the typed values.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;

namespace SiteProjects.Tests
{
    public class RequestProjectTests
    {
        [Test]
        public void A_request_mails_the_project_administrator_and_clears_the_form()
        {
            Browser carol = new Browser("carol");
            Page form = carol.Get("/_layouts/RequestProject/Request_Project.aspx");
            Page sent = carol.Post(form, "UserControlRequestProject$imbSendProjectRequest", new Dictionary<string, string>
            {
                { "UserControlRequestProject$txtProjectName", "Orion <Lab>" },
                { "UserControlRequestProject$txtDescription", "Star & maps" },
            });

            // The subject carries the name unescaped, while the body must show it HTML-encoded, so
            // markup in user input appears as text.
            Mail mail = Mail.WithSubject("Creation of New Contoso Project: Orion <Lab>").Single();
            StringAssert.Contains("ric.admin@contoso.com", mail.To);
            // Besides the encoded name and description, the body must carry the form's path and
            // the requester's account and display name.
            foreach (string text in new[] { "Orion &lt;Lab&gt;", "Star &amp; maps", "/_layouts/RequestProject/Request_Project.aspx", "contoso\\carol", "Carol Clark" })
                StringAssert.Contains(text, mail.Body);
            StringAssert.Contains("Your request for project has been registered", sent.Html);
            // After a successful send the cleared form leaves no trace of the name anywhere in the
            // returned page.
            StringAssert.DoesNotContain("Orion", sent.Html);
        }

        [Test]
        public void Without_the_mail_server_the_request_fails_and_keeps_the_form()
        {
            Browser carol = new Browser("carol");
            Page home = carol.Get("/default.aspx");
            // The post runs while mail delivery is stopped; its fields use the home-page prefix
            // RequestProject$ctl00.
            Mail.WhileServerStopped(() =>
            {
                Page failed = carol.Post(home, "RequestProject$ctl00$imbSendProjectRequest", new Dictionary<string, string>
                {
                    { "RequestProject$ctl00$txtProjectName", "Lyra" },
                });
                StringAssert.Contains("color:Red;\">Your request could not be submitted successfully", failed.Html);
                // The name box keeps its posted value, so the user can resend without retyping.
                StringAssert.Contains("value=\"Lyra\"", failed.Html);
            });
        }
    }
}
