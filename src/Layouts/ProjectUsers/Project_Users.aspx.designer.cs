namespace SiteProjects.Layouts.ProjectUsers
{
    public partial class Project_Users
    {
        protected global::System.Web.UI.UserControl UserControlProjectUsers;
    }
}
