<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frm_KGIClosingRates.aspx.cs" Inherits="management_frm_KGIClosingRates" %>
<html>
<head runat="server">
    <title>Import KGI Closing Rates</title>
    <script type="text/javascript">
        function SignOff() { window.top.location.href = '../Login.aspx'; }
        function PageLoad() { }
        function HideShowGrid(s) { document.getElementById('divMissing').style.display = s == '1' ? '' : 'none'; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h3>Import KGI Closing Rates</h3>
        <asp:FileUpload ID="OFDSelectFile" runat="server" />
        <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" />
        <div id="divMissing" style="display:none"><h4>Products not found</h4><asp:GridView ID="GvMissingProducts" runat="server" /></div>
    </form>
</body>
</html>
