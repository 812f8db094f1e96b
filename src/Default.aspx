<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["userid"] == null)
        {
            Response.Redirect("Login.aspx");
        }
    }
</script>
<html>
<head runat="server"><title>Back office</title></head>
<body>
    <h3>Back office</h3>
    <h4>Trade and rate imports</h4>
    <ul>
        <li><a href="management/Tradesiframe.aspx">BSE cash-market trade import</a></li>
        <li><a href="management/Frm_INMXTRADES.aspx">MAREX trades import</a></li>
        <li><a href="management/frm_ImportEPI.aspx">NSE-CM EPI import</a></li>
        <li><a href="management/frm_INPXClosingRates.aspx">INPX closing rates</a></li>
        <li><a href="management/frm_KGIClosingRates.aspx">KGI closing rates</a></li>
        <li><a href="management/management_frm_ImportNMassMargin.aspx">NMASS margin import</a></li>
        <li><a href="management/frmPullOtherMarketTrades.aspx">Pull other market trades</a></li>
    </ul>
    <h4>Settlements and charges</h4>
    <ul>
        <li><a href="management/calendar.aspx?id=ADD/<%= Session["userlastsegment"] %>">Add a settlement</a></li>
        <li><a href="management/ClearingTax.aspx?id=ADD">Add a clearing fee set-up</a></li>
        <li><a href="management/DutyRatesMaster_Int.aspx">Duty rates</a></li>
        <li><a href="management/frm_insurancecommission_PayableSetup.aspx">Insurance commission payable set-up</a></li>
    </ul>
    <h4>Statements and pay-outs</h4>
    <ul>
        <li><a href="management/ObligationStatementCM.aspx">Cash-market obligation statement</a></li>
        <li><a href="Reports/ObligationStatementFO_Int.aspx">F&amp;O obligation statement</a></li>
        <li><a href="management/GeneratePayout_CM.aspx">Cash-market pay-out</a></li>
    </ul>
    <h4>Export files</h4>
    <ul>
        <li><a href="Reports/PositionFileXTS.aspx">XTS position file</a></li>
        <li><a href="management/customfiles.aspx">Custom files</a></li>
        <li><a href="management/ShortageReportingToNSE.aspx">Shortage reporting to NSE</a></li>
    </ul>
    <h4>Client records</h4>
    <ul>
        <li><a href="management/PledgeEntry.aspx">Pledged stocks</a></li>
        <li><a href="OfflineClientDraft.aspx">New offline client draft (second holder, nominee)</a></li>
        <li><form action="management/frmNsdlClients_JointHolders.aspx" method="get">
            NSDL joint holders of account <input name="Id" /> <input type="submit" value="Show" /></form></li>
    </ul>
    <h4>Other</h4>
    <ul>
        <li><a href="management/frm_legendPopUp.aspx">Legend</a></li>
        <li><a href="management/HRCostEmployee.aspx">HR cost employee</a></li>
        <li><a href="Login.aspx?signoff=1">Sign off</a></li>
    </ul>
</body>
</html>
