/*
 * Reads maintenance windows from RM_MAINTENANCE, joined to the RM_USER row of whoever set them,
 * and redirects to a notice page while one is active. IsInMaintenance looks for a window
 * containing the current time, and WillBeMaintenanced looks for one starting later. Both copy the
 * first matching row into the public fields, which ShowMaintenance then stores in the session
 * before redirecting. A false result leaves the fields as they were, so they hold whatever the
 * last query that found a row returned.
 */
using System;
using System.Data;
using System.Web;
using cz.belletix.db;


namespace cz.belletix.isor.Frame
{
    public class MaintenanceDb
    {
        public string reason = string.Empty;
        /// <summary>
        /// Hold DBNull until a query finds a row; after that they hold the formatted text from the
        /// query.
        /// </summary>
        public object validFrom = DBNull.Value;
        public object validTo = DBNull.Value;
        public string user = string.Empty;

        public MaintenanceDb()
        {
        }

        /// <summary>
        /// Zobrazi obrazovku pri probihajici udrzbe
        /// </summary>
        public void ShowMaintenance(DBLib DB, string PgUrl)
        {
            bool isInMaintenance = IsInMaintenance(DB);
            if (isInMaintenance)
            {
                HttpContext.Current.Session.Add("Upgrade_Reason", reason);
                HttpContext.Current.Session.Add("Upgrade_SettedBy", user);
                HttpContext.Current.Session.Add("Upgrade_ValidFrom", validFrom.ToString());
                HttpContext.Current.Session.Add("Upgrade_ValidTo", validTo.ToString());

                // Passing false lets the caller's code keep running after the redirect is set.
                HttpContext.Current.Response.Redirect(PgUrl, false);
            }
        }

        /// <summary>
        /// Vraci true pokud Isor je v udrzbe, jinak false
        /// </summary>
        private bool IsInMaintenance(DBLib DB)
        {
            // Dates come back already formatted as text: day and month without leading zeros, then
            // a space and a 24-hour HH:MI time.
            string queryCMInfo = @"SELECT M.REASON as Reason, U.SURNAME || ' ' || U.FIRSTNAME as UserName,
						TO_CHAR(VALIDFROM, 'fmDD.MM.YYYY') || ' ' || TO_CHAR(VALIDFROM, 'HH24:MI') as ValidFrom,
						TO_CHAR(VALIDTO, 'fmDD.MM.YYYY') || ' ' ||TO_CHAR(VALIDTO, 'HH24:MI') as ValidTo
					FROM RM_MAINTENANCE M JOIN RM_USER U ON(M.IDUSERSETTEDBY = U.IDUSER)
					WHERE @NOW BETWEEN VALIDFROM AND VALIDTO";

            ParameterCollection parameters = new ParameterCollection(DB);
            parameters.AddDateTime("NOW", DateTime.Now);
            DataTable table = DB.GetDataTable(queryCMInfo, parameters);

            // Only the first row is used; the query has no ORDER BY, so when several windows
            // match, the database decides which one comes first.
            if (table.Rows.Count > 0)
            {
                DataRow dr = table.Rows[0];

                reason = dr["Reason"].ToString();
                user = dr["UserName"].ToString();
                validFrom = dr["ValidFrom"];
                validTo = dr["ValidTo"];

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Vraci true pokud v budoucnu bude udrzba, jinak false
        /// </summary>
        public bool WillBeMaintenanced(DBLib DB)
        {
            // Strictly later than now, so a window that is already running is not counted here.
            string queryCMInfo = @"SELECT M.REASON as Reason, U.SURNAME || ' ' || U.FIRSTNAME as UserName, 
      TO_CHAR(VALIDFROM, 'fmDD.MM.YYYY') || ' ' || TO_CHAR(VALIDFROM, 'HH24:MI') as ValidFrom,
		TO_CHAR(VALIDTO, 'fmDD.MM.YYYY') || ' ' ||TO_CHAR(VALIDTO, 'HH24:MI') as ValidTo
  FROM RM_MAINTENANCE M JOIN RM_USER U ON (M.IDUSERSETTEDBY = U.IDUSER)
  WHERE @NOW < VALIDFROM";

            ParameterCollection parameters = new ParameterCollection(DB);
            parameters.AddDateTime("NOW", DateTime.Now);
            DataTable table = DB.GetDataTable(queryCMInfo, parameters);

            if (table.Rows.Count > 0)
            {
                DataRow dr = table.Rows[0];

                reason = dr["Reason"].ToString();
                user = dr["UserName"].ToString();
                validFrom = dr["ValidFrom"];
                validTo = dr["ValidTo"];

                return true;
            }
            else
                return false;
        }
    }
}
