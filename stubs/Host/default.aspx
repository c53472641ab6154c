<%-- The host's home page of the root site, with the web parts that a site owner placed on it. --%>
<%@ Page Language="C#" %>
<%@ Register TagPrefix="WebPartPages" Namespace="Microsoft.SharePoint.WebPartPages" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="RequestProject" Namespace="SiteProjects.Request_Project" Assembly="SiteProjects" %>
<%@ Register TagPrefix="CreateProject" Namespace="SiteProjects.Create_Project" Assembly="SiteProjects" %>
<%@ Register TagPrefix="MyProjects" Namespace="SiteProjects.My_Projects" Assembly="SiteProjects" %>
<%@ Register TagPrefix="MyTasks" Namespace="SiteProjects.My_Tasks" Assembly="SiteProjects" %>
<!DOCTYPE html>
<html>
<head runat="server"><title><%= Microsoft.SharePoint.SPContext.Current.Web.Title %></title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager" runat="server" />
        <h1><%= Microsoft.SharePoint.SPContext.Current.Web.Title %></h1>
        <WebPartPages:WebPartZone ID="Main" runat="server">
            <h3>Request a Project</h3>
            <RequestProject:Request_Project ID="RequestProject" runat="server" />
            <h3>Create a Project</h3>
            <CreateProject:Create_Project ID="CreateProject" runat="server" />
            <h3>My Projects</h3>
            <MyProjects:My_Projects ID="MyProjects" runat="server" />
            <h3>My Tasks</h3>
            <MyTasks:My_Tasks ID="MyTasks" runat="server" />
        </WebPartPages:WebPartZone>
    </form>
</body>
</html>
