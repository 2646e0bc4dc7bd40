// Stand-in for the client of the subject directory (SubjectDirectory / Partner): reads the
// subject's current data from data/subjects.txt instead of asking the service.
using cz.belletix.db;

namespace NORSATIX.Isor.Common.Services
{
    public class Partner
    {
        public long IdPartner { get; set; }
        public string Name { get; set; }
        public string FirstName1 { get; set; }
        public string Surname { get; set; }
        public string IdentNumber { get; set; }
        public string IdentificationNumber { get; set; }
    }

    public class SubjectDirectory
    {
        /// <summary>
        /// Aktualni udaje subjektu; null, kdyz ho adresar nezna. Prazdna hodnota je null.
        /// Spojeni a uzivatele potrebuje jen skutecna sluzba.
        /// </summary>
        public static Partner GetPartnerByIdPartner(DBLib db, long idPartner, string userShortName)
        {
            foreach (string[] row in DataFile.Read("subjects.txt"))
            {
                if (long.Parse(row[0]) != idPartner)
                    continue;

                return new Partner
                {
                    IdPartner = idPartner,
                    Name = Value(row[1]),
                    FirstName1 = Value(row[2]),
                    Surname = Value(row[3]),
                    IdentNumber = Value(row[4]),
                    IdentificationNumber = Value(row[5])
                };
            }
            return null;
        }

        private static string Value(string s)
        {
            return s.Trim().Length > 0 ? s.Trim() : null;
        }
    }
}
