<%@ Page Language="C#" AutoEventWireup="true" Inherits="cz.belletix.isor.Frame.Upgrade" %>
<!DOCTYPE html>
<html>
<head>
    <title>Údržba</title>
    <link rel="stylesheet" type="text/css" href="../css/frame.css" />
</head>
<body>
    <form id="Form_Upgrade" runat="server">
        <h1>Probíhá údržba systému</h1>
        <div><%= GetString("Upgrade_Reason") %>:</div>
        <asp:Table ID="Table_Reason" runat="server" />
        <div><%= GetString("Upgrade_ValidFrom") %>: <asp:TextBox ID="TextBox_ValidFrom" runat="server" ReadOnly="true" /></div>
        <div><%= GetString("Upgrade_ValidTo") %>: <asp:TextBox ID="TextBox_ValidTo" runat="server" ReadOnly="true" /></div>
        <div><%= GetString("Upgrade_SettedBy") %>: <asp:TextBox ID="TextBox_SettedBy" runat="server" ReadOnly="true" /></div>
    </form>
</body>
</html>
