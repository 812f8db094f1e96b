<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Login.aspx.cs" Inherits="Login" %>
<html>
<head runat="server"><title>Sign in</title></head>
<body>
    <form id="form1" runat="server">
        <h3>Back office: sign in</h3>
        <table>
            <tr><td>User</td><td><asp:TextBox ID="txtUserName" runat="server" /></td></tr>
            <tr><td>Password</td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td></tr>
            <tr><td></td><td><asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" /></td></tr>
        </table>
        <asp:Label ID="lblMessage" runat="server" ForeColor="Red" />
    </form>
</body>
</html>
