<%@ Page Title="Dashboard" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="dashboard.aspx.cs" Inherits="dashboard" %>
<%@ Register Src="~/UserControl/UniquePageIdControl.ascx" TagPrefix="uc" TagName="UniquePageIdControl" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <uc:UniquePageIdControl ID="UniquePageIdControl" runat="server" />
    <div id="divDashboardMenuButtons" runat="server"></div>
    <asp:Label ID="lblError" runat="server" ForeColor="Red" />
    <div id="gridpanel" runat="server">
        <asp:GridView ID="gvReportDetail" runat="server" AutoGenerateColumns="false"
            OnRowCommand="gvReportDetail_RowCommand" OnRowCreated="gvReportDetail_RowCreated" />
    </div>
    <asp:Button ID="btnShow" runat="server" Text="Notice" />
    <asp:Panel ID="Panel1" runat="server" CssClass="modalPopup">
        <h3><asp:Label ID="lblHeading" runat="server" /></h3>
        <div id="ifMainPage" runat="server"><img src="MainpageSettings.aspx?FileName=splash.png" alt="" /></div>
        <asp:Button ID="btnClose" runat="server" />
    </asp:Panel>
    <ajaxToolkit:ModalPopupExtender ID="mp1" runat="server" TargetControlID="btnShow" PopupControlID="Panel1"
        CancelControlID="btnClose" BackgroundCssClass="modalBackground" />
</asp:Content>
