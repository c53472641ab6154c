/*
 * Application page deriving from LayoutsPageBase that declares a user control field and does
 * nothing on load.
 */
using Microsoft.SharePoint.WebControls;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SiteProjects.Layouts.RequestToAddUser
{
    public class Request_AddUser : LayoutsPageBase
    {
        protected UserControl UserControlRequestAddUser;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
