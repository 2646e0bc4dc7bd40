/*
 * Logs a user in automatically from the authentication name found by
 * Authentication.GetUserAuthName. No password form is involved. Unsupported browsers are
 * redirected before any login work. LogInUser looks up the employee by that name and authenticates
 * by the employee's ID. Failures are logged, and they are alerted only when a page is passed in.
 * Page_Load then redirects to the main frame only if the current identity has become a
 * UserIdentity.
 */
namespace cz.belletix.isor.Frame
{
    using System;
    using System.Resources;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.Caching;

    using NORSATIX.Isor.Common.Services;
    using cz.belletix.isor.Utils;

    using log4net;

    public class WebFormLoginAut : BasePage
    {
        private static readonly ILog loginLog = LogManager.GetLogger("AuthUserLogIn");
        protected System.Web.UI.HtmlControls.HtmlForm Login;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (!Utils.Util.IsSupportedBrowser())
            {
                // Passing false does not end the response, so the return is what stops the rest of
                // the load.
                Response.Redirect("RequiredBrowser.aspx", false);
                return;
            }
                
            MaintenanceDb md = new MaintenanceDb();
            md.ShowMaintenance(Db.GetConnectionDB(), "Upgrade.aspx");

            LogInUser(this);
            if (Context.User.Identity is UserIdentity)
                Authentication.RedirectFromLoginPage(Context, MainFrame.PgUrl);
        }

        /// <summary>
        /// For callers without a page, failures are only logged.
        /// </summary>
        public static void LogInUser()
        {
            LogInUser(null);
        }

        public static void LogInUser(Page pg)
        {
            string ppApiUserAuthName;

            if (!Authentication.GetUserAuthName(out ppApiUserAuthName))
            {
                loginLog.Error(GetString("AutLogin_UserIdentityError"));
                if (pg != null) Utils.Util.Alert(pg, GetString("AutLogin_UserIdentityError"));
            }
            else
            {
                loginLog.DebugFormat("LogInUser UserAuthName '{0}'", ppApiUserAuthName);

                UserComm adu = new UserComm();
                Employee employee = adu.GetUser(ppApiUserAuthName);

                loginLog.DebugFormat("LogInUser Employee.EmployeeId '{0}' '{1}'", employee.EmployeeId, ppApiUserAuthName);

                if (!Authentication.AuthByWebServiceUserId(Db.GetConnectionDB(), employee))
                {
                    loginLog.Error(GetString("AutLogin_UserNotFoundInISOR") + ppApiUserAuthName.Replace(@"\", @"\\"));
                    if (pg != null) Utils.Util.Alert(pg, GetString("AutLogin_UserNotFoundInISOR") + ppApiUserAuthName.Replace(@"\", @"\\"));
                }

                loginLog.DebugFormat("LogInUser OK '{0}'", ppApiUserAuthName);

            }
        }

    }
}
