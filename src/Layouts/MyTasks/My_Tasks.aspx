<%@ Page Language="C#" AutoEventWireup="true" Inherits="SiteProjects.Layouts.MyTasks.My_Tasks" %>
<%@ Register TagPrefix="SiteProjects" TagName="UserControlMyTask" Src="~/_CONTROLTEMPLATES/SiteProjects/My Tasks/My TasksUserControl.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>My Tasks</title></head>
<body>
    <form id="form1" runat="server">
        <h2>My Tasks</h2>
        <SiteProjects:UserControlMyTask ID="UserControlMyTask" runat="server" />
    </form>
</body>
</html>
