<%@ Control Language="C#" AutoEventWireup="true" Inherits="SiteProjects.Create_Project.Create_ProjectUserControl" %>
<table>
    <tr><td colspan="2"><asp:Label ID="lblMessage" runat="server" /></td></tr>
    <tr>
        <td>Project name:</td>
        <td>
            <asp:TextBox ID="txtCreateProjectName" runat="server" MaxLength="50" />
            <asp:RequiredFieldValidator ID="rfvCreateProjectName" runat="server" ControlToValidate="txtCreateProjectName" ValidationGroup="CreateProject" ForeColor="Red" ErrorMessage="Please enter the project name" />
            <asp:RegularExpressionValidator ID="revCreateProjectName" runat="server" ControlToValidate="txtCreateProjectName" ValidationGroup="CreateProject" ForeColor="Red" ValidationExpression="^[A-Za-z0-9 _-]+$" ErrorMessage="Use letters, digits, spaces, '-' and '_' only" />
        </td>
    </tr>
    <tr><td>Description:</td><td><asp:TextBox ID="txtDescription" runat="server" TextMode="MultiLine" Rows="4" /></td></tr>
    <tr>
        <td></td>
        <td>
            <asp:ImageButton ID="imbCreateProject" runat="server" ImageUrl="/_layouts/images/SiteProjects/button.gif" AlternateText="Create Project" ToolTip="Create Project" ValidationGroup="CreateProject" OnClientClick="return Page_ClientValidate('CreateProject');" OnClick="imbCreateProject_Click" />
            <asp:ImageButton ID="imbCancel" runat="server" ImageUrl="/_layouts/images/SiteProjects/button.gif" AlternateText="Cancel" ToolTip="Cancel" CausesValidation="false" OnClick="imbCancel_Click" />
        </td>
    </tr>
</table>
