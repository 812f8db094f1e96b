<%@ Page Language="C#" AutoEventWireup="true" CodeFile="ShortageReportingToNSE.aspx.cs" Inherits="Management_ShortageReportingToNSE" %>
<html>
<head runat="server">
    <title>Shortage Reporting To NSE</title>
    <script type="text/javascript">
        function SignOff() { window.top.location.href = '../Login.aspx'; }
        function Page_Load() { }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h3>Shortage Reporting To NSE</h3>
        <p>Pay-out date <dxe:ASPxDateEdit ID="DtPayOut" runat="server" EditFormatString="dd-MM-yyyy" />
            <input type="button" value="Show" onclick="gridBatch.PerformCallback('BindGrid~')" />
            <input type="button" value="Export" onclick="gridBatch.PerformCallback('ExportFetch~')" />
            <asp:Button ID="btnHideExport" runat="server" OnClick="btnHideExport_Click" style="display:none" /></p>
        <dxwgv:ASPxGridView ID="gridBatch" runat="server" ClientInstanceName="gridBatch" KeyFieldName="ExportFiles_ID"
            OnCustomCallback="gridBatch_CustomCallback" OnRowDeleting="gridBatch_RowDeleting"
            OnCommandButtonInitialize="gridBatch_CommandButtonInitialize">
            <Columns>
                <dxwgv:GridViewDataTextColumn FieldName="ExportFiles_Name" Caption="File" />
                <dxwgv:GridViewDataTextColumn FieldName="ExportFiles_BatchNumber" Caption="Batch" />
                <dxwgv:GridViewDataTextColumn FieldName="ExportFiles_Path" Caption="Path" VisibleIndex="-1" />
                <dxwgv:GridViewDataTextColumn FieldName="ExportFiles_CreateUser" Caption="Created By" />
                <dxwgv:GridViewDataTextColumn FieldName="ExportFiles_CreateDateTime" Caption="Created On" />
                <dxwgv:GridViewDataTextColumn FieldName="ExportFiles_BatchStatus" Caption="Status" />
                <dxwgv:GridViewDataTextColumn FieldName="ExportFiles_ModifyUser" Caption="Canceled By" />
                <dxwgv:GridViewDataTextColumn FieldName="ExportFiles_ModifyDateTime" Caption="Canceled On" />
                <dxwgv:GridViewCommandColumn Caption=" "><DeleteButton Visible="True" Text="Cancel" /></dxwgv:GridViewCommandColumn>
            </Columns>
            <ClientSideEvents EndCallback="function(s,e){ if(s.cpBatchData=='ClickBtn') document.getElementById('btnHideExport').click(); }" />
        </dxwgv:ASPxGridView>
    </form>
</body>
</html>
