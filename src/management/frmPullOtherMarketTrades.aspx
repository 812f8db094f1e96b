<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frmPullOtherMarketTrades.aspx.cs" Inherits="management_frmPullOtherMarketTrades" %>
<html>
<head runat="server">
    <title>Pull Other Market Trades</title>
    <script type="text/javascript">
        function SignOff() { window.top.location.href = '../Login.aspx'; }
        function height() { }
        function Validate() { alert('Trades Pulled Successfully'); }
        function ValidateEr() { alert('Select the segment to pull the trades from'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Pull Other Market Trades</h3>
        <table>
            <tr><td>Client</td><td><asp:DropDownList ID="cmbTargetCl" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbTargetCl_SelectedIndexChanged" /></td></tr>
            <tr><td>Segment</td><td><asp:DropDownList ID="cmbCompSeg" runat="server"><asp:ListItem Value="0" Text="--Select--" /></asp:DropDownList></td></tr>
            <tr><td>From</td><td><dxe:ASPxDateEdit ID="dtDate" runat="server" /></td></tr>
            <tr><td>To</td><td><dxe:ASPxDateEdit ID="dtToDate" runat="server" /></td></tr>
        </table>
        <asp:Button ID="btnAdd" runat="server" Text="Pull Trades" OnClick="btnAdd_Click" />
    </form>
</body>
</html>
