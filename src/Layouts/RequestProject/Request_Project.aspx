<%@ Page Language="C#" AutoEventWireup="true" Inherits="SiteProjects.Layouts.RequestProject.Request_Project" %>
<%@ Register TagPrefix="SiteProjects" TagName="UserControlRequestProject" Src="~/_CONTROLTEMPLATES/SiteProjects/Request Project/Request ProjectUserControl.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Request a Project</title></head>
<body>
    <form id="form1" runat="server">
        <h2>Request a Project</h2>
        <SiteProjects:UserControlRequestProject ID="UserControlRequestProject" runat="server" />
    </form>
</body>
</html>
