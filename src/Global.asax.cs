/*
 * Ties the ASP.NET application lifecycle to logging, database connections and error handling.
 * Application_Start configures log4net, initializes Db and TIFConnector, and registers the request
 * URL, user and host objects as global log properties. EndRequest closes each Db connection, and
 * Application_End tears down the connector and the main connection. Application_Error logs the
 * exception and, unless the CustomErrors setting is off, hands a summary to GenericError.aspx
 * through Session["ErrorInfo"], which that page shows once and removes.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.Hosting;
using cz.belletix.isor.Utils;
using log4net;

namespace cz.belletix.isor.Frame
{
    public class Global : System.Web.HttpApplication
    {
        #region Application Method events

        protected void Application_Start(Object sender, EventArgs e)
        {
            // Configured first so that failures in the following initialization, and the start
            // message, can be logged.
            log4net.Config.XmlConfigurator.Configure();
            Db.InitConnectionString();
            TIFConnector.InitTIFConnector();
            log.Info("Application started.");
            // The values are objects, not strings: their ToString reads HttpContext.Current each
            // time it is called, so the text follows whichever request is current, or is empty
            // outside one.
            log4net.GlobalContext.Properties["Url"] = new cz.belletix.isor.Frame.Code.Logging.CurrentRequestUrl();
            log4net.GlobalContext.Properties["User"] = new cz.belletix.isor.Frame.Code.Logging.CurrentRequestUser();
            log4net.GlobalContext.Properties["Host"] = new cz.belletix.isor.Frame.Code.Logging.CurrentRequestHost();
        }

        protected void Session_Start(Object sender, EventArgs e)
        {
        }

        protected void Application_BeginRequest(Object sender, EventArgs e)
        {
        }

        protected void Application_EndRequest(Object sender, EventArgs e)
        {
            // zavre pripojeni k databazi pro aktualni thread,
            // bylo by mozna vice vhodne pouzit metodu s tridou DBLib.DB.

            Db.CloseConnection();
            Db.CloseConnectionRtl();
            Db.CloseConnectionTS();
            Db.CloseConnectionDWH();
            Db.CloseConnectionWF();
            Db.CloseConnectionDB();
        }

        protected void Application_AuthenticateRequest(Object sender, EventArgs e)
        {
            Authentication.AuthenticationRequest();
        }

        protected void Application_Error(Object sender, EventArgs e)
        {
            string tab = Util.GetUrlStringParameter("IdTab");

            Exception ex = Server.GetLastError();
            log.Error(ex);
            string customErrors = ConfigurationManager.AppSettings["CustomErrors"];
            // A missing setting keeps the friendly page; only "off" in any letter case skips it,
            // leaving the error to ASP.NET's own handling.
            if (customErrors == null || customErrors.ToUpper() != "OFF")
            {
                // Send friendly message to client and send exception info too.
                if (Context.Session != null)
                    Session["ErrorInfo"] = GetErrorInfo(ex);
                // Clearing the error stops ASP.NET from rendering its own error page over the
                // redirect.
                Server.ClearError();
                // Passing false leaves the response running instead of aborting the thread; IdTab
                // is passed on so the error page's OK link returns to the same MainFrame tab.
                Response.Redirect(Request.ApplicationPath + "/pub/GenericError.aspx?IdTab=" + tab, false);
            }
        }

        protected void Session_End(Object sender, EventArgs e)
        {
            Util.RemoveSessionLoggedUser(Application, Session.SessionID);
        }

        // Zavolá se jen také když restartuju aplikaci v IIS nebo aplikace spadne.
        protected void Application_End(Object sender, EventArgs e)
        {
            TIFConnector.DestroyTIFConnector();
            // A failure while closing the connection is logged, not thrown, during shutdown.
            try {
                Db.CloseConnectionDB();
            } catch (Exception exEnd) {
                log.Error(exEnd);
            }
        }

        #endregion

        /// <summary>
        /// Get whole Error information, for viewing the error in the browser.
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        private static string GetErrorInfo(Exception ex)
        {
            StringBuilder sblog = new StringBuilder(10000);

            // GetBaseException yields the innermost exception, so a wrapping exception does not
            // hide the real message.
            sblog.Append(ex.GetBaseException().Message);

            sblog.Append("\r\nRequest path: ");
            sblog.Append(HttpContext.Current.Request.Path);

            Object oPgUrl = HttpContext.Current.Request["PgUrl"];
            // For path /app/MainFrame.aspx and PgUrl X/Y.ascx this produces "Request path:
            // /app/MainFrame.aspx?PgUrl=X/Y.ascx".
            if (oPgUrl != null) sblog.Append("?PgUrl=" + oPgUrl);
    
            sblog.Append("\r\nURL: " + HttpContext.Current.Request.Url);

            return sblog.ToString();
        }

        static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    }
}
