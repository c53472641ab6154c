<%@ Control Language="C#" AutoEventWireup="true" Inherits="SiteProjects.My_Tasks.My_TasksUserControl" %>
<asp:Label ID="lblmessage" runat="server" Visible="false" />
<asp:GridView ID="gvShowAllAssignTask" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
    OnPageIndexChanging="gvShowAllAssignTask_PageIndexChanging">
    <Columns>
        <asp:HyperLinkField HeaderText="Task" DataTextField="Title" DataNavigateUrlFields="TaskURL" />
        <asp:BoundField DataField="Project" HeaderText="Project" />
        <asp:BoundField DataField="AssignedTo" HeaderText="Assigned To" />
        <asp:BoundField DataField="CreatedBy" HeaderText="Created By" />
    </Columns>
</asp:GridView>
