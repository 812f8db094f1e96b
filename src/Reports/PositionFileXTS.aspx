<%@ Page Language="C#" AutoEventWireup="true" CodeFile="PositionFileXTS.aspx.cs" Inherits="Reports_PositionFileXTS" %>
<html>
<head runat="server">
    <title>XTS Position File</title>
    <script type="text/javascript" src="../js/lookup.js"></script>
    <script type="text/javascript">
        function SignOff() { window.top.location.href = '../Login.aspx'; }
        function Page_Load() { document.getElementById('btnhide').click(); }
        function NORECORD(n) { alert('No record found.'); }
        function Display() { }
        function ReceiveServerData(result, context) {
            var p = result.split('~');
            document.getElementById({ Clients: 'HiddenField_Client', Group: 'HiddenField_Group', Branch: 'HiddenField_Branch' }[p[0]]).value = p[1];
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>XTS Position File</h3>
        <p>Date <dxe:ASPxDateEdit ID="dtDate" runat="server" /></p>
        <p><asp:RadioButton ID="rdbClientALL" runat="server" GroupName="c" Checked="true" Text="All clients of" />
            <asp:DropDownList ID="ddlGroup" runat="server"><asp:ListItem Value="1" Text="Group" /><asp:ListItem Value="2" Text="Branch" /></asp:DropDownList></p>
        <p>Groups: <asp:RadioButton ID="rdddlgrouptypeAll" runat="server" GroupName="g" Checked="true" Text="all of type" />
            <asp:DropDownList ID="ddlgrouptype" runat="server" />
            <asp:RadioButton ID="rdddlgrouptypeSel" runat="server" GroupName="g" Text="selected" />
            <input id="txtGroup" onkeyup="CallAjax(this,'GenericAjaxList',event,'select gpm_id as Id, gpm_description as Name from tbl_master_groupmaster')" /><input type="hidden" id="txtGroup_hidden" />
            <input type="button" value="Add" onclick="AddToList('txtGroup','lstGroup')" /><select id="lstGroup" size="3"></select>
            <input type="button" value="Done" onclick="SendList('Group','lstGroup')" /></p>
        <p>Branches: <asp:RadioButton ID="rdbranchAll" runat="server" GroupName="b" Checked="true" Text="all" />
            <asp:RadioButton ID="rdbranchSel" runat="server" GroupName="b" Text="selected" />
            <input id="txtBranch" onkeyup="CallAjax(this,'GenericAjaxList',event,'select branch_id as Id, branch_description as Name from tbl_master_branch')" /><input type="hidden" id="txtBranch_hidden" />
            <input type="button" value="Add" onclick="AddToList('txtBranch','lstBranch')" /><select id="lstBranch" size="3"></select>
            <input type="button" value="Done" onclick="SendList('Branch','lstBranch')" /></p>
        <p><asp:RadioButton ID="rdbClientSel" runat="server" GroupName="c" Text="Selected clients" />
            <input id="txtClient" onkeyup="CallAjax(this,'SearchForTradeRegister',event)" /><input type="hidden" id="txtClient_hidden" />
            <input type="button" value="Add" onclick="AddToList('txtClient','lstClient')" /><select id="lstClient" size="3"></select>
            <input type="button" value="Done" onclick="SendList('Clients','lstClient')" /></p>
        <asp:HiddenField ID="HiddenField_Client" runat="server" />
        <asp:HiddenField ID="HiddenField_Group" runat="server" />
        <asp:HiddenField ID="HiddenField_Branch" runat="server" />
        <asp:Button ID="btnhide" runat="server" OnClick="btnhide_Click" style="display:none" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
    </form>
</body>
</html>
