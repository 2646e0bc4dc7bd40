/*
 * Copies a partner's name and identification fields from the subject directory into RM_PARTNER,
 * writing only when something differs. It reads the current row, compares the five Columns one by
 * one with the matching Partner values, and then runs a single UPDATE that also stamps the editor
 * and the edit time. Every exception, including its own argument checks, is logged and turned into
 * the -1 result and message.
 */
using System;
using System.Data;
using System.Linq;
using cz.belletix.db;
using log4net;
using Utils.Interfaces;

namespace NORSATIX.Isor.Common.Services
{
    public class IsrPartner
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(IsrPartner));

        /// <summary>
        /// The order must match the values array and the parameter names in the UPDATE, because
        /// values[i] is paired with Columns[i].
        /// </summary>
        private static readonly string[] Columns = { "NAME", "FIRSTNAME1", "SURNAME", "IDENTNUMBER", "IDENTIFICATIONNUMBER" };

        /// <summary>
        /// Prepise udaje partnera v RM_PARTNER udaji z adresare subjektu.
        /// Vraci 1, kdyz se nejaka hodnota zmenila, 0, kdyz vse souhlasilo, a -1 se zpravou pri chybe.
        /// Priznak flag volajici posila vzdy false a tady se nepouziva.
        /// </summary>
        public static long SavePartnerFromSd(DBLib db, Partner partner, IUserIdentity identity, bool flag, out string message)
        {
            message = string.Empty;
            try
            {
                if (partner == null)
                    throw new ArgumentException("Partner nebyl v adresáři subjektů nalezen.");

                string[] values = { partner.Name, partner.FirstName1, partner.Surname, partner.IdentNumber, partner.IdentificationNumber };

                ParameterCollection p = new ParameterCollection(db);
                p.AddLong("IDPARTNER", partner.IdPartner);
                DataTable dt = db.GetDataTable("SELECT " + string.Join(", ", Columns) + " FROM RM_PARTNER WHERE IDPARTNER = @IDPARTNER", p);
                if (dt.Rows.Count == 0)
                    throw new ArgumentException(string.Format("Partner {0} v ISOR neexistuje.", partner.IdPartner));

                // Prazdny text a NULL jsou totez (jako v Oracle).
                if (Columns.Select((c, i) => dt.Rows[0][c].ToString() == (values[i] ?? "")).All(same => same))
                    return 0;

                // Reuses p, which already holds IDPARTNER for the WHERE clause.
                for (int i = 0; i < Columns.Length; i++)
                    p.AddString(Columns[i], values[i]);
                p.AddString("EDITEDBY", identity.ShortName);
                p.AddDateTime("NOW", DateTime.Now);
                db.ExecuteNonQuery(@"UPDATE RM_PARTNER SET NAME = @NAME, FIRSTNAME1 = @FIRSTNAME1, SURNAME = @SURNAME,
                        IDENTNUMBER = @IDENTNUMBER, IDENTIFICATIONNUMBER = @IDENTIFICATIONNUMBER,
                        LASTLYEDITEDBY = @EDITEDBY, LASTLYEDITEDAT = @NOW
                    WHERE IDPARTNER = @IDPARTNER", p);
                // Returns 1 even if the UPDATE matched no row, for example when the partner was
                // deleted after the SELECT.
                return 1;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                message = ex.Message;
                return -1;
            }
        }
    }
}
