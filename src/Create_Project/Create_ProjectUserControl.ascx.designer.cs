namespace SiteProjects.Create_Project
{
    public partial class Create_ProjectUserControl
    {
        protected global::System.Web.UI.WebControls.Label lblMessage;

        protected global::System.Web.UI.WebControls.TextBox txtCreateProjectName;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvCreateProjectName;

        protected global::System.Web.UI.WebControls.RegularExpressionValidator revCreateProjectName;

        protected global::System.Web.UI.WebControls.TextBox txtDescription;

        protected global::System.Web.UI.WebControls.ImageButton imbCreateProject;

        protected global::System.Web.UI.WebControls.ImageButton imbCancel;
    }
}
