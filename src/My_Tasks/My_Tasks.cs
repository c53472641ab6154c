using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
namespace SiteProjects.My_Tasks
{
    /// <summary>
    /// Hidden from the web part toolbox; the part only loads its user control.
    /// </summary>
    [ToolboxItemAttribute(false)]
    public class My_Tasks : WebPart
    {
        // Visual Studio might automatically update this path when you change the Visual Web Part project item.
        private const string _ascxPath = @"~/_CONTROLTEMPLATES/SiteProjects/My Tasks/My TasksUserControl.ascx";
        /// <summary>
        /// A missing control at this path throws when the part is rendered.
        /// </summary>
        protected override void CreateChildControls()
        {
            Control control = Page.LoadControl(_ascxPath);
            Controls.Add(control);
        }
    }
}
