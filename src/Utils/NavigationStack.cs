/*
 * Keeps a per-session stack of AppUrlParameters for returning to earlier pages. GetNS fetches the
 * stack from session state, creating and storing it on first use. The push methods either replace
 * the top entry or add a new one, depending on how closely the new parameters match the top.
 * Entries are stored by reference, so changing an object after it is pushed also changes the
 * stack.
 */
using System.Collections.Generic;
using System.Web;
using cz.belletix.isor.Frame;

namespace cz.belletix.isor.Utils
{
    /// <summary>
    /// Zasobnik naposledy zobrazenych stranek v session (pro tlacitko "zpet").
    /// </summary>
    public class NavigationStack
    {
        public const string KEY_NAVIGATIONSTACK = "NavigationStack";

        private readonly List<AppUrlParameters> stack = new List<AppUrlParameters>();

        public static NavigationStack GetNS()
        {
            NavigationStack ns = HttpContext.Current.Session[KEY_NAVIGATIONSTACK] as NavigationStack;
            if (ns == null)
            {
                ns = new NavigationStack();
                HttpContext.Current.Session[KEY_NAVIGATIONSTACK] = ns;
            }
            return ns;
        }

        public bool IsEmpty
        {
            get { return stack.Count == 0; }
        }

        public void Clear()
        {
            stack.Clear();
        }

        public string GetTopPgUrl()
        {
            // Top indexes the last element and would throw on an empty stack, hence the IsEmpty
            // check here and in the push methods.
            return IsEmpty ? null : Top.PgUrl;
        }

        public string GetTopFullUrl()
        {
            // Builds the main frame URL followed by the top entry's parameters, which are not
            // URL-encoded.
            return IsEmpty ? null : MainFrame.PgUrl + "?" + Top.GetUrlParamString();
        }

        /// <summary>
        /// Nahradi vrchol se stejnou strankou, jinak vlozi novy.
        /// </summary>
        public void PushOrSetTopUrl(AppUrlParameters p)
        {
            // Example: with a top PgUrl of "A.ascx", pushing parameters with the same PgUrl but a
            // different IdTab replaces the top; pushing "B.ascx" adds a new entry.
            PushOrSetTop(p, !IsEmpty && Top.PgUrl == p.PgUrl);
        }

        /// <summary>
        /// Nahradi vrchol jen pri stejne strance i parametrech, jinak vlozi novy.
        /// </summary>
        public void PushOrSetTopUrlWithParams(AppUrlParameters p)
        {
            // Compares the whole rendered parameter strings, so differing free parameters, or the
            // same parameters in a different order, count as different and cause a push.
            PushOrSetTop(p, !IsEmpty && Top.PgUrl == p.PgUrl && Top.GetUrlParamString() == p.GetUrlParamString());
        }

        private AppUrlParameters Top
        {
            get { return stack[stack.Count - 1]; }
        }

        private void PushOrSetTop(AppUrlParameters p, bool replace)
        {
            if (replace)
                stack[stack.Count - 1] = p;
            else
                stack.Add(p);
        }
    }
}
