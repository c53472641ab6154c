using System;
using System.Web;
using SiteProjects.Classes;


namespace SiteProjects.Layouts.RequestProject
{
    /// <summary>
    /// This is class for Request_Project Application Page used to Render Request_ProjectUserControl.
    /// </summary>
    public class Request_Project : Microsoft.SharePoint.WebControls.LayoutsPageBase
    {
        /// <summary>
        /// Declared so the markup's control of this ID binds to it; the page itself never reads it
        /// and keeps all logic in the user control.
        /// </summary>
        protected System.Web.UI.UserControl UserControlRequestProject;

        /// <summary>
        /// Common Page_Load Handler. The page only hosts the Request Project UserControl.
        /// </summary>
        /// <param name="sender">Object that has sent the event request.</param>
        /// <param name="e">Event Parameter that has some information regarding the event has occurred on the webpage.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            ///No business logic is placed here for page load event, all the business logic is placed at usercontrol "Request_ProjectUserControl".
          
        }
       
        
    }
}
