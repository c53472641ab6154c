<%@ Page Language="C#" AutoEventWireup="true" Inherits="SiteProjects.Layouts.DeleteProject.DeleteProject" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Delete Project</title></head>
<body>
    <form id="form1" runat="server">
        <h2>Delete Project</h2>
        <p>Project site: <asp:Label ID="siteName" runat="server" /></p>
        <p>Download your documents before you delete the project; deleting it removes the site and all its content.</p>
        <asp:Button ID="btnDownloadcontent" runat="server" Text="Download" />
        <asp:Button ID="btnDel" runat="server" Text="Delete" OnClientClick="return confirm('Delete this project and all its content?');" OnClick="btnDel_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <p><asp:Label ID="lblMessage" runat="server" ForeColor="Red" /></p>
    </form>
</body>
</html>
