/*
 * Represents a signed-in user built from a forms authentication ticket: the ticket's Name becomes
 * the identity name, and its UserData holds the numeric ids and the language code that the
 * constructor parses. Current returns the identity attached to the request, calling
 * WebFormLoginAut.LogInUser once when the identity is of another type. DisplayName and the static
 * helpers query RM_USER through DBLib, and RevertUserIdentity ends an active row in
 * RM_ADMINIDENTITYCHANGE.
 */
using System.Web.Security;

using Utils.Interfaces;
using System.Security.Principal;
using cz.belletix.db;
using cz.belletix.isor.Utils;
using System.Data;
using System;
using System.Reflection;
using log4net;
using System.Web;

namespace cz.belletix.isor.Frame
{
    /// <summary>
    /// Represents ISOR user's identity
    /// 
    /// Is stored in Forms Authentication ticket
    /// </summary>
    public class UserIdentity : IIdentity, IUserIdentity
    {
        #region Constants
        /// <summary>
        /// Returned by GetUserCodeLanguage when the user has no row or an empty CODELANGUAGE.
        /// </summary>
        const string DEFAULT_CODE_LANGUAGE = "CZ";
        #endregion
        #region Private members

        /// <summary>
        /// Forms Authentication ticket
        /// </summary>
        readonly FormsAuthenticationTicket ticket;

        /// <summary>
        /// Authentication name
        /// </summary>
        string authenticationName;

        /// <summary>
        /// Filled from the ticket's UserData but exposed through public setters, so they can differ
        /// from the ticket later.
        /// </summary>
        int idAdminUser;
        int idUser;
        string langCode;
        int idDateFormat;
        int idTimeFormat;
        int idNumberFormat;
        #endregion

        #region Implementation of IIdentity

        public string AuthName
        {
            get { return authenticationName; }
            set { authenticationName = value; }
        }

        public int IdAdminUser
        {
            get { return idAdminUser; }
            set { idAdminUser = value; }
        }

        public int IdUser
        {
            get { return this.idUser; }
            set { this.idUser = value; }
        }

        public string LangCode
        {
            get { return this.langCode; }
            set { this.langCode = value; }
        }

        public int IdDateFormat
        {
            get { return this.idDateFormat; }
            set { this.idDateFormat = value; }
        }

        public int IdTimeFormat
        {
            get { return this.idTimeFormat; }
            set { this.idTimeFormat = value; }
        }

        public int IdNumberFormat
        {
            get { return this.idNumberFormat; }
            set { this.idNumberFormat = value; }
        }

        /// <summary>
        /// Gets the type of authentication used
        /// </summary>
        public string AuthenticationType
        {
            get { return "Forms"; }
        }

        /// <summary>
        /// Gets a value indicating whether the user has been authenticated
        /// </summary>
        public bool IsAuthenticated
        {
            // Always true, whatever the ticket holds.
            get { return true; }
        }

        /// <summary>
        /// Zobrazovane jmeno uzivatele. 
        /// </summary>
        public string DisplayName
        {
            get 
            {
                // With IdAdminUser -1 the plain Name is returned without touching the database.
                if (this.IdAdminUser == -1)
                    return Name;

                // Otherwise every read runs a query; CurrentRequestUser calls this property, so
                // rendering the User log property set in Global also pays for it.
                DataRow dr = GetUser(Db.GetConnectionDB(), this.IdAdminUser);

                // If no row is found, Name alone is returned; otherwise Name "abc" with surname X
                // and first name Y gives "abc (X Y)".
                return dr == null ? Name : String.Format("{0} ({1} {2})", this.Name, dr["SurName"], dr["FirstName"]);
            }

        }

        public string Name
        {
            get { return this.ticket.Name; }
        }

        /// <summary>
        /// Zkrácené jméno uživatele ve tvaru iniciála a příjmení
        /// </summary>
        public string ShortName
        {
            get
            {
                // For Name "Alpha Beta" the parts are Alpha and Beta, giving "B" + "Alpha" =
                // "BAlpha"; a name with no space is returned unchanged.
                string[] s = this.Name.Split(' ');
                
                
                if (s.Length > 1) 
                    return s[s.Length-1].Substring(0,1) + s[0];
                else
                    return this.Name;
            }  
        }

        #endregion Implementation of IIdentity

