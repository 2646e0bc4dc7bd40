/*
 * Integration tests that run the program's data code against the seeded database through DBLib and
 * check the results against known seed rows. The areas covered are user rights, maintenance
 * windows, sign-in, identity switching, the performance log, the folder header, partner data and
 * mail. xUnit builds a new instance for each test, so every test gets its own connection from the
 * field initializer and then runs Dispose. Rows that tests insert use ids of 900 and above, so
 * Dispose can delete them. Private members of MainPage and MaintenanceDb are reached by reflection
 * through small helpers at the end of the class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Security;
using cz.belletix.db;
using cz.belletix.isor.Frame;
using cz.belletix.isor.Utils;
using NORSATIX.Isor.Common.Services;
using RM;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The first commit's SQL and the own DB code against the server of db/db.sh (data of db/seed.sql).
    /// Each test removes the rows it adds.
    /// </summary>
    public class DbTests : IDisposable
    {
        /// <summary>
        /// Initialized per instance, so each test opens its own DBLib through Db.GetConnectionDB
        /// rather than sharing one across tests.
        /// </summary>
        private readonly DBLib db = Db.GetConnectionDB();

        /// <summary>
        /// A static constructor runs once, before the first instance is created, so the setting is
        /// in place before any test creates or decrypts a forms ticket.
        /// </summary>
        static DbTests()
        {
            // Outside a web application Mono's FormsAuthentication needs the application's virtual path.
            AppDomain.CurrentDomain.SetData(".appVPath", "/frame");
        }

        /// <summary>
        /// Called by xUnit after each test; it deletes only rows with ids of 900 or more, matching
        /// the maintenance rows 901/902 and identity-change row 901 that the tests insert.
        /// </summary>
        public void Dispose()
        {
            db.ExecuteNonQuery("DELETE FROM RM_MAINTENANCE WHERE IDMAINTENANCE >= 900", null);
            db.ExecuteNonQuery("DELETE FROM RM_ADMINIDENTITYCHANGE WHERE IDADMINIDENTITYCHANGE >= 900", null);
        }

        [Fact]
        public void TabsAreVisibleOnesWithPermittedItemsInOrder()
        {
            // User 1 must get exactly the tabs RCB then ADMIN in this order, and the first tab's
            // DefaultPage is checked on a second, separate query.
            Assert.Equal(new[] { "RCB", "ADMIN" }, Column(UserRightsDb.GetUserTabs(db, 1), "IdTab"));
            Assert.Equal("TaskTest.ascx", UserRightsDb.GetUserTabs(db, 1).Rows[0]["DefaultPage"]);
            Assert.Empty(Column(UserRightsDb.GetUserTabs(db, 4), "IdTab"));
        }

        [Fact]
        public void AllowedPagesComeFromFormRights()
        {
            // The pages are sorted with an ordinal comparer, so the assertion does not depend on
            // the order in which the query returns rows.
            Assert.Equal(new[] { "Example/ExampleModule.ascx", "Missing/NoSuchPage.ascx", "RcbCorp/PartnerSearch.ascx", "TaskTest.ascx" },
                Column(UserRightsDb.GetUserAllowedPages(db, 1), "Page").OrderBy(x => x, StringComparer.Ordinal));
            Assert.Empty(Column(UserRightsDb.GetUserAllowedPages(db, 4), "Page"));
        }

        [Fact]
        public void MenuHasSubmenusOnTopAndLeavesOutItemsOfNotPermittedSubmenu()
        {
            // Top-level entries are the submenus 100 and 110, which have an empty PageUrl; their
            // children carry the pages in the expected menu order.
            List<MainPage.MenuItem> menu = UserRightsDb.GetUserMenuItems(1, "rcb");

            Assert.Equal(new[] { 100, 110 }, menu.Select(m => m.Id));
            Assert.Equal("", menu[0].PageUrl);
            Assert.Equal(new[] { "TaskTest.ascx", "Example/ExampleModule.ascx", "Missing/NoSuchPage.ascx" },
                menu[0].Children.Select(m => m.PageUrl));
            // Submenu 110 must keep only child 111, and that child's UrlPars carries the query
            // part "SearchType=P" separately from the page.
            Assert.Equal(new[] { 111 }, menu[1].Children.Select(m => m.Id));
            Assert.Equal("SearchType=P", menu[1].Children[0].UrlPars);
            Assert.Empty(UserRightsDb.GetUserMenuItems(4, "RCB"));
        }

        [Fact]
        public void MaintenanceInAndOutOfWindow()
        {
            MaintenanceDb m = new MaintenanceDb();
            // IsInMaintenance is a private instance method; the lambda invokes it again on each
            // call, so every assertion sees the rows present at that moment.
            Func<bool> isInMaintenance = () => (bool)typeof(MaintenanceDb)
                .GetMethod("IsInMaintenance", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m, new object[] { db });

            Assert.False(m.WillBeMaintenanced(db));
            Assert.False(isInMaintenance());
            m.ShowMaintenance(db, "Upgrade.aspx"); // bez udrzby nepotrebuje HttpContext

            // The window lies next year, so it is ahead of now: WillBeMaintenanced reports it,
            // while IsInMaintenance stays false. It starts on day 5 of month 3 at 9:05.
            DateTime from = new DateTime(DateTime.Now.Year + 1, 3, 5, 9, 5, 0);
            WebClientHelper.AddMaintenance(db, 901, "Nová verze", from, from.AddHours(2));
            Assert.True(m.WillBeMaintenanced(db));
            Assert.Equal("Nová verze", m.reason);
            Assert.Equal("Novák Jan", m.user);
            // With day 5, month 3 and hour 9, the expected text is "5.3.<year> 09:05": day and
            // month carry no leading zero, and the hour has two digits.
            Assert.Equal("5.3." + from.Year + " 09:05", m.validFrom);
            Assert.Equal("5.3." + from.Year + " 11:05", m.validTo);
            Assert.False(isInMaintenance());

            DateTime now = DateTime.Now;
            // Row 902 spans one hour before to one hour after now, so it is active. The following
            // validFrom check shows that IsInMaintenance overwrote the fields with this row's
            // start.
            WebClientHelper.AddMaintenance(db, 902, "Nová verze", now.AddHours(-1), now.AddHours(1));
            Assert.True(isInMaintenance());
            Assert.Equal(now.AddHours(-1).ToString("d.M.yyyy HH:mm", CultureInfo.InvariantCulture), m.validFrom);
        }

        [Fact]
        public void PasswordSignInGivesItsFourResults()
        {
            HttpCookie cookie;
            // The four outcomes are an unknown login, a wrong password, an account for which
            // password sign-in is refused, and success; only the success case is expected to give
            // a cookie.
            Assert.Equal(AuthResult.UserNotFound, Authentication.AuthByPassword(db, "nikdo", "heslo", "", out cookie));
            Assert.Equal(AuthResult.Failed, Authentication.AuthByPassword(db, "novak", "spatne", "", out cookie));
            Assert.Equal(AuthResult.AuthTypeDenied, Authentication.AuthByPassword(db, "svoboda", "heslo", "", out cookie));
            Assert.Null(cookie);

            Assert.Equal(AuthResult.Ok, Authentication.AuthByPassword(db, "novak", "heslo", "root", out cookie));
            FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(cookie.Value);
            Assert.Equal("Novák Jan", ticket.Name);
            // The ticket name is the user's display name. Its UserData is "id,culture,..."
            // followed by the last argument given to AuthByPassword, here root.
            Assert.Equal("1,cs-CZ,1,1,1,-1,root", ticket.UserData);
        }

        [Fact]
        public void DirectoryAccountFindsUserForAutomaticSignIn()
        {
            // users.txt maps the account root to employee 1003, which UserDb resolves to user 3
            // with automatic sign-in allowed.
            Employee employee = new UserComm().GetUser("root");
            Assert.Equal(1003, employee.EmployeeId);
            UserDb user = UserDb.GetUserByWsId(db, employee.EmployeeId);
            Assert.Equal(3, user.IdUser);
            Assert.True(user.AuthAutomatic);

            // For an account missing from users.txt, GetUser still returns an Employee with
            // AuthName set and EmployeeId null, and a null id finds no user.
            Employee unknown = new UserComm().GetUser("nikdo");
            Assert.Equal("nikdo", unknown.AuthName);
            Assert.Null(unknown.EmployeeId);
            Assert.Null(UserDb.GetUserByWsId(db, unknown.EmployeeId));
        }

        [Fact]
        public void GroupMembershipCountsWhenValidNow()
        {
            Assert.True(UserDb.IsCurrentInGroup(Identity(1, "Novák Jan"), "ISOR_ADMIN"));
            Assert.False(UserDb.IsCurrentInGroup(Identity(4, "Dvořák Tomáš"), "ISOR_ADMIN"));
            // The member logins are sorted descending, so the comparison does not depend on query
            // order.
            Assert.Equal(new[] { "prochazka", "novak" },
                Column(UserDb.GetUsersForUserGroup(Identity(1, "Novák Jan"), "ISOR_ADMIN").Tables[0], "LOGIN").OrderByDescending(x => x));
        }

        [Fact]
        public void RevertEndsIdentitySwitchAndUserQueriesWork()
        {
            ParameterCollection p = new ParameterCollection(db);
            p.AddDateTime("F", DateTime.Now.AddDays(-1));
            p.AddDateTime("T", DateTime.Now.AddDays(1));
            // Inserts identity change 901, in which administrator 1 acts as user 4, valid from
            // yesterday to tomorrow, so it is current when RevertUserIdentity runs.
            db.ExecuteNonQuery(@"INSERT INTO RM_ADMINIDENTITYCHANGE (IDADMINIDENTITYCHANGE, IDADMINISTRATOR, IDNEWIDENTITY, VALIDFROM, VALIDTO, LASTLYEDITEDBY)
                VALUES (901, 1, 4, @F, @T, 'JNovák')", p);

            UserIdentity.RevertUserIdentity(db, 1, 4, "TDvořák");
            DataRow row = db.GetDataTable("SELECT VALIDTO, LASTLYEDITEDBY FROM RM_ADMINIDENTITYCHANGE WHERE IDADMINIDENTITYCHANGE = 901", null).Rows[0];
            Assert.True((DateTime)row["VALIDTO"] < DateTime.Now);
            // Reverting moves VALIDTO into the past and prepends the reverting user's short name
            // and a bar to the previous LASTLYEDITEDBY.
            Assert.Equal("TDvořák|JNovák", row["LASTLYEDITEDBY"]);

            // GetUser gives a row for a known id and null for the unknown id 99; language codes
            // differ per user (EN for 2, CZ for 4).
            Assert.Equal("Novák", UserIdentity.GetUser(db, 1)["SurName"]);
            Assert.Null(UserIdentity.GetUser(db, 99));
            Assert.Equal("EN", UserIdentity.GetUserCodeLanguage(db, 2));
            Assert.Equal("CZ", UserIdentity.GetUserCodeLanguage(db, 4));
        }

        [Fact]
        public void PerformanceLogRowIsFilledStepByStep()
        {
            // A fixed time in whole seconds is written and compared back exactly against the
            // stored columns.
            DateTime t = new DateTime(2026, 1, 2, 3, 4, 5);
            // SaveRequest creates the log row and returns its id; the redirect, server-response
            // and client-response calls then fill in columns of that same row.
            long id = PerformanceLog.SaveRequest(db, "127.0.0.1", DateTime.MinValue, "http://localhost/frame/app/MainFrame.aspx", "TaskTest.ascx", "Redirect", t, "JNovák", 1);
            PerformanceLog.SaveRedirect(db, id, "http://localhost/frame/app/MainFrame.aspx?PgUrl=X", "X.ascx");
            PerformanceLog.SaveServerResponse(db, id, t.AddSeconds(2));
            Assert.Equal(id, PerformanceLog.SaveClientResponse(db, id, t.AddSeconds(3)));

            ParameterCollection p = new ParameterCollection(db);
            p.AddLong("ID", id);
            DataRow row = db.GetDataTable("SELECT * FROM RM_LOGPERFORMANCE WHERE IDLOG = @ID", p).Rows[0];
            Assert.Equal("TaskTest.ascx", row["FORM"]);
            Assert.Equal("X.ascx", row["FORM_TO"]);
            Assert.Equal(t, row["SERVERREQUEST"]);
            Assert.Equal(t.AddSeconds(2), row["SERVERRESPONSE"]);
            Assert.Equal(t.AddSeconds(3), row["CLIENTRESPONSE"]);
            // A later request must get a larger id than the earlier one.
            Assert.True(PerformanceLog.SaveRequest(db, "", t, "", "", "", t, "", 1) > id);
        }

        [Fact]
        public void HeaderOfFolder1000000()
        {
            // Each Header call invokes a private MainPage method with (db, id) for folder 1000000,
            // whose main borrower is partner 2000001.
            Assert.Equal(2000001L, Header<long?>("GetFolderMainBorrower", 1000000));
            DataRow folder = Header<DataRow>("GetFolderInfo", 1000000);
            Assert.Equal("Úvěr na výstavbu haly", folder["FolderName"]);
            Assert.Equal("Otevřená", folder["StateName"]);
            Assert.Equal("APPROVALFILE", folder["FolderTypeCode"]);

            DataRow partner = Header<DataRow>("GetPartnerInfo", 2000001);
            Assert.Equal("COMPANY", partner["PartnerTypeCode"]);
            Assert.Equal("1-7ABCD", partner["SIEBEL"]);
            Assert.Equal("Y", partner["REGISTR_SMLUV"]);
            Assert.Equal("N", Header<DataRow>("GetPartnerDetail", 2000001L)["SBE"]);
            Assert.Equal("41200", Header<string>("GetPartnerOkec", 2000001));

            Assert.Equal("Skupina Stavby Morava", Header<string>("GetLMGroupTitle", 1000000));
            Assert.True(Header<bool>("ExistRegistrSmluvInLMGroup", 1000000));
            Assert.False(Header<bool>("ExistSbeInLMGroup", 1000000));
            Assert.False(MainPage.ExistInSignedPartnersRS(db, 1000000));
            Assert.False(MainPage.ExistInSignedPartnersSbe(db, 1000000));
            Assert.Equal(2000001L, Header<long?>("GetCorpPartnerId", 1000000));

            // For the unknown folder 5, the row and partner id are null while the group title is
            // an empty string, not null.
            Assert.Null(Header<DataRow>("GetFolderInfo", 5));
            Assert.Null(Header<long?>("GetCorpPartnerId", 5));
            Assert.Equal("", Header<string>("GetLMGroupTitle", 5));
        }

        [Fact]
        public void SubjectDirectoryDataIsWrittenToPartner()
        {
            UserIdentity novak = Identity(1, "Novák Jan");
            // Partner data comes from subjects.txt; an id absent from that file, such as 5, gives
            // null.
            Partner sd = SubjectDirectory.GetPartnerByIdPartner(db, 2000001, novak.ShortName);
            Assert.Equal("Stavby Morava s.r.o.", sd.Name);
            Assert.Equal("25596641", sd.IdentificationNumber);
            Assert.Null(SubjectDirectory.GetPartnerByIdPartner(db, 5, novak.ShortName));

            string message;
            // 0 means RM_PARTNER already matches the directory data. After NAME is changed by
            // hand, the call rewrites it and returns 1, recording the editor's short name. The
            // next call finds nothing to change and returns 0 again.
            Assert.Equal(0, IsrPartner.SavePartnerFromSd(db, sd, novak, false, out message));
            db.ExecuteNonQuery("UPDATE RM_PARTNER SET NAME = 'Stavby Morava a.s.' WHERE IDPARTNER = 2000001", null);
            Assert.Equal(1, IsrPartner.SavePartnerFromSd(db, sd, novak, false, out message));
            Assert.Equal("Stavby Morava s.r.o./JNovák", db.GetResult("SELECT NAME || '/' || LASTLYEDITEDBY FROM RM_PARTNER WHERE IDPARTNER = 2000001", null));
            Assert.Equal(0, IsrPartner.SavePartnerFromSd(db, sd, novak, false, out message));

            // A null partner gives -1 and fills message instead of throwing.
            Assert.Equal(-1, IsrPartner.SavePartnerFromSd(db, null, novak, false, out message));
            Assert.NotEmpty(message);
        }

        [Fact]
        public void MailGoesToUsersAddress()
        {
            Exception exception;
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mail");
            // Counts existing files first, so the check still holds when the mail folder already
            // has messages from earlier runs.
            int before = Directory.Exists(folder) ? Directory.GetFiles(folder).Length : 0;
            Assert.True(Mail.SendEmail(db, "Předmět", "Zpráva", 1, out exception), exception?.ToString());
            Assert.Null(exception);
            Assert.Equal(before + 1, Directory.GetFiles(folder).Length);
            // At least one saved message must carry a To header with user 1's address; the unknown
            // user 99 makes SendEmail return false with an exception.
            Assert.Contains(Directory.GetFiles(folder).Select(File.ReadAllText), m => m.Contains("To: novak@example.test"));

            Assert.False(Mail.SendEmail(db, "Předmět", "Zpráva", 99, out exception));
            Assert.NotNull(exception);
        }

        /// <summary>
        /// T must match the invoked method's return type, for example long? for a nullable id,
        /// because the result of Invoke is cast directly.
        /// </summary>
        private T Header<T>(string method, object id)
        {
            MethodInfo mi = typeof(MainPage).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance);
            return (T)mi.Invoke(new MainPage(), new[] { db, id });
        }

        private static UserIdentity Identity(int idUser, string name)
        {
            // Builds a one-hour, non-persistent ticket whose UserData starts with the user id. It
            // has the same layout that password sign-in produces, minus the final field.
            return new UserIdentity(new FormsAuthenticationTicket(1, name, DateTime.Now, DateTime.Now.AddHours(1), false, idUser + ",cs-CZ,1,1,1,-1"));
        }

        private static IEnumerable<string> Column(DataTable dt, string name)
        {
            // Each cell is turned into text with ToString, and ToList fixes the values before the
            // connection is used again.
            return dt.Rows.Cast<DataRow>().Select(r => r[name].ToString()).ToList();
        }
    }
}
