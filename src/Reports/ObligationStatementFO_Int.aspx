<%@ Page Language="C#" AutoEventWireup="true" CodeFile="ObligationStatementFO_Int.aspx.cs" Inherits="ObligationStatementFO_Int" %>
<html>
<head runat="server">
    <title>F&amp;O Obligation Statement</title>
    <script type="text/javascript" src="../js/lookup.js"></script>
    <script type="text/javascript">
        var picks = { Clients: ['SearchForTradeRegister'],
            Branch: ['GenericAjaxList', 'select branch_id as Id, branch_description as Name from tbl_master_branch'],
            Group: ['GenericAjaxList', 'select gpm_id as Id, gpm_description as Name from tbl_master_groupmaster'],
            MAILEMPLOYEE: ['GenericAjaxList', "select cnt_internalId as Id, isnull(cnt_firstName,'') + ' ' + isnull(cnt_lastName,'') as Name from tbl_master_contact where cnt_internalId like 'EM%'"],
            Header: ['GenericAjaxList', "select HeaderFooter_ID as Id, HeaderFooter_Text as Name from Master_HeaderFooter where HeaderFooter_Type = 'H'"],
            Footer: ['GenericAjaxList', "select HeaderFooter_ID as Id, HeaderFooter_Text as Name from Master_HeaderFooter where HeaderFooter_Type = 'F'"] };
        function Pick(t, kind) { var p = picks[kind || document.getElementById('selKind').value]; CallAjax(t, p[0], null, p[1]); }
        function ReceiveServerData(result, context) {
            var p = result.split('~');
            document.getElementById('HiddenField_' + ({ Clients: 'Client', MAILEMPLOYEE: 'emmail' }[p[0]] || p[0])).value = p[1];
            document.getElementById('lstPick').options.length = 0;
        }
        function SignOff() { window.top.location.href = '../Login.aspx'; }
        function Page_Load() { }
        function NORECORD(n) { alert('No Record Found!'); }
        function EmailNotFound() { alert('No e-mail address for: ' + document.getElementById('hdnEmailNotFound').value); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <h3>F&amp;O Obligation Statement <span id="litSegmentMain" runat="server"></span></h3>
    <p>
        <asp:DropDownList ID="ddldate" runat="server"><asp:ListItem Value="0" Text="For a date" /><asp:ListItem Value="1" Text="Date range" /></asp:DropDownList>
        <dxe:ASPxDateEdit ID="dtfor" runat="server" /> From <dxe:ASPxDateEdit ID="dtfrom" runat="server" /> To <dxe:ASPxDateEdit ID="dtto" runat="server" />
    </p>
    <p>Segments: <asp:RadioButton ID="rdbSegmentAll" runat="server" GroupName="seg" Text="All" />
        <asp:RadioButton ID="rdbSegmentSelected" runat="server" GroupName="seg" Text="Current" Checked="true" /></p>
    <p>
        <asp:DropDownList ID="ddlviewby" runat="server"><asp:ListItem Value="1" Text="Clients" /><asp:ListItem Value="2" Text="Brokers" /></asp:DropDownList>
        <asp:RadioButton ID="rdbClientALL" runat="server" GroupName="cli" Text="All clients" Checked="true" />
        <asp:RadioButton ID="rdbClientSelected" runat="server" GroupName="cli" Text="Selected clients" />
        <asp:RadioButton ID="rdbbrokerall" runat="server" GroupName="bro" Text="All brokers" Checked="true" />
        <asp:RadioButton ID="rdbbrokerSelected" runat="server" GroupName="bro" Text="Selected brokers" />
    </p>
    <p>
        <asp:DropDownList ID="ddlGroup" runat="server" onchange="document.getElementById('btnhide').click();">
            <asp:ListItem Value="0" Text="Branch" /><asp:ListItem Value="1" Text="Group" />
        </asp:DropDownList>
        <asp:Button ID="btnhide" runat="server" OnClick="btnhide_Click" style="display:none" />
        <asp:RadioButton ID="rdbranchAll" runat="server" GroupName="bra" Text="All branches" Checked="true" />
        <asp:RadioButton ID="rdbranchSelected" runat="server" GroupName="bra" Text="Selected branches" />
        <asp:DropDownList ID="ddlgrouptype" runat="server" />
        <asp:RadioButton ID="rdddlgrouptypeAll" runat="server" GroupName="grp" Text="All groups" Checked="true" />
        <asp:RadioButton ID="rdddlgrouptypeSelected" runat="server" GroupName="grp" Text="Selected groups" />
    </p>
    <p>Select:
        <select id="selKind"><option>Clients</option><option>Branch</option><option>Group</option><option>MAILEMPLOYEE</option></select>
        <input id="txtPick" type="text" onkeyup="Pick(this)" /><input id="txtPick_hidden" type="hidden" />
        <input type="button" value="Add" onclick="AddToList('txtPick', 'lstPick')" />
        <select id="lstPick" size="3"></select>
        <input type="button" value="Done" onclick="SendList(document.getElementById('selKind').value, 'lstPick')" />
    </p>
    <p>
        Header <asp:TextBox ID="txtHeader" runat="server" onkeyup="Pick(this, 'Header')" /><asp:HiddenField ID="txtHeader_hidden" runat="server" />
        Footer <asp:TextBox ID="txtFooter" runat="server" onkeyup="Pick(this, 'Footer')" /><asp:HiddenField ID="txtFooter_hidden" runat="server" />
    </p>
    <p>
        <asp:CheckBox ID="ChkCollateralDeposit" runat="server" Text="Collateral deposit as on" /> <dxe:ASPxDateEdit ID="dtColleterate" runat="server" />
        <asp:CheckBox ID="chkShowSummary" runat="server" Text="Show summary" />
        <asp:CheckBox ID="chkConvBal" runat="server" Text="Consider converted balance" />
        <asp:CheckBox ID="CHKLOGOPRINT" runat="server" Text="Without logo" />
        <asp:CheckBox ID="ChkDISTRIBUTION" runat="server" Text="Distribution" />
        <asp:CheckBox ID="chkBothPrint" runat="server" Text="Both side print" />
    </p>
    <p>
        <asp:RadioButton ID="rbPDF" runat="server" GroupName="fmt" Text="PDF" Checked="true" />
        <asp:RadioButton ID="rbExcel" runat="server" GroupName="fmt" Text="Excel" />
        <asp:Button ID="btnshow" runat="server" Text="Show" OnClick="btnshow_Click" />
        <asp:Button ID="btnprint" runat="server" Text="Print" OnClick="btnprint_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" OnClick="btnExcel_Click" />
    </p>
    <p>
        E-mail to <asp:DropDownList ID="ddloptionformail" runat="server">
            <asp:ListItem Value="0" Text="Each client" /><asp:ListItem Value="1" Text="Each group / branch" /><asp:ListItem Value="2" Text="Selected employee" />
        </asp:DropDownList>
        <asp:Button ID="btnSendEmail" runat="server" Text="Send e-mail" OnClick="btnSendEmail_Click" />
    </p>
    <asp:HiddenField ID="HiddenField_Segment" runat="server" /><asp:HiddenField ID="HiddenField_Client" runat="server" />
    <asp:HiddenField ID="HiddenField_Broker" runat="server" /><asp:HiddenField ID="HiddenField_Branch" runat="server" />
    <asp:HiddenField ID="HiddenField_Group" runat="server" /><asp:HiddenField ID="HiddenField_BranchGroup" runat="server" />
    <asp:HiddenField ID="HiddenField_emmail" runat="server" /><asp:HiddenField ID="hdnEmailNotFound" runat="server" />
    </form>
</body>
</html>
