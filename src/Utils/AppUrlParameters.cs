/*
 * Holds the query parameters of the main frame page and renders them as a query string. The four
 * text fields are never null, because their setters turn null into empty text. GetUrlParamString
 * always writes IdTab and PgUrl, adds the folder fields and the client time only when they are
 * set, and then appends the free parameters in the order they were added. The copy constructor
 * lets a caller derive a changed set without affecting the source.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace cz.belletix.isor.Utils
{
    /// <summary>
    /// Parametry URL stranky MainFrame.
    /// </summary>
    public class AppUrlParameters
    {
        private string idTab = string.Empty;
        private string pgUrl = string.Empty;
        private string idFolderType = string.Empty;
        private string folderTypeCode = string.Empty;
        private object clientSubmitTime;
        /// <summary>
        /// A list of pairs rather than a dictionary, so a name added twice is emitted twice, in
        /// insertion order.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

        public AppUrlParameters()
        {
        }

        public AppUrlParameters(AppUrlParameters source)
        {
            idTab = source.idTab;
            pgUrl = source.pgUrl;
            idFolderType = source.idFolderType;
            folderTypeCode = source.folderTypeCode;
            clientSubmitTime = source.clientSubmitTime;
            // Copies the pairs into this instance's own list, so a later AddParameter call on
            // either instance leaves the other unchanged.
            parameters.AddRange(source.parameters);
        }

        public string IdTab
        {
            get { return idTab; }
            set { idTab = value ?? string.Empty; }
        }

        public string PgUrl
        {
            get { return pgUrl; }
            set { pgUrl = value ?? string.Empty; }
        }

        public string IdFolderType
        {
            get { return idFolderType; }
            set { idFolderType = value ?? string.Empty; }
        }

        public string FolderTypeCode
        {
            get { return folderTypeCode; }
            set { folderTypeCode = value ?? string.Empty; }
        }

        /// <summary>
        /// Cas odeslani na klientovi: nastavuje se textem "y/M/d/H/m/s", cte se jako DateTime (null, kdyz neni).
        /// </summary>
        public object ClientSubmitTime
        {
            get { return clientSubmitTime; }
            set
            {
                // A non-string value, including a DateTime or null, is stored exactly as given.
                string s = value as string;
                if (s == null)
                    clientSubmitTime = value;
                else if (s.Length == 0)
                    clientSubmitTime = null;
                else
                {
                    // The six slash-separated parts are read in order as year, month, day, hour,
                    // minute and second. A missing or non-numeric part throws from the indexing or
                    // from Convert.
                    string[] parts = s.Split('/');
                    clientSubmitTime = new DateTime(Convert.ToInt32(parts[0]), Convert.ToInt32(parts[1]), Convert.ToInt32(parts[2]),
                        Convert.ToInt32(parts[3]), Convert.ToInt32(parts[4]), Convert.ToInt32(parts[5]));
                }
            }
        }

        public void AddParameter(string name, string value)
        {
            parameters.Add(new KeyValuePair<string, string>(name, value));
        }

        public string GetUrlParamString(bool urlEncode = false)
        {
            StringBuilder sb = new StringBuilder();
            Append(sb, "IdTab", idTab, urlEncode);
            Append(sb, "PgUrl", pgUrl, urlEncode);
            // The folder fields are omitted when empty, but IdTab and PgUrl are written even when
            // empty, for example as "IdTab=".
            if (idFolderType.Length > 0)
                Append(sb, "IdFolderType", idFolderType, urlEncode);
            if (folderTypeCode.Length > 0)
                Append(sb, "FolderTypeCode", folderTypeCode, urlEncode);
            if (clientSubmitTime != null)
                Append(sb, "ClientTime", ((DateTime)clientSubmitTime).ToString("yyyy/M/d/H/m/s", System.Globalization.CultureInfo.InvariantCulture), urlEncode);
            foreach (KeyValuePair<string, string> p in parameters)
                Append(sb, p.Key, p.Value, urlEncode);
            return sb.ToString();
        }

        private static void Append(StringBuilder sb, string name, string value, bool urlEncode)
        {
            if (sb.Length > 0)
                sb.Append('&');
            // The '&' separator goes before every pair except the first. With urlEncode false,
            // values are copied verbatim.
            sb.Append(name).Append('=').Append(urlEncode ? HttpUtility.UrlEncode(value) : value);
        }
    }
}
