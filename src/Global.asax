<%@ Application Inherits="cz.belletix.isor.Frame.Global" Language="C#" %>
