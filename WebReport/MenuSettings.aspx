<%@ Page Title="Menu Settings" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="MenuSettings.aspx.cs" Inherits="MenuSettings" %>
<%@ Register Src="~/UserControl/UniquePageIdControl.ascx" TagPrefix="uc" TagName="UniquePageIdControl" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:UniquePageIdControl ID="UniquePageIdControl" runat="server" />
    <h3>Menu Settings</h3>
    <div id="systemsearch" runat="server">
        Designation <asp:DropDownList ID="ddlUserType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUserType_SelectedIndexChanged" />
    </div>
    <table>
        <tr>
            <td style="vertical-align: top">
                <div id="tblHeaderUser" runat="server">
                    <asp:CheckBox ID="chkSelectAllUser" runat="server" Text="All users" AutoPostBack="true" OnCheckedChanged="chkSelectAllUser_CheckedChanged" />
                </div>
                <asp:GridView ID="gvUserInfo" runat="server" AutoGenerateColumns="false">
                    <Columns>
                        <asp:TemplateField HeaderText="User">
                            <ItemTemplate>
                                <asp:Label ID="lblRepID" runat="server" Text='<%# Eval("code") %>' />
                                <asp:CheckBox ID="chkRowUser" runat="server" />
                            </ItemTemplate>
                        </asp:TemplateField>
                        <asp:TemplateField HeaderText="Name">
                            <ItemTemplate>
                                <asp:LinkButton ID="lnkMenu" runat="server" Text='<%# Eval("name") %>' CommandArgument='<%# Eval("code") %>' OnClick="lnkMenu_Click" />
                            </ItemTemplate>
                        </asp:TemplateField>
                        <asp:TemplateField>
                            <ItemTemplate>
                                <asp:LinkButton ID="lnkDelete" runat="server" Text="Delete menus" CommandArgument='<%# Eval("code") %>' OnClick="lnkDelete_Click" />
                            </ItemTemplate>
                        </asp:TemplateField>
                    </Columns>
                </asp:GridView>
            </td>
            <td style="vertical-align: top">
                <div id="searchmenu" runat="server"></div>
                <div id="tblMenuHeaderDiv" runat="server">
                    <asp:CheckBox ID="chkSelectAllMenu" runat="server" Text="All menus" AutoPostBack="true" OnCheckedChanged="chkSelectAllMenu_CheckedChanged" />
                </div>
                <asp:GridView ID="gvMenuList" runat="server" AutoGenerateColumns="false" ShowHeader="false" OnRowDataBound="gvMenuList_RowDataBound">
                    <Columns>
                        <asp:TemplateField>
                            <ItemTemplate>
                                <asp:Label ID="lblMenuID" runat="server" Text='<%# Eval("wrm_id") %>' />
                                <asp:Label ID="wrm_parent_id" runat="server" Text='<%# Eval("wrm_parent_id") %>' Visible="false" />
                                <asp:CheckBox ID="chkRowMenu" runat="server" AutoPostBack="true" OnCheckedChanged="chkRowMenu_CheckedChanged" />
                            </ItemTemplate>
                        </asp:TemplateField>
                        <asp:BoundField DataField="wrm_name" />
                    </Columns>
                </asp:GridView>
                <asp:GridView ID="gvMenuPopup" runat="server" AutoGenerateColumns="false" ShowHeader="false" Visible="false" OnRowDataBound="gvMenuPopup_RowDataBound">
                    <Columns>
                        <asp:TemplateField>
                            <ItemTemplate>
                                <asp:Label ID="lblMenuID1" runat="server" Text='<%# Eval("wrm_id") %>' />
                                <asp:Label ID="wrm_parent_id" runat="server" Text='<%# Eval("wrm_parent_id") %>' Visible="false" />
                                <asp:Label ID="lblUserMenuID" runat="server" Text='<%# Eval("wrum_menu_id") %>' Visible="false" />
                                <asp:CheckBox ID="chkRowMenu1" runat="server" AutoPostBack="true" OnCheckedChanged="chkRowMenuPopup_CheckedChanged" />
                            </ItemTemplate>
                        </asp:TemplateField>
                        <asp:BoundField DataField="wrm_name" />
                    </Columns>
                </asp:GridView>
            </td>
        </tr>
    </table>
    <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
    <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
    <asp:Button ID="btnShow" runat="server" Text="Show" OnClick="btnShow_Click" />
</asp:Content>
