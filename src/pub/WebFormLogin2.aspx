<%@ Page Language="C#" AutoEventWireup="true" Inherits="cz.belletix.isor.Frame.WebFormLogin2" %>
<!DOCTYPE html>
<html>
<head>
    <title>Přihlášení</title>
    <link rel="stylesheet" type="text/css" href="../css/frame.css" />
</head>
<body>
    <form id="Login" runat="server">
        <h1>Přihlášení</h1>
        <div>
            <label for="EditUserName">Uživatel</label>
            <input type="text" id="EditUserName" runat="server" />
            <asp:RequiredFieldValidator ID="ValidatorUserName" runat="server" ControlToValidate="EditUserName" Display="None" />
        </div>
        <div>
            <label for="EditPassword">Heslo</label>
            <input type="password" id="EditPassword" runat="server" />
            <asp:RequiredFieldValidator ID="ValidatorPassword" runat="server" ControlToValidate="EditPassword" Display="None" />
        </div>
        <asp:ImageButton ID="ButtonLogin" runat="server" ImageUrl="~/images/INTRANET/b_Login.gif" AlternateText="Přihlásit" OnClick="ButtonLogin_Click" />
        <asp:ValidationSummary ID="ValidationSummary" runat="server" />
    </form>
</body>
</html>
