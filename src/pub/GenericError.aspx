<%@ Page Language="C#" AutoEventWireup="true" Inherits="cz.belletix.isor.Frame.GenericError" %>
<!DOCTYPE html>
<html>
<head>
    <title>Chyba</title>
    <link rel="stylesheet" type="text/css" href="../css/frame.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <h1>V aplikaci nastala chyba.</h1>
        <asp:HyperLink ID="HyperLink_OK" runat="server"><asp:Image ID="Image_OK" runat="server" AlternateText="OK" /></asp:HyperLink>
        <asp:HyperLink ID="HyperLink_Info" runat="server"><asp:Image ID="Image_Info" runat="server" AlternateText="Info" /></asp:HyperLink>
    </form>
</body>
</html>
