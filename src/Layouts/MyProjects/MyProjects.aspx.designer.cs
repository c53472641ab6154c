namespace SiteProjects.Layouts.MyProjects
{
    public partial class My_Projects
    {
        protected global::System.Web.UI.UserControl UserControlMyProject;
    }
}
