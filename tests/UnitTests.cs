/*
 * Exercises the frame library's own classes in process, with no site or database. Each test builds
 * its objects fresh and asserts on what they produce: URL parameter strings and copies, parsed
 * client times, identities decoded from tickets, history and navigation trails, search-column
 * lookups and checks, and escaped JavaScript text. One helper reads a private field by reflection
 * to count a stack's entries.
 */
using System;
using System.Web.Security;
using System.Web.UI.WebControls;
using cz.belletix.isor.Frame;
using cz.belletix.isor.Utils;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Rules of the frame's own code that need no running site.
    /// </summary>
    public class UnitTests
    {
        [Fact]
        public void UrlParamStringHasTabPageNonEmptyFieldsAndAddedParameters()
        {
            // FolderTypeCode is null, so it is left out of the string. Fields that are set appear
            // by name, and added parameters come last.
            AppUrlParameters p = new AppUrlParameters { IdTab = "RCB", PgUrl = "accounting/ObjectTypesForm.ascx", FolderTypeCode = null };
            p.AddParameter("type", "a b");
            Assert.Equal("IdTab=RCB&PgUrl=accounting/ObjectTypesForm.ascx&type=a b", p.GetUrlParamString());
            // With encoding, only the values change: '/' becomes %2f and a space becomes '+'.
            Assert.Equal("IdTab=RCB&PgUrl=accounting%2fObjectTypesForm.ascx&type=a+b", p.GetUrlParamString(true));

            // The copy carries the added parameters but is a separate object.
            AppUrlParameters copy = new AppUrlParameters(p) { IdFolderType = "7" };
            // IdFolderType sits among the named fields, before the added "type" parameter.
            Assert.Equal("IdTab=RCB&PgUrl=accounting/ObjectTypesForm.ascx&IdFolderType=7&type=a b", copy.GetUrlParamString());
            // The original still has the default empty IdFolderType, which shows that the copy did
            // not share it.
            Assert.Equal("", p.IdFolderType);
        }

        [Fact]
        public void ClientSubmitTimeIsParsedFromClientTextAndEmptyGivesNull()
        {
            AppUrlParameters p = new AppUrlParameters();
            // The setter takes y/M/d/H/m/s text with no leading zeros, and the getter gives a
            // nullable DateTime. The text also reappears as ClientTime at the end of the URL
            // string.
            p.ClientSubmitTime = "2026/12/3/14/5/9";
            Assert.Equal(new DateTime(2026, 12, 3, 14, 5, 9), (DateTime)p.ClientSubmitTime);
            Assert.EndsWith("&ClientTime=2026/12/3/14/5/9", p.GetUrlParamString());
            p.ClientSubmitTime = "";
            Assert.Null(p.ClientSubmitTime);
            // A non-numeric part throws FormatException instead of leaving an old or null value.
            Assert.Throws<FormatException>(() => p.ClientSubmitTime = "2026/x/3/14/5/9");
        }

        [Fact]
        public void TicketRoundTripGivesIdentity()
        {
            // FormsAuthentication maps its URLs against the application's virtual path.
            AppDomain.CurrentDomain.SetData(".appVPath", "/frame");
            FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(
                Authentication.CreateAuthenticationTicket(42, "Novák Jan", "cs-CZ", 1, 2, 3, -1, "root").Value);
            UserIdentity identity = new UserIdentity(ticket);

            Assert.Equal(42, identity.IdUser);
            Assert.Equal("cs-CZ", identity.LangCode);
            Assert.Equal(3, identity.IdNumberFormat);
            Assert.Equal(-1, identity.IdAdminUser);
            Assert.Equal("root", identity.AuthName);
            Assert.Equal("Novák Jan", identity.DisplayName);
            // The short name is the first letter of the display name's second word followed by its
            // first word.
            Assert.Equal("JNovák", identity.ShortName);
        }

        [Fact]
        public void TicketWithoutAuthNameAndOneWordName()
        {
            // User data is six comma-separated fields with no auth name, so AuthName is null. A
            // one-word name is its own short name.
            UserIdentity identity = new UserIdentity(new FormsAuthenticationTicket(1, "admin", DateTime.Now, DateTime.Now.AddMinutes(1), false, "5,CZ,1,1,1,-1"));
            Assert.Null(identity.AuthName);
            Assert.Equal("admin", identity.ShortName);

            // Only three fields: the constructor indexes past them and throws instead of using
            // defaults.
            Assert.Throws<IndexOutOfRangeException>(() => new UserIdentity(new FormsAuthenticationTicket(1, "x", DateTime.Now, DateTime.Now.AddMinutes(1), false, "5,CZ,1")));
        }

        [Fact]
        public void HistoryAppendsCutsBackAndKeepsFive()
        {
            History h = new History();
            foreach (string id in new[] { "A", "B", "C" })
                h.InsertHItem(id, "");
            // Sets the page parameter of the existing entry B, which stays at index 1.
            h.InsertParamHItem("B", "url-b");
            Assert.Equal("url-b", h.GetHItem(1).pageParam);

            // An existing page cuts the trail back to it.
            h.InsertHItem("B", "");
            Assert.Equal("B", h.GetHItem(1).pageId);
            Assert.Null(h.GetHItem(2));

            // Removes B and everything after it, leaving only A.
            h.RemoveHItemsAt("B");
            Assert.Null(h.GetHItem(1));

            // A plus five new pages would make six, so the oldest entry A drops. The trail runs
            // from "2" to "6" with nothing at index 5.
            foreach (string id in new[] { "2", "3", "4", "5", "6" })
                h.InsertHItem(id, "");
            Assert.Equal("2", h.GetHItem(0).pageId);
            Assert.Equal("6", h.GetHItem(4).pageId);
            Assert.Null(h.GetHItem(5));
        }

        [Fact]
        public void NavigationStackReplacesTopOnlyForSamePage()
        {
            NavigationStack ns = new NavigationStack();
            Assert.True(ns.IsEmpty);
            ns.PushOrSetTopUrl(new AppUrlParameters { PgUrl = "A.ascx" });
            // Same PgUrl as the top, so the top is replaced even though IdTab differs, and the
            // count stays 1.
            ns.PushOrSetTopUrl(new AppUrlParameters { PgUrl = "A.ascx", IdTab = "RCB" });
            Assert.Equal(1, Count(ns));
            ns.PushOrSetTopUrl(new AppUrlParameters { PgUrl = "B.ascx" });
            Assert.Equal("B.ascx", ns.GetTopPgUrl());

            // With params the top is replaced only when the parameters match too.
            AppUrlParameters b2 = new AppUrlParameters { PgUrl = "B.ascx" };
            b2.AddParameter("id", "2");
            // The top B has no parameters, so this pushes a third entry. The copy has matching
            // parameters and only replaces it, keeping three.
            ns.PushOrSetTopUrlWithParams(b2);
            ns.PushOrSetTopUrlWithParams(new AppUrlParameters(b2));
            Assert.Equal(3, Count(ns));

            ns.Clear();
            Assert.Null(ns.GetTopPgUrl());
        }

        private static int Count(NavigationStack ns)
        {
            // Reads the private "stack" field as an ICollection. Renaming that field breaks this
            // helper.
            return ((System.Collections.ICollection)typeof(NavigationStack)
                .GetField("stack", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ns)).Count;
        }

        [Fact]
        public void SearchedColumnsComboValuesAndChecks()
        {
            SearchedColumns cols = new SearchedColumns();
            cols.AddColumn("NAME", "PartSearch_Name", Format.TypeText, true);
            cols.AddColumn("AMOUNT", "PartSearch_Amount", Format.TypeNumber, false);

            DropDownList cb = new DropDownList();
            // With true, an empty first item comes before the columns. Column values are their
            // positions as text: "0", "1".
            cols.FillColumnCombo(cb, true);
            Assert.Equal(new[] { "", "0", "1" }, new[] { cb.Items[0].Value, cb.Items[1].Value, cb.Items[2].Value });
            Assert.Equal("1", cols.GetValFromName("AMOUNT"));
            Assert.Equal("", cols.GetValFromName("NONE"));
            Assert.Null(cols.GetColumn(""));
            Assert.Equal("AMOUNT", cols.GetColumn("1").Name);

            string err = "";
            string val = "12x";
            // AMOUNT is a number column added with false. Both the bad value "12x" and the
            // ascending order add a message to err.
            cols.GetColumn("1").CheckAndNormData(SearchedColumns.OrderAsc, ref val, ref err);
            Assert.Contains(Resource.GetString("PartSearch_InvalidValue"), err);
            Assert.Contains(Resource.GetString("PartSearch_CannotSort"), err);

            err = "";
            val = "*";
            // "*" with no order passes the number check and adds no error.
            cols.GetColumn("1").CheckAndNormData(SearchedColumns.OrderNone, ref val, ref err);
            Assert.Equal("", err);
        }

        [Fact]
        public void JsEscapingKeepsStringLiteralIntact()
        {
            // Backslashes are doubled, the single quote is escaped, and CR LF become \r\n, so the
            // text fits inside a quoted script literal.
            Assert.Equal(@"a\\b\'c\r\nd", Util.ConvertStringForJS("a\\b'c\r\nd"));
            Assert.Equal("", Util.ConvertStringForJS(null));
        }
    }
}
