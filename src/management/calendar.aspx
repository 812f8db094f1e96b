<%@ Page Language="C#" AutoEventWireup="true" CodeFile="calendar.aspx.cs" Inherits="management_calendar" %>
<html>
<head runat="server">
    <title>Settlement</title>
    <script type="text/javascript">
        var editwin = window;
        function SignOff() { window.top.location.href = '../Login.aspx'; }
        function PageLoad() { }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr id="trSelect" runat="server">
                <td>Financial year <asp:DropDownList ID="cmbFinYear" runat="server" />
                    <asp:Button ID="btnSub" runat="server" Text="Create futures settlement" OnClick="btnSub_Click" /></td>
            </tr>
            <tr id="TrAll" runat="server">
                <td>
                    Type <dxe:ASPxComboBox ID="ddltype" runat="server" /><br />
                    Number <asp:TextBox ID="txtnumber" runat="server" MaxLength="7" /><br />
                    Start <dxe:ASPxDateEdit ID="Dateedit" runat="server" /> End <dxe:ASPxDateEdit ID="Dateendedit" runat="server" /><br />
                    Funds pay-in <dxe:ASPxDateEdit ID="Datepayinedit" runat="server" /> pay-out <dxe:ASPxDateEdit ID="Datepayoutedit" runat="server" /><br />
                    Delivery pay-in <dxe:ASPxDateEdit ID="Datedelpayinedit" runat="server" /> pay-out <dxe:ASPxDateEdit ID="Datedelpayoutedit" runat="server" /><br />
                    Customer confirmation <dxe:ASPxDateEdit ID="Dateconfedit" runat="server" /><br />
                    <asp:CheckBox ID="chklock" runat="server" Text="Locked" /><br />
                    <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
                </td>
            </tr>
        </table>
    </form>
</body>
</html>
