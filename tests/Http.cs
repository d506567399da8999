/*
 * Shared helpers for the integration tests. Site holds the fixed local addresses of the running
 * web apps, finds the repository root and builds unique names, so data a test writes doesn't
 * collide with earlier runs. Browser drives pages over one cookie-keeping HttpClient and records
 * the status, content type, final URL and body of the last response. Post then works from that
 * last page, so each Post must follow a Get or another Post on the same Browser. The assembly
 * attribute makes tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The started program's addresses, as scripts/start.sh prints them.</summary>
    public static class Site
    {
        public const string Carnet = "http://127.0.0.1:8081/";
        public const string LocalTweet = "http://127.0.0.1:8082/";
        public const string Solnevel = "http://127.0.0.1:8083/";
        public const string RssAggregator = "http://127.0.0.1:8084/";

        /// <summary>
        /// Walks up from the test output folder to the first folder holding Enterprise.slnx. If no
        /// ancestor holds it, GetDirectoryName finally returns null and Path.Combine throws instead
        /// of returning.
        /// </summary>
        public static string Root
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "Enterprise.slnx")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        /// <summary>
        /// The "N" format has no hyphens, so this appends the first 8 hex digits of a new GUID, for
        /// example "Ville" becomes "Ville" followed by 8 hex characters.
        /// </summary>
        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
    }

    /// <summary>A browser for WebForms pages: keeps cookies and posts a page back with its hidden fields.</summary>
    public class Browser
    {
        /// <summary>
        /// One handler with its own CookieContainer per Browser, so cookies set by one response are
        /// sent on that Browser's later requests and never shared between Browser instances.
        /// </summary>
        private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        public string Html { get; private set; }
        public Uri Url { get; private set; }
        public HttpStatusCode Status { get; private set; }
        public string ContentType { get; private set; }

        public Browser(string userAgent = "Mozilla/5.0 (X11; Linux x86_64) Firefox/120.0")
        {
            client.DefaultRequestHeaders.UserAgent.ParseAdd(userAgent);
        }

        public string Get(string url)
        {
            // Blocks on the task. The default handler follows redirects, so Read records the final
            // address in Url.
            return Read(client.GetAsync(url).Result);
        }

        public string Send(HttpMethod method, string url, IDictionary<string, string> headers = null)
        {
            // The empty StringContent gives every request a zero-length body, even a POST whose
            // parameters are all in the query string.
            var request = new HttpRequestMessage(method, url) { Content = new StringContent("") };
            foreach (var header in headers ?? new Dictionary<string, string>())
                request.Headers.Add(header.Key, header.Value);
            return Read(client.SendAsync(request).Result);
        }

        /// <summary>Posts the current page's form: its hidden fields, the given ones, and the event target if any.</summary>
        public string Post(string eventTarget, params string[] nameValues)
        {
            var fields = new Dictionary<string, string>();
            // Only input tags whose first attribute is type="hidden" are picked up. A missing
            // value gives an empty string. Values are HTML-decoded here because
            // FormUrlEncodedContent encodes them again.
            foreach (Match input in Regex.Matches(Html, "<input type=\"hidden\"[^>]*>"))
            {
                string name = Regex.Match(input.Value, "name=\"([^\"]*)\"").Groups[1].Value;
                fields[name] = WebUtility.HtmlDecode(Regex.Match(input.Value, "value=\"([^\"]*)\"").Groups[1].Value);
            }
            // WebForms reads __EVENTTARGET to know which control raised the postback. Passing null
            // leaves whatever hidden value the page held.
            if (eventTarget != null)
                fields["__EVENTTARGET"] = eventTarget;
            // nameValues alternates name and value, and given fields overwrite hidden ones of the
            // same name. An odd count throws IndexOutOfRangeException.
            for (int i = 0; i < nameValues.Length; i += 2)
                fields[nameValues[i]] = nameValues[i + 1];
            // The action comes from the first form tag, decoded (for example &amp; becomes &) and
            // resolved against the page's own Url. With no form, action is empty and the post goes
            // back to the current Url.
            string action = WebUtility.HtmlDecode(Regex.Match(Html, "<form [^>]*action=\"([^\"]*)\"").Groups[1].Value);
            return Read(client.PostAsync(new Uri(Url, action), new FormUrlEncodedContent(fields)).Result);
        }

        /// <summary>
        /// Every request method ends here, so Status, ContentType, Url and Html always describe the
        /// latest response. No status is treated as an error, so a 404 or 500 is recorded rather
        /// than thrown.
        /// </summary>
        private string Read(HttpResponseMessage response)
        {
            Status = response.StatusCode;
            ContentType = response.Content.Headers.ContentType?.ToString();
            Url = response.RequestMessage.RequestUri;
            Html = response.Content.ReadAsStringAsync().Result;
            return Html;
        }
    }
}
