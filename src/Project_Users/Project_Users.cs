using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
namespace SiteProjects.Project_Users
{
    /// <summary>
    /// Hidden from the web part toolbox; the part only loads its user control.
    /// </summary>
    [ToolboxItemAttribute(false)]
    public class Project_Users : WebPart
    {
        // Visual Studio might automatically update this path when you change the Visual Web Part project item.
        private const string _ascxPath = @"~/_CONTROLTEMPLATES/SiteProjects/Project Users/Project UsersUserControl.ascx";
        protected override void CreateChildControls()
        {
            Control control = Page.LoadControl(_ascxPath);
            Controls.Add(control);
        }
    }
}
