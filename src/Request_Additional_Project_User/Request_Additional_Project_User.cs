using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Serialization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using System.ComponentModel;

namespace SiteProjects.Request_Additional_Project_User
{
    /// <summary>
    /// Visual web part host; all markup and behaviour live in the user control at the path below,
    /// so the path must match where that control is deployed.
    /// </summary>
    [ToolboxItemAttribute(false)]
    public class Request_Additional_Project_User : System.Web.UI.WebControls.WebParts.WebPart
    {
        // Visual Studio might automatically update this path when you change the Visual Web Part project item.
        private const string _ascxPath = @"~/_CONTROLTEMPLATES/SiteProjects/Request Additional Project User/Request Additional Project UserUserControl.ascx";

        protected override void CreateChildControls()
        {
            // Loading here rather than earlier lets the control join the page lifecycle and raise
            // its own events on postback.
            Control control = Page.LoadControl(_ascxPath);
            Controls.Add(control);
        }        

    }
}
