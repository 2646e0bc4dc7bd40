/*
 * Restores and issues forms-authentication state for the web app. On each request,
 * AuthenticationRequest decrypts the forms cookie into a UserIdentity, sets the thread cultures
 * from it and installs a GenericPrincipal as HttpContext.User. The login paths (password or
 * web-service employee) build the same kind of ticket through CreateAuthenticationTicket, packing
 * user settings into its UserData. GetUserAuthName then reads the login name from whichever
 * principal is current: the GenericPrincipal from the ticket, or a WindowsPrincipal from IIS.
 * RedirectFromLoginPage follows ReturnUrl only when IsLocalUrl accepts it.
 */
using System;
using System.Security.Principal;
using cz.belletix.isor.Utils;
using System.Web.Security;
using log4net;
using System.Reflection;
using System.Web;
using cz.belletix.db;
using RM;
using System.Globalization;
using System.Threading;

namespace cz.belletix.isor.Frame
{
    public class Authentication
    {
        /// <summary>
        /// Ticket lifetime in minutes, added to DateTime.Now when the ticket is made, so 600 gives
        /// a ticket that is valid for ten hours after login.
        /// </summary>
        public const int AuthTicketExpiration = 600;
        /// <summary>
        /// Separator placed between the fields packed into the ticket's UserData string.
        /// </summary>
        public const char SplitChar = ',';

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Named logger kept apart from the class logger, used to trace login name lookups and
        /// their failures.
        /// </summary>
        private static readonly ILog loginLog = LogManager.GetLogger("AuthUserLogIn");
        
        /// <summary>
        /// Inicializuj hodnoty IUserProfile
        /// Z cookie provadi decrypt
        /// Pokud je v cookie neco ok vaze se do HttpContext.Current.User a IUserProfile objektu (Current nastavene v HttpContext.Current.User.Identity)
        /// </summary>
        public static void AuthenticationRequest()
        {
            HttpContext ctx = HttpContext.Current;
            string authCookieName = FormsAuthentication.FormsCookieName;
            HttpCookie authCookie = ctx.Request.Cookies[authCookieName];
            // A missing cookie, an undecryptable cookie or a null ticket each return early and
            // leave ctx.User as the pipeline set it, so forms authentication adds no user for this
            // request.
            if (null == authCookie) return;

            FormsAuthenticationTicket authTicket = null;
	        try 
	        {	        
		        authTicket = FormsAuthentication.Decrypt(authCookie.Value);
	        }
	        catch (Exception ex)
	        {
                // Decrypt failures are logged at Info only and are treated like a missing cookie.
                log.Info(ex);
		        return;
	        }
            if (null == authTicket) return;

            UserIdentity userIdentity = new UserIdentity(authTicket);

            // Both the UI culture and the formatting culture follow the user's language for the
            // rest of this request's thread.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(userIdentity.LangCode);
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture;

            // No roles are attached, so the principal only carries the identity built from the
            // ticket.
            ctx.User = new GenericPrincipal(userIdentity, new string[] { });
        }

        // WinAuth read from IIS
        public static bool GetUserAuthName(out string userName)
        {
            userName = string.Empty;

            // A GenericPrincipal here is expected to be the one set from the ticket, so its
            // identity is cast to UserIdentity; a failed cast is caught and yields false with an
            // empty name.
            if (HttpContext.Current.User is GenericPrincipal)
            {
                try
                {
                    userName = ((UserIdentity)HttpContext.Current.User.Identity).AuthName;
                    loginLog.DebugFormat("GetUserAuthName GenericPrincipal {0}", userName);
                    return true;
                }
                catch (Exception ex)
                {
                    log.Info(ex);
                    loginLog.Error(ex);
                    return false;
                }
            }
            else
            {
                //kdyz je uzivatel WindowsPrincipal, je to autentizace pres IIS
                WindowsPrincipal wPr = HttpContext.Current.User as WindowsPrincipal;
                // When the principal is neither type, such as anonymous access, the method returns
                // false and leaves userName empty.
                if (wPr == null)
                {
                    log.Error("WindowsPrincipal is null");
                    return false;
                }

                try
                {
                    userName = ((WindowsIdentity)wPr.Identity).Name;
                    loginLog.DebugFormat("GetUserAuthName WindowsPrincipal {0}", userName);
                    return true;
                }
                catch (Exception ex)
                {
                    log.Info(ex);
                    loginLog.Error(ex);
                    return false;
                }
            }
        }

        public static string GetCurrentUserCutAuthName()
        {
            string cs;

            if (GetUserAuthName(out cs))
            {
                // Keeps the name from the first case-insensitive occurrence of CZA onward, in its
                // original casing: DOM\abCza7 upper-cases to DOM\ABCZA7, IndexOf gives 6, and
                // Substring(6) returns Cza7. Names without it are returned whole.
                if (cs.ToUpper().Contains("CZA"))
                    return cs.Substring(cs.ToUpper().IndexOf("CZA"));
                else
                    return cs;
            }
            // Returns an empty string when no name could be read.
            return string.Empty;
        }

