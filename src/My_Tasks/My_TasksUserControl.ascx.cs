/*
 * Lists, for the requesting user, the tasks assigned to them across the project webs they can
 * view. GetProjectDetail walks the web application's site collections under elevated rights and
 * collects project webs the user may see. BindTasksTable then opens each of those webs, queries
 * its Tasks list for items assigned to the current user and builds rows for the grid. Page_Load
 * runs this chain on every request, so the paging handler finds the grid's data source already
 * set.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using System.Web.UI.WebControls.WebParts;

using System.Net.Mail;


namespace SiteProjects.My_Tasks
{
    public class My_TasksUserControl : UserControl
    {
        protected Label lblmessage;
        protected GridView gvShowAllAssignTask;
        /// <summary>
        /// Captured by GetProjectDetail before elevation, so the permission check uses the
        /// requesting user's login and not the elevated account.
        /// </summary>
        SPUser user;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Any exception from the project walk or the task queries is shown in the label,
                // and the grid is left unbound.
                BindAllProjectTasks();
            }
            catch (Exception ex)
            {
                lblmessage.Text = ex.Message;
                lblmessage.Visible = true;
            }
        }
        protected void BindAllProjectTasks()
        {
            DataSet dsAssignedPTask = GetProjectDetail();
            // Two empty cases: no visible project webs at all, or projects found but none holds a
            // matching task; in the second case the empty table is still bound.
            if (dsAssignedPTask.Tables[0].Rows.Count == 0)
            {
                lblmessage.Text = "There are no items to show in this view.";
                lblmessage.Visible = true;
            }
            else
            {
                DataTable dtAssignedPTask = BindTasksTable(dsAssignedPTask);
                if (dtAssignedPTask.Rows.Count == 0)
                {
                    lblmessage.Text = "There are no items to show in this view.";
                    lblmessage.Visible = true;
                }
                gvShowAllAssignTask.DataSource = dtAssignedPTask;
                gvShowAllAssignTask.DataBind();
            }
        }
        protected DataTable BindTasksTable(DataSet dsAssignedTask)
        {
            DataTable dtTask = new DataTable();
            dtTask.Columns.Add("TaskURL", typeof(string));
            dtTask.Columns.Add("Project", typeof(string));
            dtTask.Columns.Add("Title", typeof(string));
            dtTask.Columns.Add("AssignedTo", typeof(string));
            dtTask.Columns.Add("CreatedBy", typeof(string));

            string projectsURL, customURL;
            string projectRelativeUrl = string.Empty;
            string projectTitle = string.Empty;
            bool checkTask;
            int counter = 0;

            for (; counter < dsAssignedTask.Tables[0].Rows.Count; counter++)
            {
                projectTitle = dsAssignedTask.Tables[0].Rows[counter]["ProjectTitle"].ToString();
                projectRelativeUrl = dsAssignedTask.Tables[0].Rows[counter]["ProjectRUrl"].ToString();
                projectsURL = dsAssignedTask.Tables[0].Rows[counter]["ProjectUrl"].ToString();
                // Example: relative URL "/projects/alpha" gives
                // "/projects/alpha//Lists/Tasks/DispForm.aspx?ID=", to which each task's ID is
                // appended.
                customURL = projectRelativeUrl + "//Lists/Tasks/DispForm.aspx?ID=";
                using (SPSite projectSite = new SPSite(projectsURL))
                {
                    using (SPWeb web = projectSite.OpenWeb())
                    {
                        // Webs without a list named Tasks are skipped, so the indexer on the next
                        // line is reached only when ListExists reports the list.
                        checkTask = SiteProjects.Classes.SharepointManager.ListExists(web, "Tasks");
                        if (checkTask)
                        {
                            SPList oTasks = web.Lists["Tasks"];
                            SPListItemCollection oTasksColl;

                            //caml query 
                            SPQuery queryTasks = new SPQuery();
                            // CAML's UserID element resolves to the user running the query, so
                            // only items whose AssignedTo is the requesting user come back.
                            queryTasks.Query = "<Where><Eq><FieldRef Name=\"AssignedTo\"/><Value Type=\"Integer\"><UserID Type=\"Integer\" /> </Value></Eq></Where>";

                            oTasksColl = oTasks.GetItems(queryTasks);

                            if (oTasksColl.Count > 0)
                            {
                                for (int i = 0; i < oTasksColl.Count; i++)
                                {
                                    SPListItem oTask = oTasksColl[i];

                                    DataRow drTask = dtTask.NewRow();

                                    drTask["TaskURL"] = customURL + oTask["ID"].ToString();
                                    drTask["Project"] = projectTitle;
                                    drTask["Title"] = oTask["Title"].ToString();
                                    drTask["AssignedTo"] = oTask["Assigned To"].ToString();
                                    // Created By is stored as a lookup string of the form
                                    // "id;#name"; SPFieldUserValue parses it against the item's
                                    // web to reach the user's display name.
                                    SPFieldUserValue createdByValue = new SPFieldUserValue(oTask.Web, oTask["Created By"] as string);
                                    drTask["CreatedBy"] = createdByValue.User.Name;
                                    dtTask.Rows.Add(drTask);
                                }
                            }
                        }
                    }
                }
            }
            return dtTask;
        }
        protected void gvShowAllAssignTask_ItemDataBound(object sender, DataGridItemEventArgs e)
        {

        }

        protected void gvShowAllAssignTask_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // No data source is reassigned here: Page_Load already rebound the grid on this
            // postback, so DataBind reuses that table at the new page.
            gvShowAllAssignTask.PageIndex = e.NewPageIndex;
            gvShowAllAssignTask.DataBind();
        }
        protected DataSet GetProjectDetail()
        {
            user = SPContext.Current.Web.CurrentUser;
            DataSet ds = new DataSet();
            DataTable dtProjectDetail = new DataTable();
            dtProjectDetail.Columns.Add("ProjectTitle", typeof(string));
            dtProjectDetail.Columns.Add("ProjectRUrl", typeof(string));
            dtProjectDetail.Columns.Add("ProjectUrl", typeof(string));
            SPWebApplication webApp = SPContext.Current.Site.WebApplication;
            SPSiteCollection siteCollections = webApp.Sites;
            // Elevation lets the loop open every site collection and web regardless of the
            // requester's rights; each web and site is disposed inside the loop.
            SPSecurity.RunWithElevatedPrivileges(delegate ()
            {
                foreach (SPSite site in siteCollections)
                {
                    foreach (SPWeb projectWeb in site.AllWebs)
                    {
                        if (projectWeb.DoesUserHavePermissions(user.LoginName, SPBasePermissions.ViewPages) && site.Url.IndexOf("/projects/") > 1)
                        {
                            DataRow dr = dtProjectDetail.NewRow();
                            dr["ProjectTitle"] = projectWeb.Title;
                            dr["ProjectRUrl"] = projectWeb.ServerRelativeUrl;
                            dr["ProjectUrl"] = projectWeb.Url;
                            dtProjectDetail.Rows.Add(dr);
                        }
                        projectWeb.Dispose();
                    }
                    site.Dispose();
                }

            });
            ds.Tables.Add(dtProjectDetail);
            return ds;
        }
    }
}
