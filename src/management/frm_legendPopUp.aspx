<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frm_legendPopUp.aspx.cs" Inherits="management_frm_legendPopUp" %>
<html>
<head runat="server"><title>Legend</title></head>
<body>
    <form id="form1" runat="server">
        <h3>Legend</h3>
    </form>
</body>
</html>
