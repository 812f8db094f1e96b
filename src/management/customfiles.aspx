<%@ Page Language="C#" AutoEventWireup="true" CodeFile="customfiles.aspx.cs" Inherits="management_customfiles" %>
<html>
<head runat="server">
    <title>Custom Files</title>
    <script type="text/javascript" src="../js/lookup.js"></script>
    <script type="text/javascript">
        function SignOff() { window.top.location.href = '../Login.aspx'; }
        function Page_Load() { }
        function norecord() { alert('No record found.'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Custom Files</h3>
        <p>From <dxe:ASPxDateEdit ID="dtfrom" runat="server" /> To <dxe:ASPxDateEdit ID="dtto" runat="server" /></p>
        <p>Client <input id="txtClient" onkeyup="CallAjax(this,'SearchForTradeRegister',event)" /> (blank: all clients)
            <asp:TextBox ID="txtClient_hidden" runat="server" style="display:none" /></p>
        <p>File type <asp:DropDownList ID="cmbfiletype" runat="server">
            <asp:ListItem Value="DAILY" Text="Day-wise positions" /><asp:ListItem Value="NET" Text="Net positions" />
        </asp:DropDownList></p>
        <asp:Button ID="btnshow" runat="server" Text="Generate" OnClick="btnshow_Click" />
    </form>
</body>
</html>
