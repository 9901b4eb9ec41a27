<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Web Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2><%= getCatpion(1) %></h2>
        <table>
            <tr>
                <td><asp:Label ID="lblUser" runat="server" Text="User" CssClass="lblUserCss1" /></td>
                <td><asp:TextBox ID="txtUserID" runat="server" /></td>
            </tr>
            <tr>
                <td><%= getCatpion(2) %></td>
                <td><asp:TextBox ID="txtPwd" runat="server" TextMode="Password" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="loginby" runat="server"><%= getCatpion(3) %></asp:Label></td>
                <td><asp:DropDownList ID="ddlloginby" runat="server" /></td>
            </tr>
            <tr>
                <td colspan="2"><asp:CheckBox ID="chkLogin" runat="server" Text="CRM Login" AutoPostBack="true" OnCheckedChanged="chkLogin_CheckedChanged" /></td>
            </tr>
            <tr>
                <td colspan="2">
                    <asp:Button ID="btnLogin" runat="server" Text="Login" OnClick="btnLogin_Click" />
                    <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
                </td>
            </tr>
        </table>
        <asp:Label ID="lblError" runat="server" ForeColor="Red" />
    </form>
</body>
</html>
