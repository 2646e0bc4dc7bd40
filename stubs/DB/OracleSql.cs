// Part of the stand-in for the maker's DB library cz.belletix.db: turns the Oracle forms that
// MariaDB 10.11 lacks even in Oracle mode into MariaDB's before a command runs:
//   TO_CHAR(x, 'fm...')                      -> DATE_FORMAT(x, '...')
//   SELECT ... LEVEL ... FROM src a CONNECT BY PRIOR p = c START WITH cond
//                                            -> WITH RECURSIVE ... (LEVEL counted from 1)
//   WHERE x = a.col(+) over a FROM list      -> CROSS JOIN ... LEFT JOIN a ON (x = a.col)
// Nested parentheses (subqueries) are converted first, then each query block by itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace cz.belletix.db
{
    internal static class OracleSql
    {
        private const RegexOptions Opt = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        private static readonly string[] ClauseOrder =
            { "SELECT", "FROM", "WHERE", "START WITH", "CONNECT BY", "GROUP BY", "HAVING", "ORDER BY" };

        public static string ToMariaDb(string sql)
        {
            StringBuilder sb = new StringBuilder();
            int i = 0;
            while (i < sql.Length)
            {
                if (sql[i] == '\'')
                {
                    int end = EndOfString(sql, i);
                    sb.Append(sql, i, end - i);
                    i = end;
                }
                else if (sql[i] == '(')
                {
                    int close = MatchParen(sql, i);
                    sb.Append('(').Append(ToMariaDb(sql.Substring(i + 1, close - i - 1))).Append(')');
                    i = close + 1;
                }
                else
                {
                    sb.Append(sql[i]);
                    i++;
                }
            }
            return ConvertOuterJoins(ConvertConnectBy(ConvertToChar(sb.ToString())));
        }

        #region TO_CHAR

        private static string ConvertToChar(string s)
        {
            foreach (Match m in TopMatches(s, @"\bTO_CHAR\s*\(").AsEnumerable().Reverse())
            {
                int open = m.Index + m.Length - 1;
                int close = MatchParen(s, open);
                List<string> args = SplitTop(s.Substring(open + 1, close - open - 1), ",");
                Match fmt = args.Count == 2 ? Regex.Match(args[1].Trim(), @"^'fm([^']*)'$", Opt) : Match.Empty;
                if (!fmt.Success)
                    continue;

                string dateFormat = string.Format("DATE_FORMAT({0}, '{1}')", args[0].Trim(), DateFormat(fmt.Groups[1].Value));
                s = s.Substring(0, m.Index) + dateFormat + s.Substring(close + 1);
            }
            return s;
        }

        // Oracle format (after fm, so day, month and hour without leading zeros) -> DATE_FORMAT format.
        private static string DateFormat(string oracle)
        {
            Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "YYYY", "%Y" }, { "YY", "%y" }, { "MONTH", "%M" }, { "MON", "%b" }, { "MM", "%c" },
                { "DAY", "%W" }, { "DY", "%a" }, { "DD", "%e" }, { "HH24", "%k" }, { "HH12", "%l" },
                { "HH", "%l" }, { "MI", "%i" }, { "SS", "%s" }, { "%", "%%" }
            };
            return Regex.Replace(oracle, @"YYYY|YY|MONTH|MON|MM|DAY|DY|DD|HH24|HH12|HH|MI|SS|%",
                m => map[m.Value], RegexOptions.IgnoreCase);
        }

        #endregion

        #region CONNECT BY

        private static string ConvertConnectBy(string s)
        {
            Dictionary<string, string> c = Clauses(s);
            if (c == null || !c.ContainsKey("CONNECT BY"))
                return s;

            Match src = Regex.Match(c["FROM"].Trim(), @"^(\(.*\)|[\w.]+)\s*(\w*)$", Opt);
            if (!src.Success)
                throw new NotSupportedException("CONNECT BY: unsupported FROM: " + c["FROM"]);
            string source = src.Groups[1].Value;
            string alias = src.Groups[2].Value.Length > 0 ? src.Groups[2].Value
                : source.StartsWith("(") ? "cb_src" : source.Split('.').Last();

            // PRIOR oznacuje sloupec rodice (radek z predchozi urovne), druha strana je potomek.
            List<string> join = new List<string>();
            foreach (string term in SplitTop(c["CONNECT BY"], @"\bAND\b"))
            {
                Match t = Regex.Match(term.Trim(), @"^(PRIOR\s+)?(?:\w+\.)?(\w+)\s*=\s*(PRIOR\s+)?(?:\w+\.)?(\w+)$", Opt);
                if (!t.Success || t.Groups[1].Success == t.Groups[3].Success)
                    throw new NotSupportedException("CONNECT BY: unsupported condition: " + term);
                join.Add(string.Format("cb_prior.{0} = {2}.{1}",
                    t.Groups[1].Success ? t.Groups[2].Value : t.Groups[4].Value,
                    t.Groups[1].Success ? t.Groups[4].Value : t.Groups[2].Value, alias));
            }

            string start = c.ContainsKey("START WITH") ? " WHERE " + c["START WITH"] : "";
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("WITH RECURSIVE cb_tree AS (SELECT 1 AS cb_level, {0}.* FROM {1} {0}{2} ", alias, source, start);
            sb.AppendFormat("UNION ALL SELECT cb_prior.cb_level + 1, {0}.* FROM {1} {0} JOIN cb_tree cb_prior ON {2}) ",
                alias, source, string.Join(" AND ", join));

            c.Remove("START WITH");
            c.Remove("CONNECT BY");
            c["FROM"] = " cb_tree " + alias + " ";
            foreach (string key in new[] { "SELECT", "WHERE", "ORDER BY" }.Where(c.ContainsKey).ToList())
                c[key] = Regex.Replace(c[key], @"\bLEVEL\b", "cb_level", RegexOptions.IgnoreCase);

            return sb.Append(Build(c)).ToString();
        }

        #endregion

        #region (+)

        private static string ConvertOuterJoins(string s)
        {
            Dictionary<string, string> c = Clauses(s);
            if (c == null || !c.ContainsKey("WHERE") || !c["WHERE"].Contains("(+)"))
                return s;

            List<string> items = SplitTop(c["FROM"], ",").Select(x => x.Trim()).ToList();
            if (items.Any(x => TopMatches(x, @"\bJOIN\b").Count > 0))
                return s;

            // Podminky s (+) patri do ON tabulky, jejiz alias nese (+).
            Dictionary<string, List<string>> on = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            List<string> where = new List<string>();
            foreach (string term in SplitTop(c["WHERE"], @"\bAND\b"))
            {
                Match outer = Regex.Match(term, @"(\w+)\.\w+\s*\(\+\)");
                if (!outer.Success)
                {
                    where.Add(term.Trim());
                    continue;
                }
                string alias = outer.Groups[1].Value;
                if (!on.ContainsKey(alias))
                    on[alias] = new List<string>();
                on[alias].Add(Regex.Replace(term, @"\s*\(\+\)", "").Trim());
            }

            Func<string, string> aliasOf = item => Regex.Match(item, @"(\w+)\s*$").Groups[1].Value;
            StringBuilder from = new StringBuilder(" ");
            from.Append(string.Join(" CROSS JOIN ", items.Where(x => !on.ContainsKey(aliasOf(x)))));
            foreach (string item in items.Where(x => on.ContainsKey(aliasOf(x))))
                from.AppendFormat(" LEFT JOIN {0} ON ({1})", item, string.Join(" AND ", on[aliasOf(item)]));
            c["FROM"] = from.Append(' ').ToString();

            if (where.Count > 0)
                c["WHERE"] = " " + string.Join(" AND ", where) + " ";
            else
                c.Remove("WHERE");
            return Build(c);
        }

        #endregion

        #region Scanning

        // Klauzule jednoho SELECTu (bez UNION apod.) podle klicovych slov mimo zavorky; null, kdyz to neni SELECT.
        private static Dictionary<string, string> Clauses(string s)
        {
            if (!Regex.IsMatch(s, @"^\s*SELECT\b", Opt) || TopMatches(s, @"\b(UNION|INTERSECT|MINUS|EXCEPT)\b").Count > 0)
                return null;

            Dictionary<string, string> c = new Dictionary<string, string>();
            List<Match> keys = TopMatches(s, @"\b(SELECT|FROM|WHERE|START\s+WITH|CONNECT\s+BY|GROUP\s+BY|HAVING|ORDER\s+BY)\b");
            List<Match> found = new List<Match>();
            foreach (Match m in keys)
            {
                string key = Regex.Replace(m.Value.ToUpperInvariant(), @"\s+", " ");
                if (c.ContainsKey(key))
                    return null;
                c[key] = null;
                found.Add(m);
            }
            for (int i = 0; i < found.Count; i++)
            {
                int from = found[i].Index + found[i].Length;
                int to = i + 1 < found.Count ? found[i + 1].Index : s.Length;
                c[Regex.Replace(found[i].Value.ToUpperInvariant(), @"\s+", " ")] = s.Substring(from, to - from);
            }
            return c.ContainsKey("FROM") ? c : null;
        }

        private static string Build(Dictionary<string, string> c)
        {
            return string.Concat(ClauseOrder.Where(c.ContainsKey).Select(k => k + c[k]));
        }

        // Casti textu oddelene separatorem mimo zavorky a retezce; AND za BETWEEN nedeli.
        private static List<string> SplitTop(string s, string separator)
        {
            List<string> parts = new List<string>();
            int last = 0;
            bool between = false;
            foreach (Match m in TopMatches(s, @"\bBETWEEN\b|" + separator))
            {
                if (m.Value.Equals("BETWEEN", StringComparison.OrdinalIgnoreCase))
                {
                    between = true;
                    continue;
                }
                if (between && m.Value.Equals("AND", StringComparison.OrdinalIgnoreCase))
                {
                    between = false;
                    continue;
                }
                parts.Add(s.Substring(last, m.Index - last));
                last = m.Index + m.Length;
            }
            parts.Add(s.Substring(last));
            return parts;
        }

        private static List<Match> TopMatches(string s, string pattern)
        {
            bool[] top = new bool[s.Length];
            int depth = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\'')
                {
                    i = EndOfString(s, i) - 1;
                    continue;
                }
                if (s[i] == ')')
                    depth--;
                top[i] = depth == 0;
                if (s[i] == '(')
                    depth++;
            }
            return Regex.Matches(s, pattern, RegexOptions.IgnoreCase).Cast<Match>().Where(m => top[m.Index]).ToList();
        }

        private static int EndOfString(string s, int quote)
        {
            int i = quote + 1;
            while (i < s.Length)
            {
                if (s[i] != '\'')
                    i++;
                else if (i + 1 < s.Length && s[i + 1] == '\'')
                    i += 2;
                else
                    return i + 1;
            }
            return s.Length;
        }

        private static int MatchParen(string s, int open)
        {
            int depth = 0;
            for (int i = open; i < s.Length; i++)
            {
                if (s[i] == '\'')
                    i = EndOfString(s, i) - 1;
                else if (s[i] == '(')
                    depth++;
                else if (s[i] == ')' && --depth == 0)
                    return i;
            }
            throw new ArgumentException("Unbalanced parentheses in SQL: " + s);
        }

        #endregion
    }
}
