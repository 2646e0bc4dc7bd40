<%@ Control Language="C#" AutoEventWireup="true" Inherits="cz.belletix.isor.Frame.AccessDenied" %>
<h2>Přístup odepřen</h2>
<p>K této stránce nemáte oprávnění.</p>
<asp:HyperLink ID="HyperLink_Back" runat="server" />
