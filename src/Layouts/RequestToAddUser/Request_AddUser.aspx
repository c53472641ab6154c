<%@ Page Language="C#" AutoEventWireup="true" Inherits="SiteProjects.Layouts.RequestToAddUser.Request_AddUser" %>
<%@ Register TagPrefix="SiteProjects" TagName="UserControlRequestAddUser" Src="~/_CONTROLTEMPLATES/SiteProjects/Request Additional Project User/Request Additional Project UserUserControl.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Request an Additional Project User</title></head>
<body>
    <form id="form1" runat="server">
        <h2>Request an Additional Project User</h2>
        <SiteProjects:UserControlRequestAddUser ID="UserControlRequestAddUser" runat="server" />
    </form>
</body>
</html>
