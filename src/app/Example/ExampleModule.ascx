<%@ Control Language="C#" AutoEventWireup="false" Inherits="cz.belletix.isor.Frame.Example.ExampleModule" %>
<h2><asp:Label ID="Label_Title" runat="server" /></h2>
<fieldset>
	<legend>Vyhledávání</legend>
	<asp:DropDownList ID="DropDown_Column" runat="server" />
	<asp:DropDownList ID="DropDown_Operator" runat="server" />
	<asp:TextBox ID="TextBox_Value" runat="server" />
	<asp:DropDownList ID="DropDown_Order" runat="server" />
	<asp:Button ID="Button_Search" runat="server" Text="Hledat" />
</fieldset>
<p>Odkaz do frame: <asp:HyperLink ID="HyperLink_Task" runat="server" Text="TaskTest" /></p>
<p>Uživatel je ve skupině ISOR_ADMIN: <asp:Label ID="Label_InGroup" runat="server" /></p>
<asp:GridView ID="Grid_Users" runat="server" />
<p><asp:Button ID="Button_Mail" runat="server" Text="Poslat e-mail" /> <asp:Label ID="Label_Mail" runat="server" /></p>
<p>Datum: <asp:TextBox ID="TextBox_Date" runat="server" /> <asp:ImageButton ID="ImageButton_Date" runat="server" /></p>
<p><asp:Button ID="Button_Partner" runat="server" Text="Vybrat partnera" /></p>
