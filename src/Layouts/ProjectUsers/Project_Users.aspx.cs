/*
 * Code-behind for a layouts page with an empty Page_Load; its content comes from the
 * UserControlProjectUsers control it declares.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;

namespace SiteProjects.Layouts.ProjectUsers
{
    public partial class Project_Users : LayoutsPageBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
