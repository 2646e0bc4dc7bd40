using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using cz.belletix.db;
using Xunit;

// The HTTP tests change rows the other tests read (maintenance, identity switches): one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A browser for the running site (./site.sh start; FRAME_URL may name another address): keeps
    /// cookies, does not follow redirects by itself, posts forms back with their hidden fields.
    /// </summary>
    public class WebClientHelper : IDisposable
    {
        public static readonly string Base = (Environment.GetEnvironmentVariable("FRAME_URL") ?? "http://127.0.0.1:8089/frame").TrimEnd('/');
        public const string ConnectionString = "Server=127.0.0.1;Port=33061;Database=isor;User ID=isor;Password=isor;";

        public readonly CookieContainer Cookies = new CookieContainer();
        private readonly HttpClient http;
        public HttpResponseMessage Response;
        public string Html = "";

        public WebClientHelper(string userAgent = "Mozilla/5.0 (X11; Linux x86_64) Firefox/128.0")
        {
            http = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false });
            http.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", userAgent);
        }

        public int Status { get { return (int)Response.StatusCode; } }

        public string Location { get { return Response.Headers.Location == null ? null : Response.Headers.Location.OriginalString; } }

        /// <summary>A path under the application ("/pub/…"), a path from the server root ("/frame/…") or a full URL.</summary>
        public Uri Url(string path)
        {
            if (path.StartsWith("http")) return new Uri(path);
            return new Uri(new Uri(Base), path.StartsWith(new Uri(Base).AbsolutePath) ? path : new Uri(Base).AbsolutePath + path);
        }

        public string Send(HttpRequestMessage request)
        {
            Response = http.SendAsync(request).GetAwaiter().GetResult();
            Html = Response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            return Html;
        }

        public string Get(string path, string referer = null)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, Url(path));
            if (referer != null) request.Headers.Referrer = Url(referer);
            return Send(request);
        }

        public string Post(string path, HttpContent content)
        {
            return Send(new HttpRequestMessage(HttpMethod.Post, Url(path)) { Content = content });
        }

        /// <summary>Follows redirects (at most 5) and gives the last page.</summary>
        public string Follow()
        {
            for (int i = 0; i < 5 && Status >= 300 && Status < 400; i++)
                Get(new Uri(Response.RequestMessage.RequestUri, Location).ToString());
            return Html;
        }

        /// <summary>The full name of the form field whose name ends with the given one.</summary>
        public string Name(string nameEnd)
        {
            Match m = Regex.Match(Html, "name=\"([^\"]*" + Regex.Escape(nameEnd) + ")\"");
            Assert.True(m.Success, "no field " + nameEnd);
            return m.Groups[1].Value;
        }

        /// <summary>The value of the input whose name ends with the given one.</summary>
        public string Value(string nameEnd)
        {
            Match m = Regex.Match(Html, "<input[^>]*name=\"[^\"]*" + Regex.Escape(nameEnd) + "\"[^>]*>");
            Assert.True(m.Success, "no input " + nameEnd);
            Match v = Regex.Match(m.Value, "value=\"([^\"]*)\"");
            return v.Success ? WebUtility.HtmlDecode(v.Groups[1].Value) : "";
        }

        /// <summary>Posts the current page back with its hidden fields and the given ones (name ends and values).</summary>
        public string PostBack(params string[] fields)
        {
            List<KeyValuePair<string, string>> form = Regex.Matches(Html, "<input type=\"hidden\" name=\"(__[A-Z]+)\" id=\"__[A-Z]+\" value=\"([^\"]*)\"")
                .Cast<Match>().Select(m => new KeyValuePair<string, string>(m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value))).ToList();
            for (int i = 0; i < fields.Length; i += 2)
                form.Add(new KeyValuePair<string, string>(fields[i].Contains(".") || fields[i].Contains("$") ? fields[i] : Name(fields[i]), fields[i + 1]));
            return Post(Response.RequestMessage.RequestUri.ToString(), new FormUrlEncodedContent(form));
        }

        /// <summary>Signs in by posting user and pass to the login page (query = its query string).</summary>
        public WebClientHelper Login(string user = "novak", string password = "heslo", string query = "")
        {
            Post("/pub/WebFormLogin2.aspx" + query, new FormUrlEncodedContent(new Dictionary<string, string> { { "user", user }, { "pass", password } }));
            Assert.Equal(302, Status);
            return this;
        }

        public static DBLib Db()
        {
            return new DBLib(ConnectionString);
        }

        /// <summary>A maintenance row set by user 1 (Novák Jan).</summary>
        public static void AddMaintenance(DBLib db, int id, string reason, DateTime from, DateTime to)
        {
            ParameterCollection p = new ParameterCollection(db);
            p.AddInt("ID", id);
            p.AddString("R", reason);
            p.AddDateTime("F", from);
            p.AddDateTime("T", to);
            db.ExecuteNonQuery("INSERT INTO RM_MAINTENANCE (IDMAINTENANCE, REASON, IDUSERSETTEDBY, VALIDFROM, VALIDTO) VALUES (@ID, @R, 1, @F, @T)", p);
        }

        public void Dispose()
        {
            http.Dispose();
        }
    }
}
