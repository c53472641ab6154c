<%@ Page Language="C#" AutoEventWireup="true" Inherits="SiteProjects.Layouts.MyProjects.My_Projects" %>
<%@ Register TagPrefix="SiteProjects" TagName="UserControlMyProject" Src="~/_CONTROLTEMPLATES/SiteProjects/My Projects/My ProjectsUserControl.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>My Projects</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager" runat="server" />
        <h2>My Projects</h2>
        <SiteProjects:UserControlMyProject ID="UserControlMyProject" runat="server" />
    </form>
</body>
</html>
