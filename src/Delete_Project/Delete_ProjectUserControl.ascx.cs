/*
 * Enables a delete-project button when the current user is the author of the web at the current
 * site collection's URL, and turns a click on it into a redirect to a delete page under the root
 * web's layouts folder. Page_Load asks isAuthor, which compares author and current user after
 * stripping claim prefixes. The click handler redirects when the site collection's server-relative
 * URL matches one of the web application's site collection names.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using System.Net.Mail;


namespace SiteProjects.Delete_Project
{
    public class Delete_ProjectUserControl : UserControl
    {
        protected ImageButton imgDeleteProject;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Only ever enables the button; for anyone else its Enabled state stays as the markup
            // sets it.
            if (isAuthor()) imgDeleteProject.Enabled = true;
        }

        protected void imgDeleteProject_Click(object sender, ImageClickEventArgs e)
        {
            SPWebApplication webApp = SPContext.Current.Site.WebApplication;
            SPSiteCollection siteCollections = webApp.Sites;

            try
            {
                string url = SPContext.Current.Site.RootWeb.Url + "/_layouts/DeleteProject/deleteProject.aspx";
                for (int i = 0; i < siteCollections.Count; i++)
                {
                    // Case-insensitive match of the current site collection's server-relative URL
                    // against "/" plus each site collection name, e.g. "/projects/alpha" against
                    // the name "projects/alpha".
                    if (SPContext.Current.Site.ServerRelativeUrl.ToUpper() == "/" + siteCollections.Names[i].ToUpper())
                    {
                        // Passing false lets the response continue instead of ending the request
                        // thread, so the loop keeps running after a match.
                        Response.Redirect(url, false);
                    }
                }
            }
            catch { }
        }
        private bool isAuthor()
        {
            SPSite currentSite = SPContext.Current.Site;
            bool result = false;

            string author = string.Empty;
            string currentUser = string.Empty;
            try
            {
                // Reopens the site by its URL and reads the web at that URL; any exception while
                // reading the author or current user leaves the result false.
                using (SPSite siteCollection = new SPSite(currentSite.Url))
                {
                    using (SPWeb currentWeb = siteCollection.OpenWeb())
                    {
                        author = currentWeb.Author.ToString();
                        author = author.Replace("i:0#.w|", "");
                        author = author.Replace("i:0#.f|sqlmember|", "");

                        currentUser = currentWeb.CurrentUser.ToString();
                        currentUser = currentUser.Replace("i:0#.w|", "");
                        currentUser = currentUser.Replace("i:0#.f|sqlmember|", "");

                        if (author == currentUser) result = true;

                    }
                }
            }
            catch { }
            return result;
        }

    }
}
