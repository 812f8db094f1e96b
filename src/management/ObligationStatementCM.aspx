<%@ Page Language="C#" AutoEventWireup="true" CodeFile="ObligationStatementCM.aspx.cs" Inherits="management_ObligationStatementCM" %>
<html>
<head runat="server">
    <title>Obligation Statement (CM)</title>
    <script type="text/javascript" src="../js/lookup.js"></script>
    <script type="text/javascript">
        function SignOff() { window.top.location.href = '../Login.aspx'; }
        function Page_Load() { }
        function Ledger() { document.getElementById('criteria').style.display = 'none'; }
        function displaydate(d) { document.getElementById('billdate').innerHTML = 'Bill For Date: ' + d; }
        function displayresult() { }
        function norecord(n) { alert('No Record Found.'); }
        function MailsendT() { alert('Mail sent.'); }
        function Reload(n) { alert(n == 1 ? 'Mail sent.' : 'Mail not sent.'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Obligation Statement (CM)</h3>
        <div id="criteria">
            Date: <dxe:ASPxDateEdit ID="dtfor" runat="server" />
            <dxe:ASPxRadioButtonList ID="rbUser" runat="server" RepeatDirection="Horizontal">
                <asp:ListItem Value="A" Text="All Clients" Selected="True" />
                <asp:ListItem Value="S" Text="Selected Client" />
            </dxe:ASPxRadioButtonList>
            <asp:TextBox ID="txtClient" runat="server" /><asp:HiddenField ID="clientid" runat="server" />
            <script type="text/javascript">
                document.getElementById('txtClient').onpicked = function (v) { document.getElementById('clientid').value = v; };
            </script>
            <asp:RadioButton ID="rbScreen" runat="server" GroupName="output" Text="Screen" Checked="true" />
            <asp:RadioButton ID="rbPrint" runat="server" GroupName="output" Text="Print" />
            <asp:Button ID="btnScreen" runat="server" Text="Show" OnClick="btnScreen_Click" OnClientClick="document.getElementById('rbScreen').checked=true;" />
            <asp:Button ID="btnPrint" runat="server" Text="Print" OnClick="btnPrint_Click" OnClientClick="document.getElementById('rbPrint').checked=true;" />
            <asp:Button ID="btnemail" runat="server" Text="E-mail Bills" OnClick="btnemail_Click" />
        </div>
        <div>
            <asp:Label ID="CName" runat="server" /><asp:HiddenField ID="CID" runat="server" />
            <asp:Label ID="listRecord" runat="server" /> <span id="billdate"></span>
            <dxe:ASPxButton ID="ASPxFirst" runat="server" Text="First" OnClick="ASPxFirst_Click" />
            <dxe:ASPxButton ID="ASPxPrevious" runat="server" Text="Previous" OnClick="ASPxPrevious_Click" />
            <dxe:ASPxButton ID="ASPxNext" runat="server" Text="Next" OnClick="ASPxNext_Click" />
            <dxe:ASPxButton ID="ASPxLast" runat="server" Text="Last" OnClick="ASPxLast_Click" />
            <asp:LinkButton ID="LinkButton1" runat="server" Text="E-mail the listed bills" OnClick="LinkButton1_Click" />
        </div>
        <div id="display" runat="server"></div>
    </form>
</body>
</html>
