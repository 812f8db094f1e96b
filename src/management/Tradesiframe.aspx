<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Tradesiframe.aspx.cs" Inherits="management_Tradesiframe" %>
<html>
<head runat="server"><title>BSE Trade Import</title>
    <script type="text/javascript" src="../js/lookup.js"></script>
    <script type="text/javascript">
        function height() { }
        function hide() { }
        function show() { document.getElementById('trTerminal').style.display = ''; }
        function showtr_Cust() { document.getElementById('trCust').style.display = ''; }
        function OnLinkButtonClick() { }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="hdnDate" runat="server" />
        <asp:HiddenField ID="hdnTerminalID" runat="server" />
        <table>
            <tr><td>File format</td><td><asp:DropDownList ID="ddlFileList" runat="server">
                <asp:ListItem Value="1" Text="CSE-BSE" /><asp:ListItem Value="2" Text="BSE Member" />
                <asp:ListItem Value="3" Text="BSE TWS" /><asp:ListItem Value="4" Text="ODIN" />
                <asp:ListItem Value="5" Text="NOW" /><asp:ListItem Value="6" Text="Auction Offeror" />
                <asp:ListItem Value="7" Text="FastTrade" /><asp:ListItem Value="8" Text="Class" />
                <asp:ListItem Value="9" Text="OFS" /><asp:ListItem Value="10" Text="BuyBack" />
                <asp:ListItem Value="11" Text="ODIN CSV" /><asp:ListItem Value="12" Text="Influx" />
                <asp:ListItem Value="13" Text="Atin" /><asp:ListItem Value="14" Text="BEST (txt)" />
                <asp:ListItem Value="15" Text="MOSL" /><asp:ListItem Value="16" Text="Other" />
            </asp:DropDownList></td></tr>
            <tr><td>File</td><td><asp:FileUpload ID="OFDSelectFile" runat="server" />
                <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" /></td></tr>
            <tr><td colspan="2"><asp:Label ID="importstatus" runat="server" /></td></tr>
            <tr id="trYesNo" runat="server"><td colspan="2"><asp:Label ID="lblYesNo" runat="server" />
                <asp:Button ID="btnYes" runat="server" Text="Yes" OnClick="btnYes_Click" />
                <asp:Button ID="btnNo" runat="server" Text="No" OnClick="btnNo_Click" /></td></tr>
            <tr><td colspan="2"><div id="divStatus" runat="server"></div></td></tr>
            <tr id="trCust" style="display:none"><td colspan="2"><div id="divCust" runat="server"></div>
                Client <asp:TextBox ID="txtClient" runat="server" onkeyup="CallAjax(this,'SearchForTradeRegister',event)" />
                <asp:TextBox ID="txtClient_hidden" runat="server" style="display:none" />
                <asp:Button ID="btnCust" runat="server" Text="Assign To Client" OnClick="btnCust_Click" />
                <asp:Button ID="btnRemove" runat="server" Text="Remove These Trades" OnClick="btnRemove_Click" /></td></tr>
            <tr id="trTerminal" style="display:none"><td colspan="2"><div id="divterminalID" runat="server"></div>
                <asp:Button ID="btnTerminalYes" runat="server" Text="Yes" OnClick="btnTerminalYes_Click" />
                <asp:Button ID="btnTerminalNo" runat="server" Text="No" OnClick="btnTerminalNo_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
