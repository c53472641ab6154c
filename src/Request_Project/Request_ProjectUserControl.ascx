<%@ Control Language="C#" AutoEventWireup="true" Inherits="SiteProjects.Request_Project.Request_ProjectUserControl" %>
<table>
    <tr><td colspan="2"><asp:Label ID="lblMessage" runat="server" /></td></tr>
    <tr>
        <td>Project name:</td>
        <td>
            <asp:TextBox ID="txtProjectName" runat="server" MaxLength="50" />
            <asp:RequiredFieldValidator ID="rfvProjectName" runat="server" ControlToValidate="txtProjectName" ValidationGroup="RequestProject" ForeColor="Red" ErrorMessage="Please enter the project name" />
        </td>
    </tr>
    <tr><td>Description:</td><td><asp:TextBox ID="txtDescription" runat="server" TextMode="MultiLine" Rows="4" /></td></tr>
    <tr>
        <td></td>
        <td>
            <asp:ImageButton ID="imbSendProjectRequest" runat="server" ImageUrl="/_layouts/images/SiteProjects/button.gif" AlternateText="Send Request" ToolTip="Send Request" ValidationGroup="RequestProject" OnClientClick="return Page_ClientValidate('RequestProject');" OnClick="imbSendProjectRequest_Click" />
            <asp:ImageButton ID="imbCancel" runat="server" ImageUrl="/_layouts/images/SiteProjects/button.gif" AlternateText="Cancel" ToolTip="Cancel" CausesValidation="false" OnClick="imbCancel_Click" />
        </td>
    </tr>
</table>
