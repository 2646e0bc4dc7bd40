/*
 * Collects static helpers for pages: client-side alerts and scripts, request values, string
 * handling, the application path, and the application-wide map from session ids to logged-in
 * users. That map is stored in HttpApplicationState under LoggedUsersKey and is created on the
 * first write. Both methods that touch it take the application lock and release it in finally, so
 * an exception cannot leave the lock held.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace cz.belletix.isor.Utils
{
    /// <summary>
    /// Pomocne funkce frame.
    /// </summary>
    public class Util
    {
        /// <summary>
        /// Klic seznamu prihlasenych uzivatelu (SessionID -> IdUser) v Application.
        /// </summary>
        public const string LoggedUsersKey = "LoggedUsers";

        public static void Alert(Page page, string text)
        {
            // Registered under the fixed key "Alert" with type Util, and ClientScriptManager keeps
            // only the first registration per type and key, so only one alert per page response is
            // shown.
            page.ClientScript.RegisterStartupScript(typeof(Util), "Alert", "alert('" + ConvertStringForJS(text) + "');", true);
        }

        public static string GetUrlStringParameter(string name)
        {
            // The HttpRequest indexer searches the query string, form, cookies and server
            // variables; if none contains the name, empty text is returned.
            return HttpContext.Current.Request[name] ?? string.Empty;
        }

        public static string ConvertStringForJS(string s)
        {
            if (s == null) return string.Empty;
            // Backslashes are escaped first, so the backslashes added by the later replacements
            // are not doubled again. Example: a'b becomes a\'b.
            return s.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        public static void SetSessionLoggedUser(HttpApplicationState app, string sessionId, int idUser)
        {
            app.Lock();
            try
            {
                Hashtable users = app[LoggedUsersKey] as Hashtable;
                if (users == null)
                {
                    users = new Hashtable();
                    app[LoggedUsersKey] = users;
                }
                // Logging in again with the same session overwrites the stored user id.
                users[sessionId] = idUser;
            }
            finally
            {
                app.UnLock();
            }
        }

        public static void RemoveSessionLoggedUser(HttpApplicationState app, string sessionId)
        {
            app.Lock();
            try
            {
                Hashtable users = app[LoggedUsersKey] as Hashtable;
                if (users != null)
                    users.Remove(sessionId);
            }
            finally
            {
                app.UnLock();
            }
        }

        /// <summary>
        /// Stary Internet Explorer (MSIE) neni podporovan.
        /// </summary>
        public static bool IsSupportedBrowser()
        {
            string agent = HttpContext.Current.Request.UserAgent;
            // A missing user agent counts as supported; only a case-sensitive "MSIE" marks a
            // browser as unsupported.
            return agent == null || agent.IndexOf("MSIE", StringComparison.Ordinal) < 0;
        }

        /// <summary>
        /// Kazda cast textu oddelena separatorem je jeden radek tabulky.
        /// </summary>
        public static void ParseTextToTable(Table table, string text, char separator)
        {
            // Split keeps empty parts, so empty text or two adjacent separators produce a row with
            // an empty cell.
            foreach (string part in text.Split(separator))
            {
                TableRow row = new TableRow();
                row.Cells.Add(new TableCell { Text = part });
                table.Rows.Add(row);
            }
        }

        public static string CutString(string s, int max)
        {
            // A null string is returned unchanged.
            return s != null && s.Length > max ? s.Substring(0, max) : s;
        }

        public static string AppPathWithSlash()
        {
            string path = HttpContext.Current.Request.ApplicationPath;
            // A root application path "/" is kept as is, and "/app" becomes "/app/".
            return path.EndsWith("/") ? path : path + "/";
        }

        public static long? ConvertObjectToNullableLong(object o)
        {
            if (o == null || o == DBNull.Value || o.ToString() == string.Empty)
                return null;
            // Non-numeric text makes Convert.ToInt64 throw a FormatException.
            return Convert.ToInt64(o);
        }

        /// <summary>
        /// Zaregistruje skript s funkci f_showcalendar(textBoxId, buttonId).
        /// </summary>
        public static void SetCalendar(Page page)
        {
            page.ClientScript.RegisterClientScriptInclude(typeof(Util), "Calendar", AppPathWithSlash() + "js/calendar.js");
        }
    }
}
