using System;
using Microsoft.SharePoint.WebControls;
using System.Security.Permissions;
using System.Web.UI.WebControls;
using System.Web.UI;



namespace SiteProjects.Layouts.CreateProject
{

    /// <summary>
    /// This is class for Create_Project Application Page used to Render Create_ProjectUserControl.
    /// </summary>
    public class Create_Project : LayoutsPageBase
    {
        /// <summary>
        /// Declared so the markup's control of this ID binds to it; the page itself never reads it
        /// and keeps all logic in the user control.
        /// </summary>
        protected UserControl UserControlCreateProject;

        /// <summary>
        /// Common Page_Load Handler. The page only hosts the Create Project UserControl.
        /// </summary>
        /// <param name="sender">Object that has sent the event request.</param>
        /// <param name="e">Event Parameter that has some information regarding the event has occurred on the webpage.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            ///No business logic is placed here for page load event, all the business logic is placed at usercontrol "Create_ProjectUserControl".
           
        }
    }
}
