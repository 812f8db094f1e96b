<%@ Page Language="C#" AutoEventWireup="true" CodeFile="GeneratePayout_CM.aspx.cs" Inherits="management_GeneratePayout_CM" %>
<html>
<head runat="server"><title>Generate Pay-out</title>
<script type="text/javascript" src="../js/lookup.js"></script>
<script type="text/javascript">
function SignOff() { window.top.location.href = '../Login.aspx'; }
function Page_Load() { }
function FoDpExists(k) { document.getElementById('sp' + k.replace('NO', '')).style.display = k.indexOf('NO') == 0 ? 'none' : ''; }
function ReceiveServerData(r) { if (r) { r = r.split('~'); document.getElementById('HiddenField_' + (r[0] == 'Clients' ? 'Client' : r[0])).value = r[1]; } }
function fnRecord(c) { document.getElementById('msg').innerHTML = c == '1' ? 'No Record Found' : c == '4' ? 'Pay-out vouchers generated' : ''; }
function fn_Amnt(o, a, v) { if (isNaN(parseFloat(v))) o.value = a.replace(/,/g, ''); }
function groupBy() { return document.getElementById('ddlGroupBy').value; }
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<b id="litSegmentMain" runat="server"></b> pay-out for <dxe:ASPxDateEdit ID="DtFor" runat="server" />
<asp:RadioButton ID="rdbSegmentAll" runat="server" GroupName="seg" Text="All segments" Checked="true" />
<asp:RadioButton ID="rdSegmentSelected" runat="server" GroupName="seg" Text="Selected segments" />
<br />Group by <asp:DropDownList ID="ddlGroupBy" runat="server"><asp:ListItem>Clients</asp:ListItem><asp:ListItem>Branch</asp:ListItem><asp:ListItem>BranchGroup</asp:ListItem><asp:ListItem>Group</asp:ListItem></asp:DropDownList>
<asp:Button ID="BtnGroup" runat="server" Text="Group types" OnClick="BtnGroup_Click" /> <asp:DropDownList ID="ddlGroup" runat="server" />
<asp:RadioButton ID="RadioBtnOtherGroupByAll" runat="server" GroupName="oth" Text="All" Checked="true" />
<asp:RadioButton ID="RadioBtnOtherGroupBySelected" runat="server" GroupName="oth" Text="Selected" />
<asp:RadioButton ID="RadioBtnGroupAll" runat="server" GroupName="grp" Text="All groups" Checked="true" />
<asp:RadioButton ID="RadioBtnGroupSelected" runat="server" GroupName="grp" Text="Selected groups" />
<br />Select <input id="txtSelect" onkeyup="CallAjax(this, groupBy() == 'Group' ? 'GroupHrchyCH' : 'SearchForTradeRegister', event)" /><input type="hidden" id="txtSelect_hidden" />
<input type="button" value="Add" onclick="AddToList('txtSelect', 'lstSelect')" /> <select id="lstSelect" size="3"></select>
<input type="button" value="Use list" onclick="SendList(groupBy(), 'lstSelect')" />
<asp:HiddenField ID="HiddenField_Client" runat="server" /><asp:HiddenField ID="HiddenField_Branch" runat="server" />
<asp:HiddenField ID="HiddenField_BranchGroup" runat="server" /><asp:HiddenField ID="HiddenField_Group" runat="server" />
<asp:HiddenField ID="HiddenField_Segment" runat="server" />
<br /><span id="spFO"><asp:CheckBox ID="ChkFODr" runat="server" Text="Adjust F&amp;O debit" /></span>
<span id="spDP"><asp:CheckBox ID="ChkDPDr" runat="server" Text="Adjust DP debit" /></span>
<asp:CheckBox ID="ChkAppMrgn" runat="server" Text="Applicable margin" /> <asp:CheckBox ID="ChkCashMrgn" runat="server" Text="Cash margin" />
Amount greater than <asp:TextBox ID="txtAmntGreaterThan" runat="server" />
<asp:Button ID="btnScreen" runat="server" Text="Show" OnClick="btnScreen_Click" /> <span id="msg"></span>
<div id="Div_Activity" runat="server"></div>
<div id="Div_bill" runat="server"></div>
<asp:GridView ID="grdPayout" runat="server" AutoGenerateColumns="false" ClientIDMode="AutoID" OnRowDataBound="grdPayout_RowDataBound">
<Columns>
<asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelected" runat="server" /> <asp:Label ID="lblClientId" runat="server" Text='<%# Eval("Clientid") %>' /></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="Client Name" HeaderText="Client" />
<asp:BoundField DataField="UCC" HeaderText="UCC" />
<asp:TemplateField HeaderText="Payable"><ItemTemplate><asp:Label ID="lblPayableFormatOriginal" runat="server" Text='<%# Eval("PayableFormat") %>' /> <asp:TextBox ID="txtPayableAmnt" runat="server" Text='<%# Eval("PayableAmnt") %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="Settlement"><ItemTemplate><asp:TextBox ID="txtSettNoType" runat="server" /><asp:TextBox ID="txtSettNoType_hidden" runat="server" style="display:none" /></ItemTemplate></asp:TemplateField>
</Columns>
</asp:GridView>
Bank <asp:DropDownList ID="ddlBankName" runat="server" /> balance <asp:Label ID="lblBankBalance" runat="server" />
Total payable <asp:Label ID="lblPayableBalance" runat="server" />
<asp:Button ID="BtnReCalculate" runat="server" Text="Recalculate" OnClick="BtnReCalculate_Click" />
<asp:DropDownList ID="cmbExport" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbExport_SelectedIndexChanged">
<asp:ListItem Value="" Text="Export to Excel" /><asp:ListItem Value="D" Text="Detail" /><asp:ListItem Value="S" Text="Summary" /></asp:DropDownList>
<br />Mode <asp:DropDownList ID="ddlPaymentMode" runat="server"><asp:ListItem>Cheque</asp:ListItem><asp:ListItem>Electronic</asp:ListItem></asp:DropDownList>
Narration <asp:TextBox ID="txtMainNarration" runat="server" /> Line narration <asp:TextBox ID="txtLineNarration" runat="server" />
<asp:Button ID="btnProcessing1" runat="server" Text="Generate pay-out vouchers" OnClick="btnProcessing1_Click" />
</form>
</body>
</html>
