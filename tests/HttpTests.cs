/*
 * Runs end-to-end checks over HTTP against the running site and its database. Each test drives a
 * WebClientHelper through login, frame pages, postbacks and redirects, then asserts on status
 * codes, Location headers and fragments of the returned HTML. Tests that need particular rows
 * insert or update them through WebClientHelper.Db() and undo the change in a finally block, so
 * later tests see the seed again. A class fixture asks the client-time service once before the
 * tests run, so one test can check the answer given before the logging setting is read.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using cz.belletix.db;
using cz.belletix.isor.Frame;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The first answer of ClientTimeService.ashx, asked before any frame page of this run: on a
    /// freshly started site (./test.sh) nothing has read the LoggingPerformance setting yet.
    /// </summary>
    public class FirstClientTimeAnswer
    {
        /// <summary>
        /// Raw body of that first answer. xUnit builds the class fixture once, before the first
        /// HttpTests test, and ClientTimeServiceSaysNotBeforeLoggingSettingIsRead only reads it.
        /// </summary>
        public readonly string Text;

        public FirstClientTimeAnswer()
        {
            // Uses its own signed-in client, disposed straight after the request, so none of its
            // cookies reach the tests. It asks for log id 1 with a client time in y/M/d/H/m/s
            // form.
            using (WebClientHelper web = new WebClientHelper().Login())
                Text = web.Get("/app/ClientTimeService.ashx?id=1&ClientTime=2024/1/2/3/4/5");
        }
    }

    /// <summary>
    /// One short test a job, over HTTP against the running site (seed of db/seed.sql).
    /// </summary>
    public class HttpTests : IClassFixture<FirstClientTimeAnswer>, IDisposable
    {
        /// <summary>
        /// A path under the application. Url prefixes it with the base path, which is why redirects
        /// to it come back as "/frame/app/MainFrame.aspx".
        /// </summary>
        private const string Frame = "/app/MainFrame.aspx";
        private readonly FirstClientTimeAnswer firstAnswer;
        /// <summary>
        /// xUnit creates one instance per test, so every test starts with a client that has no
        /// cookies and is not signed in. Dispose releases it afterwards.
        /// </summary>
        private readonly WebClientHelper web = new WebClientHelper();

        /// <summary>
        /// Runs once before the class is first used. It must run before the ticket built in
        /// LogoutFromAssumedIdentityGoesBackToAdministrator.
        /// </summary>
        static HttpTests()
        {
            // Outside a web application Mono's FormsAuthentication needs the application's virtual path.
            AppDomain.CurrentDomain.SetData(".appVPath", "/frame");
        }

        public HttpTests(FirstClientTimeAnswer firstAnswer)
        {
            this.firstAnswer = firstAnswer;
        }

        public void Dispose()
        {
            web.Dispose();
        }

        /// <summary>
        /// Loads the login form first so PostBack has the page's hidden fields and a request URI to
        /// post to. The .x/.y pair imitates a click on an image button. Because those names contain
        /// a dot, PostBack sends them unchanged instead of resolving them with Name. Returns the
        /// body of the answer.
        /// </summary>
        private string LoginByForm(string user, string password)
        {
            web.Get("/pub/WebFormLogin2.aspx");
            return web.PostBack("EditUserName", user, "EditPassword", password, "ButtonLogin.x", "3", "ButtonLogin.y", "4");
        }

        [Fact]
        public void PasswordLoginGoesToFrame()
        {
            // A password in the URL signs nobody in.
            web.Get("/pub/WebFormLogin2.aspx?user=novak&pass=heslo");
            // The page answers 200 without a redirect, so it is only showing the form again.
            Assert.Equal(200, web.Status);
            LoginByForm("novak", "heslo");
            // A successful form login answers with a redirect rather than a page. Follow then
            // loads the frame, which shows the signed-in user's display name.
            Assert.Equal(302, web.Status);
            Assert.Equal("/frame/app/MainFrame.aspx", web.Location);
            Assert.Contains("Novák Jan", web.Follow());
        }

        /// <summary>
        /// Four rows: an unknown user, a wrong password, a user who may not sign in by password,
        /// and empty fields. The empty fields give validator list items instead of an alert.
        /// </summary>
        [Theory]
        [InlineData("nikdo", "heslo", "alert('Uživatel neexistuje.')")]
        [InlineData("novak", "spatne", "alert('Chybné heslo.')")]
        [InlineData("svoboda", "heslo", "alert('Přihlášení heslem není pro tohoto uživatele povoleno.')")]
        [InlineData("", "", "<li>Zadejte uživatelské jméno.</li><li>Zadejte heslo.</li>")]
        public void PasswordLoginRefusedWithMessage(string user, string password, string message)
        {
            Assert.Contains(message, LoginByForm(user, password));
            // A refusal keeps status 200. The frame still redirects to the login page with a
            // ReturnUrl, which shows that no sign-in cookie was set.
            Assert.Equal(200, web.Status);
            web.Get(Frame);
            Assert.StartsWith("/frame/pub/WebFormLogin2.aspx?ReturnUrl=", web.Location);
        }

        /// <summary>
        /// Only a local path survives as the return target. An absolute URL and a protocol-relative
        /// URL both fall back to the frame's default page.
        /// </summary>
        [Theory]
        [InlineData("/frame/app/MainFrame.aspx?IdTab=ADMIN", "/frame/app/MainFrame.aspx?IdTab=ADMIN")]
        [InlineData("http://example.com/", "/frame/app/MainFrame.aspx")]
        [InlineData("//example.com/", "/frame/app/MainFrame.aspx")]
        public void PostedLoginKeepsOnlyLocalReturnUrl(string returnUrl, string location)
        {
            // Login asserts the 302 itself. The encoded return URL travels in the login page's
            // query string.
            web.Login("novak", "heslo", "?ReturnUrl=" + HttpUtility.UrlEncode(returnUrl));
            Assert.Equal(location, web.Location);
        }

        [Fact]
        public void AutomaticLoginSignsInServersAccount()
        {
            // Order matters here. Automatic login is switched off for user 3 and the refusal is
            // checked. The flag is then restored in finally, before the second request, which
            // relies on it being back to 'Y'.
            DBLib db = WebClientHelper.Db();
            try
            {
                // The server's account is Procházka's: without automatic login for him the page stays with its message.
                db.ExecuteNonQuery("UPDATE RM_USER SET AUTHAUTOMATIC = 'N' WHERE IDUSER = 3", null);
                Assert.Contains("alert('Uživatel nebyl v ISOR nalezen: ", web.Get("/pub/WebFormLoginAut.aspx"));
                Assert.Equal(200, web.Status);
            }
            finally
            {
                // Runs even when an assertion above fails, so later tests still find automatic
                // login enabled for this user.
                db.ExecuteNonQuery("UPDATE RM_USER SET AUTHAUTOMATIC = 'Y' WHERE IDUSER = 3", null);
                db.Close();
            }
            web.Get("/pub/WebFormLoginAut.aspx");
            Assert.Equal("/frame/app/MainFrame.aspx", web.Location);
            Assert.Contains(">Procházka Karel</a>", web.Follow());
        }

        [Fact]
        public void OldInternetExplorerGetsRequiredBrowser()
        {
            // An old Internet Explorer user agent. The automatic-login page redirects it to the
            // required-browser page before any sign-in happens.
            using (WebClientHelper ie = new WebClientHelper("Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1)"))
            {
                ie.Get("/pub/WebFormLoginAut.aspx");
                Assert.Equal("/frame/pub/RequiredBrowser.aspx", ie.Location);
                Assert.Contains("Váš prohlížeč není podporován.", ie.Follow());
            }
        }

        [Fact]
        public void FrameShowsTabsMenuUserAndDefaultPage()
        {
            // Login returns the same helper, so Get runs on the signed-in client. With no IdTab,
            // the frame opens the active tab with TaskTest.ascx as its page.
            string html = web.Login().Get(Frame);
            Assert.Contains("<li class=\"active\"><a href=\"MainFrame.aspx?IdTab=RCB&PgUrl=TaskTest.ascx&", html);
            Assert.Contains(">ADMIN</a></li>", html);
            Assert.Contains("<span>Úkoly</span></a><ul>", html);
            Assert.Contains("PgUrl=RcbCorp/PartnerSearch.ascx&SearchType=P&InvokedFromMenu=Yes\"><span>Vyhledání partnera</span>", html);
            // The retail variant of partner search must not appear in this user's menu.
            Assert.DoesNotContain("Vyhledání partnera (retail)", html);
            Assert.Contains("href=\"../pub/Logout.aspx\">Novák Jan</a>", html);
            Assert.Contains("title=\"TaskTest.ascx\">FID 1</span>", html);
            Assert.Contains("Postbacky: <span id=\"ctl00_c_c_Label_Post\">", html);
        }

        [Fact]
        public void FramePostBackRestoresScrollPosition()
        {
            web.Login().Get(Frame + "?IdTab=RCB");
            // __SAVESCROLLY has no dot or '$', so PostBack resolves its full field name with Name.
            // The posted value comes back in the hidden field, and the body gains an onload call
            // that restores the scroll position.
            web.PostBack("__SAVESCROLLY", "300");
            Assert.Equal("300", web.Value("__SAVESCROLLY"));
            Assert.Contains("onload=\"restoreScroll();\"", web.Html);
        }

        [Fact]
        public void RefusedPageGivesAccessDenied()
        {
            // The second argument becomes the Referer header. The access-denied page builds its
            // back link from that header, so the link is the tab page.
            string html = web.Login().Get(Frame + "?IdTab=RCB&PgUrl=Rcb/PartnerList.ascx", Frame + "?IdTab=RCB");
            Assert.Contains("Přístup odepřen", html);
            Assert.Contains("href=\"/frame/app/MainFrame.aspx?IdTab=RCB\">Zpět</a>", html);
        }

        [Theory]
        [InlineData("Missing/NoSuchPage.ascx", "The file '/frame/app/Missing/NoSuchPage.ascx' does not exist.")]
        // Rcb/PartnerSearch.ascx is refused: the frame loads RcbCorp/PartnerSearch.ascx, which has no file.
        [InlineData("Rcb/PartnerSearch.ascx", "The file '/frame/app/RcbCorp/PartnerSearch.ascx' does not exist.")]
        public void PageThatFailsToLoadGivesLoadFail(string page, string message)
        {
            // Both rows end on the load-failure page. The message label carries the exception text
            // that names the missing control file.
            string html = web.Login().Get(Frame + "?IdTab=RCB&PgUrl=" + page);
            Assert.Contains("Stránku se nepodařilo načíst", html);
            Assert.Contains("_Label_Msg\">" + message + "</span>", html);
        }

        [Fact]
        public void HeaderShowsFolderSelectedByTestControl()
        {
            // Opening the tab runs the test control, which selects a partner and a folder. The
            // header lists their fields with non-breaking spaces and HTML character references, as
            // the assertions spell out.
            string html = web.Login().Get(Frame + "?IdTab=RCB");
            Assert.Contains("Kauza:&nbsp;</span><span>&#218;věr&nbsp;na&nbsp;v&#253;stavbu&nbsp;haly&nbsp;</span>", html);
            Assert.Contains("Stav:&nbsp;</span><span>Otevřen&#225;&nbsp;</span>", html);
            Assert.Contains("Název:&nbsp;</span><span class=\"maininfovaluespec\">Stavby&nbsp;Morava&nbsp;s.r.o.&nbsp;</span>", html);
            Assert.Contains("RČ/IČO:&nbsp;</span><span>25596641&nbsp;</span>", html);
            Assert.Contains("Klientské číslo:&nbsp;</span><span>1-7ABCD&nbsp;</span>", html);
            Assert.Contains("OKEČ:&nbsp;</span><span>41200&nbsp;</span>", html);
            // The HeaderInfo cookie is looked up for the base path and holds the ids of the
            // selected partner and folder.
            Assert.Equal("IdSelPartner=2000001&IdSelFolder=1000000", web.Cookies.GetCookies(web.Url("/"))["HeaderInfo"].Value);
        }

        [Fact]
        public void MaintenanceSendsLoginAndFrameToUpgrade()
        {
            // Signs in before adding the maintenance row. While the row covers the current time,
            // the login page itself redirects to the upgrade page.
            web.Login();
            DateTime from = DateTime.Now.AddHours(-1), to = DateTime.Now.AddHours(1);
            DBLib db = WebClientHelper.Db();
            try
            {
                // The row spans one hour either side of now, so both pages in the loop must
                // redirect to Upgrade.aspx.
                WebClientHelper.AddMaintenance(db, 950, "Nasazení verze 2.0", from, to);

                foreach (string page in new[] { Frame, "/pub/WebFormLogin2.aspx" })
                {
                    web.Get(page);
                    Assert.Equal("/frame/pub/Upgrade.aspx", web.Location);
                    string html = web.Follow();
                    Assert.Contains("<td>Nasazení verze 2.0</td>", html);
                    // The upgrade page shows times without seconds. The invariant culture keeps
                    // the expected text in the same day.month.year hours:minutes form on any test
                    // machine.
                    Assert.Contains("value=\"" + from.ToString("d.M.yyyy HH:mm", CultureInfo.InvariantCulture) + "\"", html);
                    Assert.Contains("value=\"" + to.ToString("d.M.yyyy HH:mm", CultureInfo.InvariantCulture) + "\"", html);
                    Assert.Contains("value=\"Novák Jan\"", html);
                }
            }
            finally
            {
                // Deleting by the fixed id in finally keeps the row from sending every later test
                // to the upgrade page.
                db.ExecuteNonQuery("DELETE FROM RM_MAINTENANCE WHERE IDMAINTENANCE = 950", null);
                db.Close();
            }
        }

        [Fact]
        public void PlannedMaintenanceIsAnnouncedInFrame()
        {
            // A fixed day and minute in the next year keeps the maintenance in the future. The
            // expected announcement can then be written out, and the end falls two hours after the
            // start.
            DateTime from = new DateTime(DateTime.Now.Year + 1, 3, 5, 9, 5, 0);
            DBLib db = WebClientHelper.Db();
            try
            {
                WebClientHelper.AddMaintenance(db, 951, "Nová verze", from, from.AddHours(2));
                string html = web.Login().Get(Frame);
                Assert.Equal(200, web.Status);
                Assert.Contains("<div id=\"maintenance\">Je naplánována údržba systému.&nbsp;&nbsp;Důvod: Nová verze.&nbsp;&nbsp;Od: 5.3." + from.Year
                    + " 09:05.&nbsp;&nbsp;Do: 5.3." + from.Year + " 11:05.&nbsp;&nbsp;Nastavil: Novák Jan.</div>", html);
            }
            finally
            {
                db.ExecuteNonQuery("DELETE FROM RM_MAINTENANCE WHERE IDMAINTENANCE = 951", null);
                db.Close();
            }
        }

        [Fact]
        public void LogoutEndsSignIn()
        {
            // Logout answers with a signed-out message page. The next frame request goes back to
            // the login page, so the ticket cookie no longer authenticates.
            Assert.Contains("Byli jste odhlášeni.", web.Login().Get("/pub/Logout.aspx"));
            web.Get(Frame);
            Assert.StartsWith("/frame/pub/WebFormLogin2.aspx?ReturnUrl=", web.Location);
        }

        [Fact]
        public void LogoutFromAssumedIdentityGoesBackToAdministrator()
        {
            // Novák (1) works as Dvořák (4): the ticket made as the site makes it, with IdAdminUser 1.
            HttpCookie ticket = Authentication.CreateAuthenticationTicket(4, "Dvořák Tomáš", "cs-CZ", 1, 1, 1, 1, "");
            // The hand-made ticket is stored for the site's host with path "/", so it goes with
            // every request to the site.
            web.Cookies.Add(new Cookie(ticket.Name, ticket.Value, "/", web.Url("/").Host));
            DBLib db = WebClientHelper.Db();
            try
            {
                ParameterCollection p = new ParameterCollection(db);
                p.AddDateTime("F", DateTime.Now.AddDays(-1));
                p.AddDateTime("T", DateTime.Now.AddDays(1));
                // Administrator 1 switches to user 4, valid from yesterday to tomorrow. With this
                // row, the frame shows the assumed name followed by the administrator's name in
                // parentheses.
                db.ExecuteNonQuery(@"INSERT INTO RM_ADMINIDENTITYCHANGE (IDADMINIDENTITYCHANGE, IDADMINISTRATOR, IDNEWIDENTITY, VALIDFROM, VALIDTO, LASTLYEDITEDBY)
                    VALUES (950, 1, 4, @F, @T, 'JNovák')", p);
                Assert.Contains(">Dvořák Tomáš (Novák Jan)</a>", web.Get(Frame));

                // With an assumed identity, logout redirects to the frame as the administrator
                // instead of signing out.
                web.Get("/pub/Logout.aspx");
                Assert.Equal("/frame/app/MainFrame.aspx", web.Location);
                Assert.Contains("href=\"../pub/Logout.aspx\">Novák Jan</a>", web.Follow());
                DataRow row = db.GetDataTable("SELECT VALIDTO, LASTLYEDITEDBY FROM RM_ADMINIDENTITYCHANGE WHERE IDADMINIDENTITYCHANGE = 950", null).Rows[0];
                // Logout ends the switch by setting VALIDTO before now. It prefixes LASTLYEDITEDBY
                // with the assumed user's short name and a '|'.
                Assert.True((DateTime)row["VALIDTO"] < DateTime.Now);
                Assert.Equal("TDvořák|JNovák", row["LASTLYEDITEDBY"]);
            }
            finally
            {
                db.ExecuteNonQuery("DELETE FROM RM_ADMINIDENTITYCHANGE WHERE IDADMINIDENTITYCHANGE = 950", null);
                db.Close();
            }
        }

        [Fact]
        public void ErrorInFrameGoesToGenericErrorWithInfoAndWayBack()
        {
            // The master page reads ClientTime ("y/M/d/H/m/s") into AppUrlParameters: "x" throws.
            web.Login().Get(Frame + "?IdTab=RCB&PgUrl=TaskTest.ascx&ClientTime=x");
            // The error page URL keeps IdTab, and its OK link returns to that tab.
            Assert.Equal("/frame/pub/GenericError.aspx?IdTab=RCB", web.Location);
            string html = web.Follow();
            Assert.Contains("id=\"HyperLink_OK\" href=\"/frame/app/MainFrame.aspx?IdTab=RCB\"", html);
            // The back-link's alert script carries the exception message, the request path and the
            // URL, with line breaks escaped as \r\n.
            Assert.Contains("href=\"javascript:alert(&#39;Input string was not in a correct format.\\r\\nRequest path: /frame/app/MainFrame.aspx?PgUrl=TaskTest.ascx\\r\\nURL: ", html);

            // An error before the session is read (a page that does not exist) still ends on the friendly page.
            web.Get("/pub/NoSuchPage.aspx");
            // No tab is known at this point, so IdTab is empty.
            Assert.Equal("/frame/pub/GenericError.aspx?IdTab=", web.Location);
        }

        /// <summary>
        /// Reads one performance-log row by its id. The id arrives as the text of a hidden field,
        /// hence the parse. Rows[0] throws when no row has that id.
        /// </summary>
        private static DataRow LogRow(DBLib db, string id)
        {
            ParameterCollection p = new ParameterCollection(db);
            p.AddLong("ID", long.Parse(id));
            return db.GetDataTable("SELECT * FROM RM_LOGPERFORMANCE WHERE IDLOG = @ID", p).Rows[0];
        }

        [Fact]
        public void ClientTimeServiceSaysNotBeforeLoggingSettingIsRead()
        {
            // Passes only when the fixture's request really was the site's first. The failure
            // message shows what the service answered instead.
            Assert.True(firstAnswer.Text == "NOT", "needs a freshly started site; the answer was: " + firstAnswer.Text);
        }

        [Fact]
        public void PerformanceLogKeepsRequestServerAndClientTimes()
        {
            // A frame request that carries ClientTime writes a log row. That row's id appears in
            // the Performance_IdLog hidden field.
            web.Login().Get(Frame + "?IdTab=RCB&ClientTime=2024/1/2/3/4/5");
            string id = web.Value("Performance_IdLog");
            Assert.Contains("name=\"ctl00$Performance_Logging\" checked=\"checked\"", web.Html);
            // The service stores the client's response time on that row and answers Y.
            Assert.Equal("Y", web.Get("/app/ClientTimeService.ashx?id=" + id + "&ClientTime=2024/1/2/3/4/9"));
            DBLib db = WebClientHelper.Db();
            try
            {
                DataRow row = LogRow(db, id);
                Assert.Equal("Redirect", row["ACTION"]);
                Assert.Equal("TaskTest.ascx", row["FORM"]);
                Assert.Equal("JNovák", row["USERNAME"]);
                Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), row["CLIENTREQUEST"]);
                Assert.True(row["SERVERRESPONSE"] is DateTime);
                Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 9), row["CLIENTRESPONSE"]);

                web.Get(Frame + "?IdTab=RCB");
                // A postback that names its sender and client time writes a new row whose action
                // names that button.
                web.PostBack("butTest", "Test", "Performance_ClientTime", "2024/1/2/3/5/0", "Performance_SubmitSender", "butTest");
                Assert.Equal("PostBack from butTest", LogRow(db, web.Value("Performance_IdLog"))["ACTION"]);
                // Reads the hidden field of the page returned by the postback, so this is the new
                // row, not the first one.
                Assert.Equal(new DateTime(2024, 1, 2, 3, 5, 0), LogRow(db, web.Value("Performance_IdLog"))["CLIENTREQUEST"]);

                // N: the update fails; here its query is stopped while the row is locked.
                db.BeginTransaction();
                ParameterCollection p = new ParameterCollection(db);
                p.AddLong("ID", long.Parse(id));
                // The uncommitted update holds a lock on the row inside db's transaction, so the
                // service's own update of the same row has to wait.
                db.ExecuteNonQuery("UPDATE RM_LOGPERFORMANCE SET EXTRACODE = 'lock' WHERE IDLOG = @ID", p);
                // Runs on another task because the request does not return until its blocked query
                // is killed.
                Task<string> answer = Task.Run(() => web.Get("/app/ClientTimeService.ashx?id=" + id + "&ClientTime=2024/1/2/3/4/9"));
                DBLib killer = WebClientHelper.Db();
                long blocked = 0;
                // Polls the process list every 100 ms, at most 100 times (about ten seconds), for
                // the service's waiting UPDATE and takes its connection id.
                for (int i = 0; i < 100 && blocked == 0; i++, Thread.Sleep(100))
                    blocked = killer.GetLongResult("SELECT ID FROM information_schema.PROCESSLIST WHERE INFO LIKE 'UPDATE RM_LOGPERFORMANCE SET CLIENTRESPONSE%'", null);
                ParameterCollection k = new ParameterCollection(killer);
                k.AddLong("ID", blocked);
                // KILL QUERY stops only that statement. The service's update fails and it answers
                // N, while db's transaction stays uncommitted until db is closed in finally.
                killer.ExecuteNonQuery("KILL QUERY @ID", k);
                killer.Close();
                Assert.Equal("N", answer.Result);
            }
            finally
            {
                db.Close();
            }
        }

        /// <summary>
        /// Six buttons on the ADMIN tab. Each postback answers 302 to the frame with IdTab=ADMIN
        /// followed by the page and type that the button selects.
        /// </summary>
        [Theory]
        [InlineData("butAccCurrency", "PgUrl=accounting/ObjectTypesForm.ascx&type=Currency")]
        [InlineData("butAccCurrencyRate", "PgUrl=accounting/CurrencyRate.ascx")]
        [InlineData("butFolderTypes", "PgUrl=dms/ObjectTypesForm.ascx&type=1")]
        [InlineData("butApproveNotifyType", "PgUrl=approve/ObjectTypesForm.ascx&type=4")]
        [InlineData("butWorkFloStepTempl", "PgUrl=workflow/StepTemplate.ascx")]
        [InlineData("butTasksTemplate", "PgUrl=tasks/TaskTemplate.ascx")]
        public void TestControlButtonsRedirectWithPageAndType(string button, string parameters)
        {
            web.Login().Get(Frame + "?IdTab=ADMIN");
            // Name resolves the button's full name. A submit button only needs its name posted, so
            // the value is arbitrary.
            web.PostBack(button, "x");
            Assert.Equal(302, web.Status);
            Assert.Equal("/frame/app/MainFrame.aspx?IdTab=ADMIN&" + parameters, web.Location);
        }

        [Fact]
        public void PageMethodGetFblCountAnswersJson()
        {
            // Calls a page method by posting JSON to the page path plus the method name. The
            // answer wraps the return value in a "d" member, here an empty string.
            web.Login().Post(Frame + "/GetFblCount", new StringContent("{}", Encoding.UTF8, "application/json"));
            Assert.Equal(200, web.Status);
            Assert.Equal("{\"d\":\"\"}", web.Html);
        }

        [Fact]
        public void ExampleModuleOpensFromMenuAndUsesModuleLibrary()
        {
            // The menu's own link (a first page of the tab would select a partner by TestControl).
            web.Login().Get(Frame + "?IdTab=RCB&PgUrl=Example/ExampleModule.ascx&InvokedFromMenu=Yes");
            Assert.Contains("<a href=\"/frame/app/MainFrame.aspx?IdTab=RCB&PgUrl=Example/ExampleModule.ascx&InvokedFromMenu=Yes\">", web.Html);
            Assert.Contains("Label_Title\">Ukázkový modul<", web.Html);
            Assert.Contains("HyperLink_Task\" href=\"/frame/app/MainFrame.aspx?IdTab=RCB&amp;PgUrl=TaskTest.ascx\"", web.Html);
            Assert.Contains("Label_InGroup\">Ano<", web.Html);
            Assert.Contains("<td>prochazka</td>", web.Html);
            Assert.Contains("return f_showcalendar(", web.Html);

            // Searches column 1 with the text "12x". The module answers with its invalid-value
            // message instead of results.
            web.PostBack("DropDown_Column", "1", "TextBox_Value", "12x", "DropDown_Order", "ASC", "Button_Search", "Hledat");
            Assert.Contains("Id uživatele: neplatná hodnota.", web.Html);

            // Counts the files in the site's mail folder before and after, so sending must add
            // exactly one file.
            int mails = System.IO.Directory.GetFiles("/tmp/frame-mail").Length;
            web.PostBack("Button_Mail", "x");
            Assert.Contains("E-mail byl odeslán.", web.Html);
            Assert.Equal(mails + 1, System.IO.Directory.GetFiles("/tmp/frame-mail").Length);

            web.PostBack("Button_Partner", "x");
            Assert.Equal(302, web.Status);
            Assert.Contains("PgUrl=MimemexCorp/PartnerSearch.ascx&SearchType=P", web.Location);
        }

        [Fact]
        public void HistoryKeepsExampleModuleOpenedFromMenu()
        {
            // The frame's first page starts the session's history; the module then adds itself to it.
            web.Login().Get(Frame + "?IdTab=RCB&PgUrl=TaskTest.ascx");
            web.Get(Frame + "?IdTab=RCB&PgUrl=Example/ExampleModule.ascx&InvokedFromMenu=Yes");
            // The second history link is rendered disabled and carries the module's title.
            Assert.Contains("id=\"ctl00_hl_history_1\" class=\"aspNetDisabled\">Ukázkový modul</a>", web.Html);
        }

        [Fact]
        public void StartInitializesConnector()
        {
            // Any request makes sure the site has started. The log is then opened with
            // FileShare.ReadWrite so the running site can keep writing to it.
            web.Get("/pub/WebFormLogin2.aspx");
            string[] lines;
            using (FileStream log = new FileStream(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../run/frame.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                lines = new StreamReader(log).ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            // The lines the connector writes on a successful init, just before the last start.
            int start = Array.FindLastIndex(lines, l => l.EndsWith("Application started."));
            // Checks the two lines just before the last start line. If no start line exists,
            // FindLastIndex gives -1 and the indexing throws.
            Assert.EndsWith("DapiConnector a DapiClient pro SALEM uspesne inicializovan.", lines[start - 2]);
            Assert.EndsWith("InvocationClient uspesne inicializovan.", lines[start - 1]);
        }
    }
}
