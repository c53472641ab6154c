<%@ Control Language="C#" AutoEventWireup="true" Inherits="SiteProjects.Project_Users.Project_UsersUserControl" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<script type="text/javascript">
    function AddProjectUserValidate() {
        if (document.getElementById('<%= myPeoplePicker.ClientID %>').value.replace(/[\s;,]/g, '') == '') {
            alert('Please select at least one user from people picker');
            return false;
        }
        return true;
    }
</script>
<asp:Label ID="lblMessage" runat="server" Visible="false" />
<asp:Panel ID="pnlShowProjectUsers" runat="server">
    <asp:GridView ID="gvShowProjectUsers" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
        OnRowDataBound="gvShowProjectUsers_RowDataBound" OnPageIndexChanging="gvShowProjectUsers_PageIndexChanging">
        <Columns>
            <asp:TemplateField>
                <ItemTemplate>
                    <asp:Label ID="lblProjectUser" runat="server" Visible="false" Text='<%# Eval("User Name") %>' />
                    <asp:Label ID="lblProfileAccountName" runat="server" Visible="false" Text='<%# Eval("User LoginName") %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Project users">
                <ItemTemplate><asp:HyperLink ID="hlkProjectUser" runat="server" /></ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <asp:LinkButton ID="hlkAddLink" runat="server" Text="Add project users" Enabled="false" CausesValidation="false" OnClick="hlkAddLink_Click" />
</asp:Panel>
<asp:Panel ID="pnlAddUser" runat="server" Visible="false">
    <table>
        <tr><td>Users:</td><td><SharePoint:PeopleEditor ID="myPeoplePicker" runat="server" /></td></tr>
        <tr><td>Group:</td><td><asp:DropDownList ID="ddlProjectGroup" runat="server" /></td></tr>
        <tr><td></td><td><asp:CheckBox ID="chkIsMail" runat="server" Text="Send welcome e-mail" /></td></tr>
        <tr>
            <td></td>
            <td>
                <asp:ImageButton ID="imbSubmit" runat="server" ImageUrl="/_layouts/images/SiteProjects/button.gif" AlternateText="Add" ToolTip="Add" CausesValidation="false" OnClick="imbSubmit_Click" />
                <asp:ImageButton ID="imbBack" runat="server" ImageUrl="/_layouts/images/SiteProjects/button.gif" AlternateText="Back" ToolTip="Back" CausesValidation="false" OnClick="imbBack_Click" />
            </td>
        </tr>
    </table>
</asp:Panel>
