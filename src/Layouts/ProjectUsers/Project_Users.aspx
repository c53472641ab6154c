<%@ Page Language="C#" AutoEventWireup="true" Inherits="SiteProjects.Layouts.ProjectUsers.Project_Users" %>
<%@ Register TagPrefix="SiteProjects" TagName="UserControlProjectUsers" Src="~/_CONTROLTEMPLATES/SiteProjects/Project Users/Project UsersUserControl.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Project Users</title></head>
<body>
    <form id="form1" runat="server">
        <h2>Project Users</h2>
        <SiteProjects:UserControlProjectUsers ID="UserControlProjectUsers" runat="server" />
    </form>
</body>
</html>
