<%@ WebHandler Language="C#" Class="cz.belletix.isor.Frame.ClientTimeLogService" %>
