<%@ Page Language="C#" MasterPageFile="MainPage.Master" AutoEventWireup="false" Inherits="cz.belletix.isor.Frame.MainFrame" %>
<asp:Content ContentPlaceHolderID="c" runat="server"><div id="Div_Frame" runat="server"></div></asp:Content>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder_Scroll" runat="server"><div id="Div_Scroll" runat="server"></div></asp:Content>
