<%@ Page Language="C#" AutoEventWireup="true" Inherits="cz.belletix.isor.Frame.RequiredBrowser" %>
<!DOCTYPE html>
<html>
<head>
    <title>Nepodporovaný prohlížeč</title>
    <link rel="stylesheet" type="text/css" href="../css/frame.css" />
</head>
<body>
    <p><asp:Label ID="Msg" runat="server" /></p>
</body>
</html>
