/*
 * Lists every project web the current user can view. GetProjectDetail runs on each load: it walks
 * all site collections of the web application under elevated privileges, adds a row for each web
 * under a "/projects/" URL that the user may view, and binds the table to the grid. The row-bound
 * handler then turns each row into a link that opens in a new window and shortens long
 * descriptions.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Administration;
namespace SiteProjects.My_Projects
{
    public class My_ProjectsUserControl : UserControl
    {
        protected UpdatePanel upnlProjectList;
        protected Label lblMessage;
        protected GridView gvProjectList;

        private string userId = string.Empty;

        private DataTable dTProjectDetail;
        private Microsoft.SharePoint.SPUser user; 

        protected void Page_Load(object sender, EventArgs e)
        {
            // The user is read before elevation because code inside the elevated delegate runs as
            // the system account; the permission checks use this login.
            user = SPContext.Current.Web.CurrentUser;
            try
            {
                GetProjectDetail();
            }
            catch (Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = ex.Message;
                lblMessage.ForeColor = System.Drawing.Color.Red;
            }


        }
        protected void gvProjectList_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Page_Load has already rebuilt and bound the table on this postback, so rebinding
            // here shows the chosen page.
            gvProjectList.PageIndex = e.NewPageIndex;
            gvProjectList.DataBind();
        }
        protected void gvProjectList_ItemDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                Label lblTitle = (Label)e.Row.Cells[0].FindControl("lblTitle");
                Label lblUrl = (Label)e.Row.Cells[0].FindControl("lblUrl");
                HyperLink hlkTitle = (HyperLink)e.Row.Cells[1].FindControl("hlkTitle");
                Label lblDescription = (Label)e.Row.Cells[4].FindControl("lblDescription");

                // Hidden labels in the first cell carry the title and URL, and their text is
                // copied into the link in the second cell.
                hlkTitle.Text = lblTitle.Text;
                hlkTitle.NavigateUrl = lblUrl.Text;
                hlkTitle.Target = "_blank";

                // Descriptions longer than 15 characters are cut, e.g. a 20-character text becomes
                // its first 15 characters followed by "....".
                if (lblDescription.Text.Length > 15)
                {
                    lblDescription.Text = lblDescription.Text.Substring(0, 15) + "....";
                }
            }
        }
        protected void GetProjectDetail()
        {
            
            dTProjectDetail = new DataTable();

            dTProjectDetail.Columns.Add("ProjectName", typeof(string));
            dTProjectDetail.Columns.Add("ProjectAuthor", typeof(string));
            dTProjectDetail.Columns.Add("ProjectUrl", typeof(string));
            dTProjectDetail.Columns.Add("CreationDate", typeof(string));
            dTProjectDetail.Columns.Add("ProjectDescription", typeof(string));

            Microsoft.SharePoint.Administration.SPWebApplication webApp = SPContext.Current.Site.WebApplication;
           Microsoft.SharePoint.Administration.SPSiteCollection siteCollections = webApp.Sites;
    
    
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                foreach (SPSite projectSite in siteCollections)
                {
                    foreach (SPWeb projectWeb in projectSite.AllWebs)
                    {
                        if (projectWeb.DoesUserHavePermissions(user.LoginName, SPBasePermissions.ViewPages) && projectSite.Url.IndexOf("/projects/") > 1)
                        {
                            DataRow projectRow = dTProjectDetail.NewRow();
                            projectRow["ProjectName"] = projectWeb.Title;
                            projectRow["ProjectAuthor"] = projectWeb.Author.Name;
                            projectRow["ProjectUrl"] = projectWeb.ServerRelativeUrl;
                            projectRow["CreationDate"] = projectWeb.Created;
                            projectRow["ProjectDescription"] = projectWeb.Description;
                            dTProjectDetail.Rows.Add(projectRow);
                        }
                        // Each enumerated web and site is disposed here because the enumerations
                        // create new objects that would otherwise stay open.
                        projectWeb.Dispose();
                    }
                    projectSite.Dispose();
                }
            });

            //Pagination

            if (dTProjectDetail.Rows.Count != 0)
            {
                gvProjectList.DataSource = dTProjectDetail;
                gvProjectList.DataBind();
            }
            else
            {
                // With no rows the grid is left unbound and this message is shown in its place.
                lblMessage.Text = "There are no items to show in this view.";
                lblMessage.Visible = true;
            }
        }
    }
}
