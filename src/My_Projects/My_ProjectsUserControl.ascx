<%@ Control Language="C#" AutoEventWireup="true" Inherits="SiteProjects.My_Projects.My_ProjectsUserControl" %>
<asp:UpdatePanel ID="upnlProjectList" runat="server">
    <ContentTemplate>
        <asp:Label ID="lblMessage" runat="server" Visible="false" />
        <asp:GridView ID="gvProjectList" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="5"
            OnPageIndexChanging="gvProjectList_PageIndexChanging" OnRowDataBound="gvProjectList_ItemDataBound">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:Label ID="lblTitle" runat="server" Visible="false" Text='<%# Eval("ProjectName") %>' />
                        <asp:Label ID="lblUrl" runat="server" Visible="false" Text='<%# Eval("ProjectUrl") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Project">
                    <ItemTemplate><asp:HyperLink ID="hlkTitle" runat="server" /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="ProjectAuthor" HeaderText="Author" />
                <asp:BoundField DataField="CreationDate" HeaderText="Created" />
                <asp:TemplateField HeaderText="Description">
                    <ItemTemplate><asp:Label ID="lblDescription" runat="server" Text='<%# Eval("ProjectDescription") %>' /></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </ContentTemplate>
</asp:UpdatePanel>
