<%@ Control Language="C#" AutoEventWireup="false" Inherits="cz.belletix.isor.Frame.LoadFail" %>
<h2>Stránku se nepodařilo načíst</h2>
<asp:Label ID="Label_Msg" runat="server" />
