<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frmNsdlClients_JointHolders.aspx.cs" Inherits="management_frmNsdlClients_JointHolders" %>
<html>
<head runat="server"><title>Joint Holders</title></head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><th></th><th>Second Holder</th><th>Third Holder</th></tr>
            <tr><td>Name</td><td><dxe:ASPxMemo ID="memoSecondName" runat="server" ReadOnly="true" /></td><td><dxe:ASPxMemo ID="memoThirdName" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>Father/Husband Name</td><td><dxe:ASPxMemo ID="memoSecondFatherHusbandName" runat="server" ReadOnly="true" /></td><td><dxe:ASPxMemo ID="memoThirdFatherHusbandName" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>PAN</td><td><dxe:ASPxTextBox ID="txtSecondPAN" runat="server" ReadOnly="true" /></td><td><dxe:ASPxTextBox ID="txtThirdPAN" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>MAPIN</td><td><dxe:ASPxTextBox ID="txtSecondMAPIN" runat="server" ReadOnly="true" /></td><td><dxe:ASPxTextBox ID="txtThirdMAPIN" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>E-mail</td><td><dxe:ASPxMemo ID="memoSecondEmail" runat="server" ReadOnly="true" /></td><td><dxe:ASPxMemo ID="memoThirdEmail" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>Mobile</td><td><dxe:ASPxMemo ID="memoSecondMobile" runat="server" ReadOnly="true" /></td><td><dxe:ASPxMemo ID="memoThirdMobile" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>SMS</td><td><dxe:ASPxTextBox ID="txtSecondSMS" runat="server" ReadOnly="true" /></td><td><dxe:ASPxTextBox ID="txtThirdSMS" runat="server" ReadOnly="true" /></td></tr>
        </table>
    </form>
</body>
</html>
