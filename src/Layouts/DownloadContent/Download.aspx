<%@ Page Language="C#" AutoEventWireup="true" Inherits="SiteProjects.Layouts.DownloadContent.Download" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Download Project Content</title></head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
