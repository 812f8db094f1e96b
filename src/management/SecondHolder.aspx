<%@ Page Language="C#" AutoEventWireup="true" CodeFile="SecondHolder.aspx.cs" Inherits="management_OfflineClient_SecondHolder" %>
<html>
<head runat="server"><title>Offline Client: Second Holder</title></head>
<body>
    <form id="form1" runat="server">
        <dxtc:ASPxPageControl ID="ASPxPageControl1" runat="server" ActiveTabIndex="2">
            <dxtc:TabPage runat="server" Name="General" Text="General" />
            <dxtc:TabPage runat="server" Name="FirstHolder" Text="First Holder" />
            <dxtc:TabPage runat="server" Name="SecondHolder" Text="Second Holder">
                <table>
                    <tr><td>Name</td><td><asp:TextBox ID="SecondHolderName" runat="server" /></td></tr>
                    <tr><td>Father/Husband Name</td><td><asp:TextBox ID="SecondHolderFatherHusbandName" runat="server" /></td></tr>
                    <tr><td>PAN</td><td><asp:TextBox ID="SecondHolderPAN" runat="server" /></td></tr>
                    <tr><td>PAN Flag</td><td><asp:DropDownList ID="SecondHolderPANFlag" runat="server"><asp:ListItem Value="N" Text="No" /><asp:ListItem Value="Y" Text="Yes" /></asp:DropDownList></td></tr>
                    <tr><td>POA Mapping</td><td><asp:TextBox ID="SecondHolderPOAMappingN" runat="server" /></td></tr>
                    <tr><td>E-mail</td><td><asp:TextBox ID="SecondHolderEmail" runat="server" /></td></tr>
                    <tr><td>Mobile</td><td><asp:TextBox ID="SecondHolderMobile" runat="server" /></td></tr>
                    <tr><td>SMS Facility</td><td><asp:DropDownList ID="SecondHolderSMSFacility" runat="server"><asp:ListItem Value="N" Text="No" /><asp:ListItem Value="Y" Text="Yes" /></asp:DropDownList></td></tr>
                    <tr><td>Authorised Signatory</td><td><asp:DropDownList ID="SecondHolderAuthFlag" runat="server"><asp:ListItem Value="N" Text="No" /><asp:ListItem Value="Y" Text="Yes" /></asp:DropDownList></td></tr>
                    <tr><td>Authorised Signatories</td><td><asp:TextBox ID="SecondHolderAuthSignatoriesN" runat="server" /></td></tr>
                </table>
                <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
                <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
            </dxtc:TabPage>
            <dxtc:TabPage runat="server" Name="ThirdHolder" Text="Third Holder" />
            <dxtc:TabPage runat="server" Name="Nominee" Text="Nominee"><a href="OfflineClient_Nominee.aspx">Open the nominee tab</a></dxtc:TabPage>
            <dxtc:TabPage runat="server" Name="BankRelated" Text="Bank" />
            <dxtc:TabPage runat="server" Name="Address" Text="Address" />
            <dxtc:TabPage runat="server" Name="AuthorizedSignatories" Text="Authorized Signatories" />
            <dxtc:TabPage runat="server" Name="POADetail" Text="POA" />
            <dxtc:TabPage runat="server" Name="Signature" Text="Signature" />
        </dxtc:ASPxPageControl>
    </form>
</body>
</html>
