<%@ Page Language="C#" AutoEventWireup="true" Inherits="cz.belletix.isor.Frame.Logout" %>
<!DOCTYPE html>
<html>
<head>
    <title>Odhlášení</title>
    <link rel="stylesheet" type="text/css" href="../css/frame.css" />
</head>
<body>
    <p>Byli jste odhlášeni.</p>
    <p><a href="WebFormLogin2.aspx">Přihlásit znovu</a></p>
</body>
</html>
