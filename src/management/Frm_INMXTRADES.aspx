<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Frm_INMXTRADES.aspx.cs" Inherits="management_Frm_INMXTRADES" %>
<html>
<head id="Head1" runat="server">
    <title>Import MAREX Trades</title>
    <script type="text/javascript">
        function SignOff() { window.top.location.href = '../Login.aspx'; }
        function height() { }
        function Page_Load() { }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Panel ID="Panelmain" runat="server">
            <h3>Import MAREX Trades</h3>
            <asp:DropDownList ID="ddlFileList" runat="server"><asp:ListItem Value="MAREX" Text="MAREX Trades" /></asp:DropDownList>
            <asp:FileUpload ID="OFDSelectFile" runat="server" />
            <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" />
            <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate><asp:Label ID="lblMessage" runat="server" /></ContentTemplate></asp:UpdatePanel>
        </asp:Panel>
    </form>
</body>
</html>
