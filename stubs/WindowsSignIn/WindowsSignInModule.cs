// Stand-in for IIS's Windows authentication, which can't be had under Mono: requests for
// pub/WebFormLoginAut.aspx get a WindowsPrincipal of the account the server runs as.
// Registered in web.config.
using System;
using System.Security.Principal;
using System.Web;

namespace WindowsSignIn
{
    public class WindowsSignInModule : IHttpModule
    {
        public const string AutomaticLoginPage = "/pub/WebFormLoginAut.aspx";

        public void Init(HttpApplication app)
        {
            app.AuthenticateRequest += (sender, e) =>
            {
                HttpContext ctx = ((HttpApplication)sender).Context;
                if (ctx.Request.Path.EndsWith(AutomaticLoginPage, StringComparison.OrdinalIgnoreCase))
                    ctx.User = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            };
        }

        public void Dispose()
        {
        }
    }
}
