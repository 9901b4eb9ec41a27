<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Maintenance.aspx.cs" Inherits="Maintenance" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Maintenance</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2><asp:Label ID="lblHeading" runat="server" /></h2>
        <p><asp:Label ID="lblContent" runat="server" /></p>
        <address>
            <asp:Label ID="lblCmpyName" runat="server" /><br />
            <asp:Label ID="lblStreet" runat="server" /><br />
            <asp:Label ID="lblPincode" runat="server" /><br />
            <asp:Label ID="labPhonenumber" runat="server" />
        </address>
    </form>
</body>
</html>
