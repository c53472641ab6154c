<%@ Control Language="C#" AutoEventWireup="true" Inherits="SiteProjects.Request_Additional_Project_User.Request_Additional_Project_UserUserControl" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<script type="text/javascript">
    function RBNewValidate() {
        if (document.getElementById('<%= rdoCollaborator.ClientID %>').checked || document.getElementById('<%= rdoOwner.ClientID %>').checked) return true;
        alert('Please select the role of the new user');
        return false;
    }
    function RBRicValidate() {
        if (document.getElementById('<%= rdoCollaboratorRic.ClientID %>').checked || document.getElementById('<%= rdoOwnerRic.ClientID %>').checked) return true;
        alert('Please select the role of the users');
        return false;
    }
</script>
<asp:Label ID="lblmessage" runat="server" />
<h4>New person</h4>
<table>
    <tr><td>Name:</td><td><asp:TextBox ID="txtusername" runat="server" /></td></tr>
    <tr><td>E-mail:</td><td><asp:TextBox ID="txtEmail" runat="server" /></td></tr>
    <tr>
        <td>Role:</td>
        <td>
            <asp:RadioButton ID="rdoCollaborator" runat="server" GroupName="NewUser" Text="Collaborator" OnCheckedChanged="rdoNewUser_CheckedChanged" />
            <asp:RadioButton ID="rdoOwner" runat="server" GroupName="NewUser" Text="Owner" OnCheckedChanged="rdoNewUser_CheckedChanged" />
        </td>
    </tr>
    <tr>
        <td></td>
        <td>
            <asp:ImageButton ID="imbSendMail" runat="server" ImageUrl="/_layouts/images/SiteProjects/button.gif" AlternateText="Send Request" ToolTip="Send Request" CausesValidation="false" OnClick="imbSendMail_Click" />
            <asp:ImageButton ID="imbBackNew" runat="server" ImageUrl="/_layouts/images/SiteProjects/button.gif" AlternateText="Back" ToolTip="Back" CausesValidation="false" OnClick="imbBackNew_Click" />
        </td>
    </tr>
</table>
<h4>People from the directory</h4>
<table>
    <tr><td>Users:</td><td><SharePoint:PeopleEditor ID="myPeoplePicker" runat="server" /></td></tr>
    <tr>
        <td>Role:</td>
        <td>
            <asp:RadioButton ID="rdoCollaboratorRic" runat="server" GroupName="RicUser" Text="Collaborator" OnCheckedChanged="rdoRicUser_CheckedChanged" />
            <asp:RadioButton ID="rdoOwnerRic" runat="server" GroupName="RicUser" Text="Owner" OnCheckedChanged="rdoRicUser_CheckedChanged" />
        </td>
    </tr>
    <tr>
        <td></td>
        <td>
            <asp:ImageButton ID="imbRicSubmit" runat="server" ImageUrl="/_layouts/images/SiteProjects/button.gif" AlternateText="Send Request" ToolTip="Send Request" CausesValidation="false" OnClick="imbRicSubmit_Click" />
            <asp:ImageButton ID="imbBack" runat="server" ImageUrl="/_layouts/images/SiteProjects/button.gif" AlternateText="Back" ToolTip="Back" CausesValidation="false" OnClick="imbBack_Click" />
        </td>
    </tr>
</table>
