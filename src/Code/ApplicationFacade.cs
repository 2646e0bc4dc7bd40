/*
 * Thin facade exposing mail, user-group and URL helpers, each built on the shared Db connection or
 * on the current UserIdentity.
 */
using RM;
using NORSATIX.Isor.Common.Services;
using System;
using cz.belletix.isor.Utils;
using System.Data;
using System.Collections.Generic;

namespace cz.belletix.isor.Frame.Code
{
    public class ApplicationFacade
    {
        public bool SendEmail(string subject, string message, long userId, out Exception exception)
        {
            return Mail.SendEmail(Db.GetConnectionDB(), subject, message, userId, out exception);
        }

        public bool IsCurrentUserInGroup(string userGroupCode)
        {
            return UserDb.IsCurrentInGroup(UserIdentity.Current, userGroupCode);
        }

        public DataSet GetUsersForUserGroup(string userGroupCode)
        {
            return UserDb.GetUsersForUserGroup(UserIdentity.Current, userGroupCode);
        }

        /// <summary>
        /// Builds MainFrame.PgUrl, then a question mark, then the parameter string made from idTab,
        /// pgUrl and any extra pairs. urlEncode is passed through to GetUrlParamString.
        /// </summary>
        public string GetUrl(string idTab, string pgUrl, bool urlEncode = false, Dictionary<string, string> parameters = null)
        {
            AppUrlParameters aup = new AppUrlParameters { IdTab = idTab, PgUrl = pgUrl };
            if (parameters != null)
            {
                foreach (var kv in parameters)
                    aup.AddParameter(kv.Key, kv.Value);
            }

            return string.Format("{0}{1}{2}", MainFrame.PgUrl, '?', aup.GetUrlParamString(urlEncode));
        }
    }
}
