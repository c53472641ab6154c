/*
 * Application page that lets the creator of the current site collection delete it. On load it
 * shows the site URL, wires a download button to a popup window, and sends anyone who is not the
 * site's author back to the root web. The delete handler repeats the author check, then searches
 * the web application's site collections for one whose name matches this site, deletes it and
 * redirects to the web application root.
 */
using System;
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Administration;

namespace SiteProjects.Layouts.DeleteProject
{
    public class DeleteProject : LayoutsPageBase
    {
        protected System.Web.UI.WebControls.Label siteName;
        protected System.Web.UI.WebControls.Button btnDel;
        protected System.Web.UI.WebControls.Button btnCancel;
        protected System.Web.UI.WebControls.Button btnDownloadcontent;
        protected System.Web.UI.WebControls.Label lblMessage;

        protected void Page_Load(object sender, EventArgs e)
        {
            SPSite site = SPContext.Current.Site;
            siteName.Text = site.Url;

            DownloadContent();

            if (!isAuthor())
            {
                Response.Redirect(SPContext.Current.Site.RootWeb.Url, false);
            }
        }

        public void DownloadContent()
        {
            try
            {
                string downloadUrl = string.Empty;
                SPSite site = SPContext.Current.Site;

                // The script opens a small 10 by 10 pixel window near the screen centre;
                // registering it under the key "CallWindow" keeps it from being written to the
                // page twice.
                string script = @"function openCenteredWindow(url) {
                       var width = 10;
                       var height = 10;
                       var left = parseInt((screen.availWidth/2) -100);
                       var top = parseInt((screen.availHeight/2) -100);
                       var windowFeatures = 'width=' + width + ',height=' + height + ',status,resizable,left=' + left + ',top=' + top + 'screenX=' + left + ',screenY=' + top;
                       myWindow = window.open(url, 'subWind', windowFeatures);
                       }";
                Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "CallWindow", script, true);

                siteName.Text = site.Url;
                downloadUrl = site.Url + "/_layouts/DownloadContent/Download.aspx";
                btnDownloadcontent.Attributes.Add("onClick", "javascript:openCenteredWindow('" + downloadUrl + "')");
            }
            catch (Exception ex)
            {
                lblMessage.Text = ex.Message;
            }
        }


        private bool isAuthor() {


            SPSite site = SPContext.Current.Site;
            bool flag = false;
            string strAuthor = string.Empty;
            string strCurrentUser = string.Empty;
            try
            {
               


                // A separate SPSite is opened from the context URL and released by the using
                // blocks, leaving the context objects open.
                using (SPSite objSite = new SPSite(site.Url))
                {
                   
                    using (SPWeb web = objSite.OpenWeb())
                    {

                        strAuthor = web.Author.ToString();
                        // The Windows and sqlmember claim prefixes are stripped from both names so
                        // author and current user compare in the same form; any exception leaves
                        // the flag false, which counts as not the author.
                        strAuthor = strAuthor.Replace("i:0#.w|", "");
                        strAuthor = strAuthor.Replace("i:0#.f|sqlmember|", "");


                        strCurrentUser = web.CurrentUser.ToString();
                        strCurrentUser = strCurrentUser.Replace("i:0#.w|", "");
                        strCurrentUser = strCurrentUser.Replace("i:0#.f|sqlmember|", "");

                        if (strAuthor == strCurrentUser)
                            flag = true;

                    }
                }
            }
            catch 
            {

            }

            return flag;
        
        }

        protected void btnDel_Click(object sender, EventArgs e)
        {
            if (!isAuthor())
            {
                return;
            }

            try
            {
                SPWebApplication webApp = SPContext.Current.Site.WebApplication;
                SPSiteCollection sites = webApp.Sites;
                string redirectURI = SPContext.Current.Site.RootWeb.Url.Replace(SPContext.Current.Site.ServerRelativeUrl, "/");
               
                for (int i = 0; i < sites.Count; i++)
                {
                    // Names are compared with a slash prepended and case ignored, so
                    // "projects/Alpha" matches "/projects/alpha".
                    if ("/"+sites.Names[i].ToUpper() == SPContext.Current.Site.ServerRelativeUrl.ToUpper())
                    {
                        sites.Delete(SPContext.Current.Site.ServerRelativeUrl);
                        // Passing false keeps the thread from aborting, so the redirect is only
                        // queued and the loop carries on to its end.
                        Response.Redirect(redirectURI, false);
                    }
                }
            }
            catch (Exception ex)
            { 
               lblMessage.Text=ex.Message;
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            Response.Redirect(SPContext.Current.Site.RootWeb.Url,false);
        }

    }
}
