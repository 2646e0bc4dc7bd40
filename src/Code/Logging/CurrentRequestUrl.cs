namespace cz.belletix.isor.Frame.Code.Logging
{
    using System;
    using System.Web;
    using System.Security.Principal;

    /// <summary>
    /// Gets the current request URL.
    /// </summary>
    public class CurrentRequestUrl
    {
        /// <summary>
        /// Gets the URL of the current HTTP request.
        /// </summary>
        /// <returns>URL of the current HTTP request.</returns>
        public override string ToString()
        {
            // log4net calls ToString each time an event is rendered, so the value follows the
            // request on the logging thread. Outside a request it returns an empty string.
            HttpContext context = HttpContext.Current;

            if (context != null && context.Request != null && context.Request.Url != null)
            {
                return context.Request.Url.ToString();
            }
            else
            {
                return String.Empty;
            }
        }
    }

    /// <summary>
    /// Gets the current request host.
    /// </summary>
    public class CurrentRequestHost
    {
        /// <summary>
        /// Gets the host address of the current HTTP request.
        /// </summary>
        /// <returns>Host address of the current HTTP request.</returns>
        public override string ToString()
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
            {
                return String.Empty;
            }
            else if (context.Request != null)
            {
                // UserHostAddress is the client address as the server sees it.
                return context.Request.UserHostAddress;
            }
            else
            {
                return String.Empty;
            }
        }
    }

    /// <summary>
    /// Gets the current request user.
    /// </summary>
    public class CurrentRequestUser
    {
        /// <summary>
        /// Gets the user name for the current HTTP request.
        /// </summary>
        /// <returns>User name for the current HTTP request.</returns>
        public override string ToString()
        {
            HttpContext context = HttpContext.Current;

            if (context == null)
            {
                return String.Empty;
            }
            else if (context.User == null)
            {
                return String.Empty;
            }
            else
            {
                // A name is logged only when a GenericPrincipal carries a UserIdentity. Any other
                // principal or identity logs an empty user.
                GenericPrincipal principal = System.Web.HttpContext.Current.User as GenericPrincipal;
                if (principal == null)
                {
                    return String.Empty;
                }
                else 
                {
                    UserIdentity identity = System.Web.HttpContext.Current.User.Identity as UserIdentity;
                    if (identity == null)
                    {
                        return String.Empty;
                    }
                    else
                    {
                        // DisplayName reads the database when IdAdminUser is not -1, so rendering
                        // a log line can itself run a query.
                        return identity.DisplayName;
                    }
                }
            }
        }
    }

}
