<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frm_insurancecommission_PayableSetup.aspx.cs" Inherits="management_frm_insurancecommission_PayableSetup" %>
<html>
<head runat="server">
    <title>Insurance commission payable set-up</title>
    <script type="text/javascript" src="../js/lookup.js"></script>
    <script type="text/javascript">
        function SignOff() { window.top.location.href = '../Login.aspx'; }
        function PageLoad() { }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:SqlDataSource ID="DgrdInsRecSetup" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
            SelectCommand="select InsCommPay_ID, InsCommPay_Scheme, InsCommPay_PolicyYear, InsCommPay_Rate, convert(varchar, InsCommPay_DateFrom, 106) as DateFrom from Config_InsCommissionPayable where InsCommPay_CompanyID = @CompanyID and InsCommPay_InsurerID = @InsurerID order by InsCommPay_Scheme, InsCommPay_PolicyYear">
            <SelectParameters>
                <asp:SessionParameter Name="CompanyID" SessionField="LastCompany" />
                <asp:Parameter Name="InsurerID" />
            </SelectParameters>
        </asp:SqlDataSource>
        Company <asp:TextBox ID="txtCompany" runat="server" ReadOnly="true" />
        Insurer <asp:TextBox ID="txtInsuranceCompany" runat="server" /><asp:TextBox ID="txtInsuranceCompany_hidden" runat="server" style="display:none" />
        <script type="text/javascript">
            document.getElementById('txtInsuranceCompany').onpicked = function () { grdInsRecSetup.PerformCallback(''); };
        </script>
        <dxwgv:ASPxGridView ID="grdInsRecSetup" runat="server" ClientInstanceName="grdInsRecSetup" DataSourceID="DgrdInsRecSetup"
            KeyFieldName="InsCommPay_ID" OnCustomCallback="grdInsRecSetup_CustomCallback" OnCustomJSProperties="grdInsRecSetup_CustomJSProperties">
            <Columns>
                <dxwgv:GridViewDataTextColumn FieldName="InsCommPay_Scheme" Caption="Scheme" />
                <dxwgv:GridViewDataTextColumn FieldName="InsCommPay_PolicyYear" Caption="Policy year" />
                <dxwgv:GridViewDataTextColumn FieldName="InsCommPay_Rate" Caption="Commission %" />
                <dxwgv:GridViewDataTextColumn FieldName="DateFrom" Caption="From" />
            </Columns>
        </dxwgv:ASPxGridView>
    </form>
</body>
</html>