        public static IUserIdentity Current
        {
            get 
            {
                try
                {
                    // Any exception here, such as a null HttpContext.Current outside a request, is
                    // logged at Info level and turns into a null result.
                    object obj = HttpContext.Current.User.Identity;

                    if (!(obj is IUserIdentity))
                    {
                        // Když je debug unified aut, musím se znovu zalogovat (pro DevClienta apod)
                        WebFormLoginAut.LogInUser();
                    }

                    // Read again because the login call may have replaced the request's user; if
                    // it is still not an IUserIdentity, the cast throws and null is returned.
                    obj = HttpContext.Current.User.Identity;
                    return (IUserIdentity)obj;
                }
                catch (Exception ex)
                { 
                    log.Info(ex);
                   
                }

                return null;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserIdentity"/> class from ticket
        /// </summary>
        /// <param name="ticket"></param>
        public UserIdentity(FormsAuthenticationTicket ticket)
        {
            this.ticket = ticket;
            
            // UserData must hold at least six comma-separated items, or indexing throws; a
            // non-numeric id throws FormatException. Example: "12,CZ,1,2,3,-1" gives IdUser 12,
            // LangCode CZ, formats 1, 2 and 3, IdAdminUser -1 and no AuthName.
            var ticketDataItems = ticket.UserData.Split(',');
            this.IdUser = Convert.ToInt32(ticketDataItems[0]);
            this.LangCode = ticketDataItems[1];
            this.IdDateFormat = Convert.ToInt32(ticketDataItems[2]);
            this.IdTimeFormat = Convert.ToInt32(ticketDataItems[3]);
            this.IdNumberFormat = Convert.ToInt32(ticketDataItems[4]);
            this.IdAdminUser = Convert.ToInt32(ticketDataItems[5]);

            // The seventh item is optional; anything after it is ignored.
            if(ticketDataItems.Length > 6)
                this.AuthName = ticketDataItems[6];
        }

       
        public static DataRow GetUser(DBLib db, int idUser)
        {
            ParameterCollection p = new ParameterCollection(db);

            p.AddInt("IdUser", idUser);

            DataTable dt = db.GetDataTable(@"SELECT U.Surname, U.FirstName,
							U.IdDateFormat, U.IdTimeFormat, U.IdNumberFormat
							FROM RM_USER U WHERE U.IdUser = @IdUser", p);
            // Returns null when no RM_USER row has this id, so callers must check before indexing.
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>
        /// Vrací uživateli jeho skutečnou identitu (uživatel dříve používal identitu novou)
        /// </summary>
        public static void RevertUserIdentity(DBLib db, int idAdministrator, int idNewIdentity, string user)
        {
            // Ends the active change row by moving VALIDTO to one second before now, so the
            // BETWEEN test on the current time no longer matches it. LASTLYEDITEDBY gets the user
            // prepended with a pipe and is cut to 30 characters: user "adm" over "x" gives
            // "adm|x".
            var query = @"UPDATE RM_ADMINIDENTITYCHANGE
							SET VALIDTO = @ValidTo,
							LASTLYEDITEDBY = SUBSTR(@AUser || '|' || LASTLYEDITEDBY, 1, 30),
							LASTLYEDITEDAT = @ANow
							WHERE IDADMINISTRATOR = @IdAdministrator
							AND IDNEWIDENTITY = @IdNewIdentity
							AND @ANow BETWEEN VALIDFROM AND VALIDTO";

            var parameters = new ParameterCollection(db);
            DateTime now = DateTime.Now;
            parameters.AddDateTime("ValidTo", now.AddSeconds(-1));
            parameters.AddString("AUser", user);
            parameters.AddDateTime("ANow", now);
            parameters.AddInt("IdAdministrator", idAdministrator);
            parameters.AddInt("IdNewIdentity", idNewIdentity);


            bool tn = db.BeginTransaction();

            db.ExecuteNonQuery(query, parameters);

            if (tn) db.CommitTransaction();
        }

        public static string GetUserCodeLanguage(DBLib db, object idUser)
        {
            ParameterCollection parameters = new ParameterCollection(db);
            parameters.AddLong("U", idUser);
            
            DataTable dtLang = new DataTable();
            db.FillDataTable(dtLang, @"SELECT CODELANGUAGE FROM RM_USER WHERE IDUSER = @U", parameters);
            
            // A DBNull language becomes an empty string through ToString, so it falls back to "CZ"
            // just like a missing row.
            if (dtLang.Rows.Count > 0 && dtLang.Rows[0]["CODELANGUAGE"].ToString() != String.Empty)
                return dtLang.Rows[0]["CODELANGUAGE"].ToString();
            else
                return DEFAULT_CODE_LANGUAGE;
        }
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
