/*
 * Code-behind for a layouts page whose Page_Load is empty; its content comes from the
 * UserControlMyProject control the page declares.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;

namespace SiteProjects.Layouts.MyProjects
{
    public partial class My_Projects : LayoutsPageBase
    {
        #region Page_Load Events
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
