namespace cz.belletix.isor.Frame {
	using System;
	using System.Web;
	using System.Web.Security;
    using Utils;
	public class Logout : BasePage
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// -1 means no admin is behind this session. Otherwise the admin impersonated another
			// user, and logout returns to the admin account instead of ending the session.
			if (UserIdentity.Current.IdAdminUser != -1) //našel jsem id jiného uživatele než systémového ? můžu se vrátit zpátky
			{
                // Read before RevertUserIdentity runs, since that call still gets the current
                // identity's values.
                int admId = UserIdentity.Current.IdAdminUser;
				//vrátit se z impersonification na admin ucet
				UserIdentity.RevertUserIdentity(Db.GetConnectionDB(), admId, UserIdentity.Current.IdUser, UserIdentity.Current.ShortName);

				//dohledat admin ucet a nastavit do cookie identity
				System.Data.DataRow dr = UserIdentity.GetUser(Db.GetConnectionDB(), admId );		

				//vytvorit autenticaci token
				HttpCookie rcookie = ( Authentication.CreateAuthenticationTicket(admId, 
					dr["SurName"].ToString() + " " + dr["FirstName"].ToString(), 
					UserIdentity.Current.LangCode, 
					Convert.ToInt32(dr["IdDateFormat"]), 
					Convert.ToInt32(dr["IdTimeFormat"]), 
					Convert.ToInt32(dr["IdNumberFormat"]), 
					-1, 
					UserIdentity.Current.AuthName
					));
				Authentication.Logout();
                // An expiry in the past makes the browser drop the HeaderInfo cookie.
                Response.Cookies["HeaderInfo"].Expires = DateTime.Now.AddDays(-1);
				HttpContext.Current.Response.Cookies.Add(rcookie);		
				// The ticket just built is decrypted so the rest of this request runs with the
				// admin identity and language, not the impersonated user's.
				FormsAuthenticationTicket authTicket = System.Web.Security.FormsAuthentication.Decrypt( rcookie.Value ) ;
				UserIdentity ident = new UserIdentity(authTicket);
				System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture(ident.LangCode);

				System.Threading.Thread.CurrentThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
				//vytvorit principal 
				HttpContext hctx = HttpContext.Current;
				hctx.User = new System.Security.Principal.GenericPrincipal(
					(System.Security.Principal.IIdentity) ident, new string[0]);
				// With false the response is not ended here, so the principal set above stays in
				// place.
				Response.Redirect(MainFrame.PgUrl, false);

			}
			else 
			{
                Authentication.Logout();
                Response.Cookies["HeaderInfo"].Expires = DateTime.Now.AddDays(-1);
                // The logged-in session entry is removed only on a full logout, not when returning
                // to the admin account.
                Utils.Util.RemoveSessionLoggedUser(HttpContext.Current.ApplicationInstance.Application, HttpContext.Current.Session.SessionID);
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{

		}
		#endregion
	}
}
