<%@ Page Language="C#" AutoEventWireup="true" Inherits="SiteProjects.Layouts.CreateProject.Create_Project" %>
<%@ Register TagPrefix="SiteProjects" TagName="UserControlCreateProject" Src="~/_CONTROLTEMPLATES/SiteProjects/Create Project/Create ProjectUserControl.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Create a Project</title></head>
<body>
    <form id="form1" runat="server">
        <h2>Create a Project</h2>
        <SiteProjects:UserControlCreateProject ID="UserControlCreateProject" runat="server" />
    </form>
</body>
</html>
