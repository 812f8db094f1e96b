<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frm_ImportEPI.aspx.cs" Inherits="management_frm_ImportEPI" %>
<html>
<head runat="server">
    <title>Import NSE-CM EPI</title>
    <script type="text/javascript">
        function SignOff() { window.top.location.href = '../Login.aspx'; }
        function height() { }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h3>Import NSE-CM EPI File</h3>
        <table>
            <tr><td><asp:FileUpload ID="MarketStatsSelectFile" runat="server" />
                <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" /></td></tr>
            <tr id="trYesNo" runat="server"><td>The file exists. Import it again?
                <asp:Button ID="btnYes" runat="server" Text="Yes" OnClick="btnYes_Click" />
                <asp:Button ID="btnNo" runat="server" Text="No" OnClick="btnNo_Click" /></td></tr>
        </table>
        <asp:HiddenField ID="hdfname" runat="server" />
    </form>
</body>
</html>
