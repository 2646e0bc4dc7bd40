/*
 * Maps rows of RM_USER to UserDb objects and answers questions about current group membership.
 * Both user lookups append a WHERE clause to the shared SelectUser column list and pass the
 * resulting table to Read, which builds an object from its first row only. The group queries
 * instead take the per-thread connection from Db.GetConnectionDB and count or list memberships
 * whose validity window contains the current local time.
 */
using System;
using System.Data;
using cz.belletix.db;
using cz.belletix.isor.Utils;
using Utils.Interfaces;

namespace RM
{
    /// <summary>
    /// Uzivatel ISOR (radek tabulky RM_USER).
    /// </summary>
    public class UserDb
    {
        /// <summary>
        /// The trailing space lets callers append "WHERE ..." directly, and the column names here
        /// must match the names Read looks up.
        /// </summary>
        private const string SelectUser = @"SELECT IDUSER, SURNAME, FIRSTNAME, PASSWORD, AUTHBYPASSWORD, AUTHAUTOMATIC,
                LANGCODE, IDDATEFORMAT, IDTIMEFORMAT, IDNUMBERFORMAT
            FROM RM_USER ";

        public int IdUser { get; set; }
        public string SurName { get; set; }
        public string FirstName { get; set; }
        public string Password { get; set; }
        public bool AuthByPassword { get; set; }
        public bool AuthAutomatic { get; set; }
        public string LangCode { get; set; }
        public int IdDateFormat { get; set; }
        public int IdTimeFormat { get; set; }
        public int IdNumberFormat { get; set; }

        /// <summary>
        /// Najde uzivatele podle prihlasovaciho jmena; false (a user null), kdyz neexistuje.
        /// </summary>
        public static bool GetUserFromName(DBLib db, string login, out UserDb user)
        {
            ParameterCollection p = new ParameterCollection(db);
            p.AddString("LOGIN", login);
            // Read returns null for an empty table, so the bool result tells whether any row
            // matched the login.
            user = Read(db.GetDataTable(SelectUser + "WHERE LOGIN = @LOGIN", p));
            return user != null;
        }

        /// <summary>
        /// Najde uzivatele podle id zamestnance z adresare uzivatelu; null, kdyz neexistuje.
        /// </summary>
        public static UserDb GetUserByWsId(DBLib db, int? employeeId)
        {
            ParameterCollection p = new ParameterCollection(db);
            p.AddLong("IDEMPLOYEE", employeeId);
            // If several rows share the employee id, only the first row of the returned table is
            // used.
            return Read(db.GetDataTable(SelectUser + "WHERE IDEMPLOYEE = @IDEMPLOYEE", p));
        }

        /// <summary>
        /// Je uzivatel prave ted clenem skupiny s danym kodem?
        /// </summary>
        public static bool IsCurrentInGroup(IUserIdentity identity, string groupCode)
        {
            DBLib db = Db.GetConnectionDB();
            ParameterCollection p = new ParameterCollection(db);
            p.AddInt("IDUSER", identity.IdUser);
            p.AddString("CODE", groupCode);
            // NOW is the server's local time. BETWEEN includes both ends, and a row with a null
            // VALIDFROM or VALIDTO never matches.
            p.AddDateTime("NOW", DateTime.Now);

            // COUNT returns zero rather than no row when nothing matches, so comparing with zero
            // is enough.
            return db.GetLongResult(@"SELECT COUNT(1)
                FROM RM_USERINGROUP UIG JOIN RM_USERGROUP G ON G.IDUSERGROUP = UIG.IDUSERGROUP
                WHERE UIG.IDUSER = @IDUSER AND G.CODE = @CODE AND @NOW BETWEEN UIG.VALIDFROM AND UIG.VALIDTO", p) > 0;
        }

        /// <summary>
        /// Uzivatele, kteri jsou prave ted cleny skupiny s danym kodem (identita volajiciho se nepouziva).
        /// </summary>
        public static DataSet GetUsersForUserGroup(IUserIdentity identity, string groupCode)
        {
            DBLib db = Db.GetConnectionDB();
            ParameterCollection p = new ParameterCollection(db);
            p.AddString("CODE", groupCode);
            p.AddDateTime("NOW", DateTime.Now);

            DataSet ds = new DataSet();
            // A user with several valid membership rows for the same group code appears once per
            // row.
            ds.Tables.Add(db.GetDataTable(@"SELECT U.IDUSER, U.LOGIN, U.SURNAME, U.FIRSTNAME, U.EMAIL
                FROM RM_USER U
                JOIN RM_USERINGROUP UIG ON UIG.IDUSER = U.IDUSER
                JOIN RM_USERGROUP G ON G.IDUSERGROUP = UIG.IDUSERGROUP
                WHERE G.CODE = @CODE AND @NOW BETWEEN UIG.VALIDFROM AND UIG.VALIDTO
                ORDER BY U.SURNAME, U.FIRSTNAME", p));
            return ds;
        }

        /// <summary>
        /// The flags are true only for the exact text "Y", so "y", DBNull or any other value gives
        /// false. Password uses "as string", so DBNull becomes null, while the text columns read
        /// through ToString become empty text. Convert.ToInt32 throws on DBNull.
        /// </summary>
        private static UserDb Read(DataTable dt)
        {
            if (dt.Rows.Count == 0)
                return null;

            DataRow dr = dt.Rows[0];
            return new UserDb
            {
                IdUser = Convert.ToInt32(dr["IDUSER"]),
                SurName = dr["SURNAME"].ToString(),
                FirstName = dr["FIRSTNAME"].ToString(),
                Password = dr["PASSWORD"] as string,
                AuthByPassword = dr["AUTHBYPASSWORD"].ToString() == "Y",
                AuthAutomatic = dr["AUTHAUTOMATIC"].ToString() == "Y",
                LangCode = dr["LANGCODE"].ToString(),
                IdDateFormat = Convert.ToInt32(dr["IDDATEFORMAT"]),
                IdTimeFormat = Convert.ToInt32(dr["IDTIMEFORMAT"]),
                IdNumberFormat = Convert.ToInt32(dr["IDNUMBERFORMAT"])
            };
        }
    }
}
