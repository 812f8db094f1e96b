<%@ Page Language="C#" AutoEventWireup="true" CodeFile="OfflineClient_Nominee.aspx.cs" Inherits="management_OfflineClient_Nominee" %>
<html>
<head runat="server"><title>Offline Client: Nominee</title></head>
<body>
    <form id="form1" runat="server">
        <dxtc:ASPxPageControl ID="ASPxPageControl1" runat="server" ActiveTabIndex="4">
            <dxtc:TabPage runat="server" Name="General" Text="General" />
            <dxtc:TabPage runat="server" Name="FirstHolder" Text="First Holder" />
            <dxtc:TabPage runat="server" Name="SecondHolder" Text="Second Holder"><a href="SecondHolder.aspx">Open the second holder tab</a></dxtc:TabPage>
            <dxtc:TabPage runat="server" Name="ThirdHolder" Text="Third Holder" />
            <dxtc:TabPage runat="server" Name="Nominee" Text="Nominee">
                <table>
                    <tr><td>Nominee/Guardian</td><td><asp:DropDownList ID="NomineeGaurdianIndicator" runat="server"><asp:ListItem Value="N" Text="Nominee" /><asp:ListItem Value="G" Text="Guardian" /></asp:DropDownList></td></tr>
                    <tr><td>Name</td><td><asp:TextBox ID="NomineeGaurdianName" runat="server" /></td></tr>
                    <tr><td>Date of Birth (minor)</td><td><dxe:ASPxDateEdit ID="DOBMinor" runat="server" EditFormatString="dd-MM-yyyy" /></td></tr>
                    <tr><td>Nominee/Guardian Address Present</td><td><asp:DropDownList ID="NomGaurdAddPresent" runat="server"><asp:ListItem Value="N" Text="No" /><asp:ListItem Value="Y" Text="Yes" /></asp:DropDownList></td></tr>
                    <tr><td>Nominee a Minor</td><td><asp:DropDownList ID="NomineeMinorIndicator" runat="server"><asp:ListItem Value="N" Text="No" /><asp:ListItem Value="Y" Text="Yes" /></asp:DropDownList></td></tr>
                    <tr><td>Minor Nominee's Guardian</td><td><asp:TextBox ID="MinorNomineeGaurdianName" runat="server" /></td></tr>
                    <tr><td>Date of Birth (minor nominee)</td><td><dxe:ASPxDateEdit ID="DOBMinorNominee" runat="server" EditFormatString="dd-MM-yyyy" /></td></tr>
                    <tr><td>Minor Nominee's Guardian Address Present</td><td><asp:DropDownList ID="MinorNomGaurdAddPresent" runat="server"><asp:ListItem Value="N" Text="No" /><asp:ListItem Value="Y" Text="Yes" /></asp:DropDownList></td></tr>
                </table>
                <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
                <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
            </dxtc:TabPage>
            <dxtc:TabPage runat="server" Name="BankRelated" Text="Bank" />
            <dxtc:TabPage runat="server" Name="Address" Text="Address" />
            <dxtc:TabPage runat="server" Name="AuthorizedSignatories" Text="Authorized Signatories" />
            <dxtc:TabPage runat="server" Name="POADetail" Text="POA" />
            <dxtc:TabPage runat="server" Name="Signature" Text="Signature" />
        </dxtc:ASPxPageControl>
    </form>
</body>
</html>
