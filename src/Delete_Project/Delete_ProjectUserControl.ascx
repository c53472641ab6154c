<%@ Control Language="C#" AutoEventWireup="true" Inherits="SiteProjects.Delete_Project.Delete_ProjectUserControl" %>
<asp:ImageButton ID="imgDeleteProject" runat="server" ImageUrl="/_layouts/images/SiteProjects/button.gif" AlternateText="Delete Project" ToolTip="Delete Project" Enabled="false" CausesValidation="false" OnClick="imgDeleteProject_Click" />
