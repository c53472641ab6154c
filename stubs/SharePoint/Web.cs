// Stand-in for SharePoint's web layer: the request module (sign-in and the site from the URL), the
// application page base, the people picker, the long operation, the web part zone, mail and encoding helpers.
using System;
using System.Collections;
using System.Configuration;
using System.Linq;
using System.Net.Mail;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.SharePoint.ApplicationRuntime
{
    /// <summary>
    /// Signs the user in from HTTP Basic authentication (the account, no password check; 401 without it) as
    /// the seeded user's claims identity ("0#.w|contoso\account", a forms user's "0#.f|sqlmember|account"),
    /// an unknown account as "0#.w|contoso\account", and runs "/projects/name/path" as "/path" in the context
    /// of that site collection; a project site's home page is the host's ProjectSite.aspx.
    /// </summary>
    public class SPRequestModule : IHttpModule
    {
        public void Init(HttpApplication app)
        {
            app.AuthenticateRequest += (sender, e) => SignIn(((HttpApplication)sender).Context);
            app.PreRequestHandlerExecute += (sender, e) => PostBackToRequestUrl(((HttpApplication)sender).Context);
        }

        /// <summary>A page run from a project site's URL posts back to that URL, not to the path it runs from.</summary>
        static void PostBackToRequestUrl(HttpContext context)
        {
            Page page = context.Handler as Page;
            if (page != null && context.Request.RawUrl != context.Request.Url.PathAndQuery)
                page.PreRenderComplete += (sender, e) => { if (page.Form != null) page.Form.Action = context.Request.RawUrl; };
        }

        static void SignIn(HttpContext context)
        {
            string header = context.Request.Headers["Authorization"] ?? "";
            string account = header.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(':')[0] : "";
            account = account.Substring(account.IndexOf('\\') + 1);
            if (account == "")
            {
                context.Response.StatusCode = 401;
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"SiteProjects\"");
                context.ApplicationInstance.CompleteRequest();
                return;
            }
            SPFarm.EnsureLoaded();
            SPUser seeded = SPFarm.FindUser(account);
            string identity = seeded != null ? seeded.LoginName.Substring(2) : "0#.w|contoso\\" + account.ToLowerInvariant();
            context.User = new GenericPrincipal(new GenericIdentity(identity, "Basic"), new string[0]);

            string path = context.Request.Path;
            SPSite site = SPFarm.WebApplication.Sites.Find(path);
            context.Items[typeof(SPContext)] = new SPContext(site);
            if (site.ServerRelativeUrl == "/") return;
            string rest = path.Substring(site.ServerRelativeUrl.Length);
            if (rest == "" || rest == "/" || rest.Equals("/default.aspx", StringComparison.OrdinalIgnoreCase)) rest = "/ProjectSite.aspx";
            context.RewritePath(rest, "", context.Request.QueryString.ToString());
        }

        public void Dispose() { }
    }
}

namespace Microsoft.SharePoint
{
    /// <summary>A long operation: here it ends at once with the redirect that SharePoint sends when it is done.</summary>
    public class SPLongOperation
    {
        public string LeadingHTML { get; set; }
        public string TrailingHTML { get; set; }

        public SPLongOperation(Page page) { }

        public void Begin() { }

        public void End(string strRedirectPage, SPRedirectFlags rgfRedirect, HttpContext context, string queryString)
        {
            context.Response.Redirect(strRedirectPage, false);
        }
    }
}

namespace Microsoft.SharePoint.WebControls
{
    public class LayoutsPageBase : Page
    {
    }

    public static class SPControl
    {
        public static SPWeb GetContextWeb(HttpContext context) { return SPContext.Current.Web; }
    }

    public class PickerEntity
    {
        public string Key { get; set; }
        public string DisplayText { get; set; }
    }

    /// <summary>
    /// The people picker: a text box of accounts separated by ';' or ','; each that names a farm user by
    /// account, name or e-mail resolves to an entity whose Key is the user's login.
    /// </summary>
    public class PeopleEditor : Control, IPostBackDataHandler
    {
        public ArrayList Entities { get; private set; }
        public ArrayList ResolvedEntities { get { return new ArrayList(Entities.Cast<PickerEntity>().Where(p => p.Key != null).ToArray()); } }
        public string ErrorMessage { get; set; }

        public PeopleEditor() { Entities = new ArrayList(); }

        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            Entities.Clear();
            foreach (string text in (postCollection[postDataKey] ?? "").Split(';', ','))
            {
                if (text.Trim() == "") continue;
                string name = text.Trim();
                SPUser user = SPFarm.FindUser(name) ?? SPFarm.Users.FirstOrDefault(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(u.Email, name, StringComparison.OrdinalIgnoreCase));
                Entities.Add(user == null ? new PickerEntity { DisplayText = name } : new PickerEntity { Key = user.LoginName, DisplayText = user.Name });
            }
            return false;
        }

        public void RaisePostDataChangedEvent() { }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, string.Join("; ", Entities.Cast<PickerEntity>().Select(p => p.DisplayText)));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }
    }
}

namespace Microsoft.SharePoint.WebPartPages
{
    /// <summary>
    /// The web part zone of a host page. It adds each web part placed in it and renders the web part's own
    /// controls; SharePoint's zone draws the chrome around them.
    /// </summary>
    [ParseChildren(false)]
    public class WebPartZone : Control
    {
        protected override void Render(HtmlTextWriter writer)
        {
            foreach (Control part in Controls)
            {
                writer.Write("<div class=\"ms-webpart\">");
                if (part is WebPart)
                    foreach (Control child in part.Controls) child.RenderControl(writer);
                else
                    part.RenderControl(writer);
                writer.Write("</div>");
            }
        }
    }
}

namespace Microsoft.SharePoint.WebPartPages.Communication
{
    /// <summary>Web part connections; SiteProjects names the namespace and uses none of them.</summary>
    public interface ICellProvider
    {
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public enum SPRedirectFlags { Default }

    public static class SPHttpUtility
    {
        public static string HtmlEncode(string keyOrValueToEncode) { return HttpUtility.HtmlEncode(keyOrValueToEncode); }
    }

    public static class SPUtility
    {
        /// <summary>Sends an HTML mail to each address of a ';'-separated list through the mail server of web.config.</summary>
        public static bool SendEmail(SPWeb web, bool fAppendHtmlTag, bool fHtmlEncode, string to, string subject, string htmlBody)
        {
            try
            {
                using (MailMessage mail = new MailMessage())
                {
                    mail.From = new MailAddress(ConfigurationManager.AppSettings["SendMailAddress"]);
                    foreach (string address in to.Split(';').Where(a => a.Trim() != ""))
                        mail.To.Add(address.Trim());
                    mail.Subject = subject;
                    mail.Body = fHtmlEncode ? HttpUtility.HtmlEncode(htmlBody) : htmlBody;
                    mail.IsBodyHtml = true;
                    mail.BodyEncoding = Encoding.UTF8;
                    new SmtpClient().Send(mail);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
