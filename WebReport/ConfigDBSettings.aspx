<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ConfigDBSettings.aspx.cs" Inherits="ConfigDBSettings" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Database Settings</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h2>Database Settings</h2>
        <div id="step2" runat="server">
            <asp:Label ID="lblmessage" runat="server" Text="Sign in with your CRM ID to change the database settings." />
            <table>
                <tr><td>CRM ID</td><td><asp:TextBox ID="txtUserID" runat="server" /></td></tr>
                <tr><td>Password</td><td><asp:TextBox ID="txtPwd" runat="server" TextMode="Password" /></td></tr>
            </table>
            <asp:Button ID="btnLogin" runat="server" Text="Login" OnClick="btnLogin_Click" />
            <asp:Label ID="lblError" runat="server" ForeColor="Red" />
        </div>
        <div id="step3" runat="server">
            <table>
                <tr><td>Server</td><td><asp:TextBox ID="txtServerIP" runat="server" /></td></tr>
                <tr><td>Instance</td><td><asp:TextBox ID="txtInstanceName" runat="server" /></td></tr>
                <tr><td>Port</td><td><asp:TextBox ID="txtPort" runat="server" /></td></tr>
                <tr><td>Database</td><td><asp:TextBox ID="txtDatabaseName" runat="server" /></td></tr>
                <tr><td>User ID</td><td><asp:TextBox ID="txtSQLUserId" runat="server" /></td></tr>
                <tr><td>Password</td><td><asp:TextBox ID="txtSQLPassword" runat="server" /></td></tr>
            </table>
            <asp:Button ID="btnLoginWO" runat="server" Text="Save" OnClick="btnLoginWO_Click" />
            <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        </div>
    </form>
</body>
</html>