        public static void Logout()
        {
            FormsAuthentication.SignOut();
        }

        /// <summary>
        /// Presmeruje na ReturnUrl, pokud je v pozadavku zadana,
        /// jinak na defaultPage
        /// </summary>
        /// <param name="ctx">HttpContext</param>
        /// <param name="defaultPage">url strana na kterou se pojede bez returnu</param>
        public static void RedirectFromLoginPage(HttpContext ctx, string defaultPage)
        {
            object returnUrl = ctx.Request.Params["ReturnUrl"];
            // ReturnUrl is used only if IsLocalUrl accepts it, otherwise defaultPage; passing
            // false lets the request finish instead of ending it at the redirect.
            ctx.Response.Redirect(returnUrl != null && IsLocalUrl(returnUrl.ToString()) ? returnUrl.ToString() : defaultPage, false);
        }

        private static bool IsLocalUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return false;
            foreach (char c in url)
            {
                if (char.IsControl(c))
                    return false;
            }
            // Rejects prefixes that browsers can treat as pointing at another host, such as
            // //host/path, before the relative-URI check runs.
            if (url.StartsWith("//") || url.StartsWith("/\\") || url.StartsWith("\\"))
                return false;
            Uri uri;
            return Uri.TryCreate(url, UriKind.Relative, out uri);
        }

        public static AuthResult AuthByPassword(DBLib db, string enteredAuthName, string enteredPassword,
            string authName, out HttpCookie authTicket)
        {
            authTicket = null;

            UserDb user;
            // Checks run in order: unknown user, then wrong password, then a user not allowed to
            // log in by password. The result names the first check that failed, and authTicket
            // stays null unless the result is Ok.
            if (!UserDb.GetUserFromName(db, enteredAuthName, out user) || user == null)
                return AuthResult.UserNotFound;

            if (enteredPassword != user.Password)
                return AuthResult.Failed;

            if (!user.AuthByPassword)
                return AuthResult.AuthTypeDenied;

            // The display name is the surname, then the first name, and idUserAdmin is passed as
            // -1.
            authTicket = CreateAuthenticationTicket(user.IdUser,
                  string.Format("{0} {1}", user.SurName, user.FirstName),
                  user.LangCode, user.IdDateFormat, user.IdTimeFormat, user.IdNumberFormat, -1, authName);
            return AuthResult.Ok;
        }

        public static HttpCookie CreateAuthenticationTicket(int idUser,
            string userName, string msLangCode, int idDateFormat, int idTimeFormat, int idNumberFormat, int idUserAdmin, string authName)
        {
            // Fields are joined with SplitChar in a fixed order. For example, user 12, language
            // cs-CZ, formats 1, 2 and 3, admin -1 and auth name jdoe give 12,cs-CZ,1,2,3,-1,jdoe.
            string userData = string.Format("{0}{1}{2}{1}{3}{1}{4}{1}{5}{1}{6}{1}{7}", idUser,
                SplitChar, msLangCode, idDateFormat, idTimeFormat, idNumberFormat, idUserAdmin, authName);

            // The ticket is version 1 and not persistent, is issued now and expires after
            // AuthTicketExpiration minutes; the display name becomes the ticket's Name.
            FormsAuthenticationTicket authTicket =
                    new FormsAuthenticationTicket(1, userName, DateTime.Now, DateTime.Now.AddMinutes(AuthTicketExpiration), false, userData);

            var cookieStr = FormsAuthentication.Encrypt(authTicket);
            // The cookie uses the configured forms cookie name, so AuthenticationRequest finds it
            // on later requests; callers add it to the response themselves.
            return new HttpCookie(FormsAuthentication.FormsCookieName, cookieStr);
        }

        public static bool AuthByWebServiceUserId(DBLib db, NORSATIX.Isor.Common.Services.Employee employee)
        {
            try
            {
                UserDb user = UserDb.GetUserByWsId(db, employee.EmployeeId);

                if (user == null)
                    return false;
                // Users not flagged for automatic login get false and no cookie.
                if (!user.AuthAutomatic)
                    return false;

                HttpCookie authTicket = CreateAuthenticationTicket(user.IdUser,
                    string.Format("{0} {1}", user.SurName, user.FirstName), user.LangCode,
                    user.IdDateFormat, user.IdTimeFormat, user.IdNumberFormat, -1, employee.AuthName);
                HttpContext.Current.Response.Cookies.Add(authTicket);

                // Decrypting the cookie just made yields the same UserIdentity that
                // AuthenticationRequest would build on the next request, so the current request is
                // authenticated at once.
                FormsAuthenticationTicket formsTicket = FormsAuthentication.Decrypt(authTicket.Value);
                UserIdentity userIdentity = new UserIdentity(formsTicket);
  
                Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(userIdentity.LangCode);
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture;

                HttpContext.Current.User = new GenericPrincipal(userIdentity, new string[] { });

                return true;
            }
            catch (Exception ex)
            {
                // Any exception in the lookup, ticket creation or identity setup returns false.
                loginLog.Error(ex);
                log.Info(ex);
                return false;
            }
        }
    }
}
