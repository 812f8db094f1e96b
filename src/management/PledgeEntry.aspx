<%@ Page Language="C#" AutoEventWireup="true" CodeFile="PledgeEntry.aspx.cs" Inherits="management_PledgeEntry" %>
<%@ Register TagPrefix="bo" Namespace="BackOffice.WebControls" %>
<html>
<head runat="server">
    <title>Pledged Stocks</title>
    <script type="text/javascript" src="../js/lookup.js"></script>
    <script type="text/javascript">
        function SignOff() { window.top.location.href = '../Login.aspx'; }
        function Page_Load() { }
        function AlertRecord(n) { alert('Please select a client.'); }
        function OnAddButtonClickMoreInfo(id) { }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Pledged Stocks</h3>
        <p>Client <asp:TextBox ID="txtClient" runat="server" onkeyup="CallAjax(this,'SearchForTradeRegister',event)" />
            <asp:TextBox ID="txtClient_hidden" runat="server" style="display:none" />
            <asp:Button ID="BtnScreen" runat="server" Text="Show" OnClick="BtnScreen_Click" />
            <asp:Button ID="BtnExcel" runat="server" Text="Export to Excel" OnClick="BtnExcel_Click" /></p>
        <bo:KeyCommandGridView ID="GrdPledgedStocks" runat="server" AutoGenerateColumns="false" OnRowCommand="GrdPledgedStocks_RowCommand"
            OnRowEditing="GrdPledgedStocks_RowEditing" OnRowDeleting="GrdPledgedStocks_RowDeleting">
            <Columns>
                <asp:BoundField DataField="SegmentName" HeaderText="Segment" />
                <asp:BoundField DataField="ClientName" HeaderText="Client" />
                <asp:BoundField DataField="ProductName" HeaderText="Stock" />
                <asp:BoundField DataField="PurchaseDate" HeaderText="Purchase Date" />
                <asp:BoundField DataField="Quantity" HeaderText="Quantity" />
                <asp:BoundField DataField="PledgeDate" HeaderText="Pledge Date" />
                <asp:BoundField DataField="UnPledgeDate" HeaderText="Unpledge Date" />
                <asp:BoundField DataField="Pledgee" HeaderText="Pledgee" />
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkEdit" runat="server" CommandName="Edit" CommandArgument='<%# Eval("PledgedStocks_ID") %>' Text="Edit" />
                        <asp:LinkButton ID="lnkDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("PledgedStocks_ID") %>' Text="Delete" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </bo:KeyCommandGridView>
    </form>
</body>
</html>
