<%@ Page Language="C#" AutoEventWireup="true" CodeFile="ClearingTax.aspx.cs" Inherits="management_ClearingTax" %>
<html>
<head runat="server">
    <title>Clearing fee set-up</title>
    <script type="text/javascript" src="../js/lookup.js"></script>
    <script type="text/javascript">
        function Page_Load() { }
        function textValidation() { return true; }
        function winclose() { window.close(); }
        function ALERT(m) { alert('This clearing fee set-up already exists from that date.'); }
        function OnTaxChangedFromPage(t) { }
        function Scrip(x) { }
        function HideAfterReload() { }
        function ReceiveServerData(result, context) { document.getElementById('spnScrips').innerHTML = result; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="hdType" runat="server" />
        <asp:SqlDataSource ID="sdsCompany" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
            SelectCommand="select cmp_internalId, cmp_Name from tbl_master_company" />
        <asp:SqlDataSource ID="sdsSegment" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
            SelectCommand="select ce.exch_internalId, s.seg_name from tbl_master_companyExchange ce inner join tbl_master_exchange e on e.exh_cntId = ce.exch_exchId inner join tbl_master_segment s on s.seg_name = e.exh_shortName + '-' + ce.exch_segmentId where ce.exch_compId = @company">
            <SelectParameters><asp:SessionParameter Name="company" SessionField="LastCompany" /></SelectParameters>
        </asp:SqlDataSource>
        <table>
            <tr><td>Company</td><td><dxe:ASPxComboBox ID="ddlcmpname" runat="server" DataSourceID="sdsCompany" ValueField="cmp_internalId" TextField="cmp_Name" /></td></tr>
            <tr><td>Segment</td><td><dxe:ASPxComboBox ID="ddlsegment" runat="server" DataSourceID="sdsSegment" ValueField="exch_internalId" TextField="seg_name" /></td></tr>
            <tr><td><asp:Label ID="lbl6" runat="server" Text="Charge group" /></td>
                <td><asp:TextBox ID="txtGroup" runat="server" /><asp:TextBox ID="txtGroup_hidden" runat="server" style="display:none" /></td></tr>
            <tr><td>Bill narration</td><td><asp:TextBox ID="TxtNarration" runat="server" /></td></tr>
            <tr><td>Main account</td><td><asp:TextBox ID="TxtMainAccount" runat="server" onkeyup="CallAjax(this,'GenericAjaxList',event,'select MainAccount_AccountCode as Id, MainAccount_Name as Name from Master_MainAccount')" />
                <asp:TextBox ID="TxtMainAccount_hidden" runat="server" style="display:none" /></td></tr>
            <tr><td>Sub account</td><td><asp:TextBox ID="TxtSubAccount" runat="server" onkeyup="CallAjax(this,'GenericAjaxList',event,'select SubAccount_Code as Id, SubAccount_Name as Name from Master_SubAccount')" />
                <asp:TextBox ID="TxtSubAccount_hidden" runat="server" style="display:none" /></td></tr>
            <tr><td>Product type</td><td><asp:DropDownList ID="ddlProductType" runat="server">
                <asp:ListItem Value="A" Text="All" /><asp:ListItem Value="E" Text="Equity" /><asp:ListItem Value="F" Text="Futures" /><asp:ListItem Value="O" Text="Options" />
            </asp:DropDownList></td></tr>
            <tr><td>Scrips</td><td><asp:RadioButton ID="radScripAll" runat="server" GroupName="scrip" Text="All" Checked="true" />
                <asp:RadioButton ID="radScripSelected" runat="server" GroupName="scrip" Text="Selected" />
                <asp:TextBox ID="TxtProduct" runat="server" onkeyup="CallAjax(this,'GenericAjaxList',event,'select Products_ID as Id, Products_Name as Name from Master_Products')" />
                <asp:TextBox ID="TxtProduct_hidden" runat="server" style="display:none" /></td></tr>
            <tr><td>Scrip list</td><td><input id="txtScrips" onkeyup="CallAjax(this,'GenericAjaxList',event,'select Products_ID as Id, Products_Name as Name from Master_Products')" />
                <input id="txtScrips_hidden" type="hidden" />
                <input type="button" value="Add" onclick="AddToList('txtScrips','lstScrips')" />
                <select id="lstScrips" size="4"></select>
                <input type="button" value="Send" onclick="SendList('Scrips','lstScrips')" /> <span id="spnScrips"></span></td></tr>
            <tr><td>Exchange</td><td><asp:TextBox ID="TxtExchange" runat="server" onkeyup="CallAjax(this,'GenericAjaxList',event,'select Exchange_ID as Id, Exchange_Name as Name from Master_Exchange')" />
                <asp:TextBox ID="TxtExchange_hidden" runat="server" style="display:none" /></td></tr>
            <tr><td>Trade type</td><td><asp:DropDownList ID="DdlTradeType" runat="server">
                <asp:ListItem Value="0" Text="All" /><asp:ListItem Value="1" Text="Delivery" /><asp:ListItem Value="2" Text="Square-off" />
            </asp:DropDownList></td></tr>
            <tr><td>Transaction type</td><td><asp:DropDownList ID="ddlTransactionType" runat="server">
                <asp:ListItem Value="0" Text="Both" /><asp:ListItem Value="1" Text="Buy" /><asp:ListItem Value="2" Text="Sell" />
            </asp:DropDownList></td></tr>
            <tr><td>Fee rate</td><td><asp:TextBox ID="TxtFeeRate" runat="server" /></td></tr>
            <tr><td>Rate type</td><td><dxe:ASPxComboBox ID="ddlRateType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlRateType_SelectedIndexChanged">
                <asp:ListItem Value="1" Text="Per lot / unit" /><asp:ListItem Value="2" Text="Percentage" />
            </dxe:ASPxComboBox></td></tr>
            <tr><td>Calculate on</td><td><asp:DropDownList ID="ddlcalculatedOn" runat="server">
                <asp:ListItem Value="1" Text="Lots" /><asp:ListItem Value="2" Text="Price Units" />
            </asp:DropDownList></td></tr>
            <tr><td>Calculate on (percentage)</td><td><asp:DropDownList ID="ddlcalculatedOn1" runat="server">
                <asp:ListItem Value="3" Text="Market-Value" /><asp:ListItem Value="4" Text="Unit-Price" />
            </asp:DropDownList></td></tr>
            <tr><td>Decimals</td><td><asp:DropDownList ID="DdlDecimalPoint" runat="server">
                <asp:ListItem Value="0" /><asp:ListItem Value="1" /><asp:ListItem Value="2" /><asp:ListItem Value="3" /><asp:ListItem Value="4" />
            </asp:DropDownList></td></tr>
            <tr><td>Rounding</td><td><asp:DropDownList ID="DdlroundPattern" runat="server">
                <asp:ListItem Value="1" Text="Round off" /><asp:ListItem Value="2" Text="Round up" /><asp:ListItem Value="3" Text="Round down" />
            </asp:DropDownList></td></tr>
            <tr><td>Minimum / maximum per unit</td><td><asp:TextBox ID="TxtMinAmount" runat="server" /> <asp:TextBox ID="TxtMaxAmount" runat="server" /></td></tr>
            <tr><td>Charge currency</td><td><asp:TextBox ID="TxtCurrency" runat="server" onkeyup="CallAjax(this,'GenericAjaxList',event,'select Currency_ID as Id, Currency_Name as Name from Master_Currency')" />
                <asp:TextBox ID="TxtCurrency_hidden" runat="server" style="display:none" /></td></tr>
            <tr><td>Service tax applicable</td><td><asp:DropDownList ID="ddlTaxApplicable" runat="server">
                <asp:ListItem Value="Y" Text="Yes" /><asp:ListItem Value="N" Text="No" />
            </asp:DropDownList></td></tr>
            <tr><td>From / to</td><td><dxe:ASPxDateEdit ID="dtFrom" runat="server" /> <dxe:ASPxDateEdit ID="dtTo" runat="server" /></td></tr>
        </table>
        <asp:Button ID="Button1" runat="server" Text="Save" OnClick="Button1_Click" />
    </form>
</body>
</html>
