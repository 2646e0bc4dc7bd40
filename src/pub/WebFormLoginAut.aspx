<%@ Page Language="C#" AutoEventWireup="true" Inherits="cz.belletix.isor.Frame.WebFormLoginAut" %>
<!DOCTYPE html>
<html>
<head>
    <title>Automatické přihlášení</title>
    <link rel="stylesheet" type="text/css" href="../css/frame.css" />
</head>
<body>
    <form id="Login" runat="server">
        <p><a href="WebFormLogin2.aspx">Přihlášení heslem</a></p>
    </form>
</body>
</html>
