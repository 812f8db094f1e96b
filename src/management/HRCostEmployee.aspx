<%@ Page Language="C#" AutoEventWireup="true" CodeFile="HRCostEmployee.aspx.cs" Inherits="management_HRCostEmployee" %>
<html>
<head runat="server"><title>HR Cost Employee</title></head>
<body>
    <form id="form1" runat="server">
        <h3>HR Cost Employee</h3>
    </form>
</body>
</html>
