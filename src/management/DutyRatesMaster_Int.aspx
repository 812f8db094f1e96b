<%@ Page Language="C#" AutoEventWireup="true" CodeFile="DutyRatesMaster_Int.aspx.cs" Inherits="Management_DutyRatesMaster_Int" %>
<html>
<head runat="server">
    <title>Duty Rates</title>
    <script type="text/javascript">
        function SignOff() { window.top.location.href = '../Login.aspx'; }
        function height() { }
        function Changestatus(id) { alert('Duty rate ' + id); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h3>Duty Rates</h3>
        <a href="javascript:grid.PerformCallback('s')">Show Filter</a> |
        <a href="javascript:grid.PerformCallback('All')">All Records</a> |
        <dxe:ASPxComboBox ID="cmbExport" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbExport_SelectedIndexChanged">
            <asp:ListItem Value="0" Text="Export to" />
            <asp:ListItem Value="1" Text="PDF" />
            <asp:ListItem Value="2" Text="XLS" />
            <asp:ListItem Value="3" Text="RTF" />
            <asp:ListItem Value="4" Text="CSV" />
        </dxe:ASPxComboBox>
        <dxwgv:ASPxGridView ID="grid" runat="server" ClientInstanceName="grid" KeyFieldName="IntDutyRates_ID" Width="100%"
            OnCustomCallback="grid_CustomCallback" OnRowDeleting="grid_RowDeleting" OnHtmlRowCreated="grid_HtmlRowCreated"
            OnCommandButtonInitialize="grid_CommandButtonInitialize">
            <Columns>
                <dxwgv:GridViewDataTextColumn FieldName="IntDutyRates_ID" Caption="ID" VisibleIndex="-1" />
                <dxwgv:GridViewDataTextColumn FieldName="Date" Caption="Date" />
                <dxwgv:GridViewDataTextColumn FieldName="AssetName" Caption="Asset" />
                <dxwgv:GridViewDataTextColumn FieldName="ExchangeFromName" Caption="Exchange From" />
                <dxwgv:GridViewDataTextColumn FieldName="ExchangeToName" Caption="Exchange To" />
                <dxwgv:GridViewDataTextColumn FieldName="Rate" Caption="Rate" />
                <dxwgv:GridViewDataTextColumn Caption="Edit" />
                <dxwgv:GridViewCommandColumn Caption="Delete"><DeleteButton Visible="True" /></dxwgv:GridViewCommandColumn>
            </Columns>
        </dxwgv:ASPxGridView>
        <dxwgv:ASPxGridViewExporter ID="exporter" runat="server" GridViewID="grid" FileName="DutyRates" />
    </form>
</body>
</html>
