/*
 * Handles login by user name and password. On first load it runs a maintenance check and sets
 * localized validator messages. A request whose posted form carries "user" and "pass" fields is
 * logged in immediately, without a click. The login handler authenticates against the database; on
 * Ok it adds the ticket cookie and redirects to the main frame. Any other result shows a localized
 * alert.
 */
using cz.belletix.isor.Utils;

namespace cz.belletix.isor.Frame
{
    using System;
    using System.Resources;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using log4net;

    public class WebFormLogin2 : BasePage
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType); 
        protected System.Web.UI.HtmlControls.HtmlForm Login;
        protected System.Web.UI.HtmlControls.HtmlInputText EditUserName;
        protected System.Web.UI.WebControls.RequiredFieldValidator ValidatorUserName;
        protected System.Web.UI.HtmlControls.HtmlInputPassword EditPassword;
        protected System.Web.UI.WebControls.RequiredFieldValidator ValidatorPassword;
        protected System.Web.UI.WebControls.ImageButton ButtonLogin;
        protected System.Web.UI.WebControls.ValidationSummary ValidationSummary;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            MaintenanceDb md = new MaintenanceDb();
            md.ShowMaintenance(Db.GetConnectionDB(), "Upgrade.aspx");

            ValidatorUserName.ErrorMessage = GetString("Login2_EmptyUserName");
            ValidatorPassword.ErrorMessage = GetString("Login2_EmptyPassword");

            // A post from another page is not a postback of this form, so it is detected by the
            // posted user/pass fields. The fields are copied into the inputs because the handler
            // reads them from there.
            if (!IsPostBack && Request.Form["user"] != null && Request.Form["pass"] != null)
            {
                EditUserName.Value = Request.Form["user"];
                EditPassword.Value = Request.Form["pass"];
                // Null arguments are fine here, because the handler uses neither sender nor e.
                ButtonLogin_Click(null, null);
            }


        }

        protected void ButtonLogin_Click(object sender, ImageClickEventArgs e)
        {
            string userAuthName = string.Empty;
            Authentication.GetUserAuthName(out userAuthName);

            HttpCookie authCookie;
            // authCookie is added to the response only when the result is Ok.
            AuthResult result = Authentication.AuthByPassword(Db.GetConnectionDB(), EditUserName.Value, EditPassword.Value, userAuthName, out authCookie);
            string errorMessage = "";
            switch (result)
            {
                case AuthResult.Ok:
                    // The cookie must be added before the redirect so the response carries the
                    // ticket.
                    Response.Cookies.Add(authCookie);
                    Authentication.RedirectFromLoginPage(Context, MainFrame.PgUrl);
                    break;
                case AuthResult.UserNotFound:
                    errorMessage = GetString("Login_UserNotFound");
                    break;
                case AuthResult.AuthTypeDenied:
                    errorMessage = GetString("Login_AuthTypeDenied");
                    break;
                // Only the Failed case is written to the log.
                case AuthResult.Failed:
                    errorMessage = GetString("Login_ErrLogin");
                    log.Error(errorMessage);
                    break;
            }
            // The message is still empty after Ok, and after any value not listed in the switch,
            // so no alert appears in those cases.
            if (errorMessage.Length > 0)
                Alert(errorMessage);
        }
    }
}
