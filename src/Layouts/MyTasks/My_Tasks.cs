/*
 * Application page under the layouts folder that hosts the my-tasks user control; its load handler
 * does nothing itself.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System;
using System.Web;
using System.Web.UI;

namespace SiteProjects.Layouts.MyTasks
{
    public class My_Tasks : LayoutsPageBase
    {
        protected UserControl UserControlMyTask;
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
