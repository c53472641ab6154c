<%-- The host's home page of a project site (/projects/<name>/default.aspx), with the web parts that its owner placed on it. --%>
<%@ Page Language="C#" %>
<%@ Register TagPrefix="WebPartPages" Namespace="Microsoft.SharePoint.WebPartPages" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="ProjectUsers" Namespace="SiteProjects.Project_Users" Assembly="SiteProjects" %>
<%@ Register TagPrefix="RequestAddUser" Namespace="SiteProjects.Request_Additional_Project_User" Assembly="SiteProjects" %>
<%@ Register TagPrefix="DeleteProject" Namespace="SiteProjects.Delete_Project" Assembly="SiteProjects" %>
<!DOCTYPE html>
<html>
<head runat="server"><title><%= Microsoft.SharePoint.SPContext.Current.Web.Title %></title></head>
<body>
    <form id="form1" runat="server">
        <h1><%= Microsoft.SharePoint.SPContext.Current.Web.Title %></h1>
        <p><%= Microsoft.SharePoint.SPContext.Current.Web.Description %></p>
        <WebPartPages:WebPartZone ID="Main" runat="server">
            <h3>Project Users</h3>
            <ProjectUsers:Project_Users ID="ProjectUsers" runat="server" />
            <h3>Request an Additional Project User</h3>
            <RequestAddUser:Request_Additional_Project_User ID="RequestAddUser" runat="server" />
            <h3>Delete Project</h3>
            <DeleteProject:Delete_Project ID="DeleteProject" runat="server" />
        </WebPartPages:WebPartZone>
    </form>
</body>
</html>
