/*
 * Serves a local tweet search. Index renders the home page and, when the user agent shows no
 * mobile marker, puts an ad script into ViewData for the view. TwittList builds an Atom search URL
 * from the search text, a result count and a position. The position comes from the request or is
 * looked up from the caller's IP address. It then loads the feed and renders the TwittList
 * partial. TwittListNext loads the page named by the feed's next link once IsFeedLink accepts it.
 * Both feed actions put a link that calls the client-side NextList function into ViewData when the
 * feed has a next link.
 */
using System;
using System.Linq;
using System.Xml;
using System.ServiceModel.Syndication;
using System.Xml.Linq;
using System.Web.Mvc;
using System.IO;
namespace LocalTweetWebRole.Controllers
{
    [HandleError]
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            // A missing user agent skips the whole check, so no ad message is set.
            string userAgent = Request.UserAgent != null ? Request.UserAgent.ToLower() : null;
            if (userAgent != null)
            {
                // The ad is added only when the browser capabilities report a non-mobile device
                // and none of the listed substrings appear in the lowercased user agent.
                if (Request.Browser.IsMobileDevice == false &&
                    !userAgent.Contains("iphone") &&
                    !userAgent.Contains("blackberry") &&
                    !userAgent.Contains("mobile") &&
                    !userAgent.Contains("windows ce") &&
                    !userAgent.Contains("opera mini") &&
                    !userAgent.Contains("palm")
                    )
                {
                    ViewData["Message"] = @"<script type='text/javascript'><!--
google_ad_client = 'pub-0000000000000000';
/* 468x60, date de création 09/03/10 */
google_ad_slot = '0000000000';
google_ad_width = 468;
google_ad_height = 60;
//-->
</script>
<script type='text/javascript'
src='http://pagead2.googlesyndication.com/pagead/show_ads.js'>
</script>";
                }
            }
            // The view gets no model and relies on ViewData alone.
            ViewData.Model = null;
            return View();
        }

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult TwittListNext(string next)
        {
            // Only absolute http or https links to the two feed hosts accepted by IsFeedLink are
            // fetched. Anything else raises ArgumentException.
            if (!IsFeedLink(next))
            {
                throw new ArgumentException("Invalid next link.", "next");
            }
            XmlReader xmlreader = XmlReader.Create(next);
            SyndicationFeed feed = SyndicationFeed.Load(xmlreader);
            xmlreader.Close();
            if (feed.Links.Where(link => link.RelationshipType == "next").Count() > 0)
            {
                // The next URI is URL-encoded so it can sit inside the JavaScript string literal
                // of the onclick attribute.
                ViewData["Next"] = "<a href='#' id='more' onclick='javascript:NextList(\"" + Url.Encode(feed.Links.Where(link => link.RelationshipType == "next").First().Uri.ToString()) + "\")'>+ de résultats ...</a>";
            }
            return PartialView("TwittList", feed.Items.ToList());
        }

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult TwittList(string SearchText, string latit, string longit, string distance, string nb)
        {
            string nav = "";
            if (ControllerContext.HttpContext.Request.UserLanguages != null)
            {
                // Keeps the first two characters of the first preferred language, for example
                // fr-FR gives fr.
                nav = ControllerContext.HttpContext.Request.UserLanguages.First().Substring(0, 2);
            }
            
            string url = "http://search.twitter.com/search.atom?rpp=";
            if (nb != null)
            {
                // The count is appended only when it is from 1 to 10. For example, nb of 5 gives
                // rpp=5, while 15 leaves rpp empty. int.Parse throws on non-numeric text.
                if (int.Parse(nb) < 11 && int.Parse(nb)>0)
                {
                    url += nb;
                }
            }
            if (!string.IsNullOrEmpty(SearchText)) url += "&q=" + Url.Encode(SearchText);

            bool hasPos = false;
            // Both coordinates must be non-empty. Otherwise the position is looked up from the
            // client's IP address.
            if (latit != null && longit != null && latit != "" && longit != "")
            {
                hasPos = true;
            }
            else 
            {
                string urlIp = "http://ipinfodb.com/ip_query.php?ip=" + Request.UserHostAddress + "&timezone=false";
                try
                {
                    using (XmlReader xmlreader = XmlReader.Create(urlIp))
                    {
                        XDocument doc = XDocument.Load(xmlreader);
                        latit = doc.Descendants("Latitude").First().Value;
                        longit = doc.Descendants("Longitude").First().Value;
                        hasPos = true;
                    }
                }
                catch (Exception) 
                {
                    // Any failure in the lookup, such as a network error or a missing Latitude
                    // element, falls back to having no position.
                    hasPos = false;
                }
            }
            if (hasPos)
            {
                // With latit 48.85, longit 2.35 and distance 5, this appends
                // &geocode=48.85%2C2.35%2C5km, where %2C is an encoded comma. Only distances from
                // 1 to 20 are added.
                url += "&geocode=" + latit + "%2C" + longit;
                if (distance != null)
                {
                    if (int.Parse(distance) > 0 && int.Parse(distance) < 21)
                    {
                        url += "%2C" + distance + "km";
                    }
                }
            }
            else
            {
                // With no position, the whole URL is replaced, so the search text and count are
                // dropped.
                url = "http://api.twitter.com/1/statuses/public_timeline.atom";
            }
            
            using (XmlReader xmlreader = XmlReader.Create(url))
            {
                SyndicationFeed feed = SyndicationFeed.Load(xmlreader);
                // The message shows the raw distance, even when it was out of range or null.
                ViewData["Message"] = "Autour de moi dans un rayon de " + distance + "km les derniers twitts sont :<br /><br/>";
                if (feed.Links.Where(link => link.RelationshipType == "next").Count() > 0)
                {
                    ViewData["Next"] = "<a href='#' id='more' onclick='javascript:NextList(\"" + Url.Encode(feed.Links.Where(link => link.RelationshipType == "next").First().Uri.ToString()) + "\")'>+ de résultats ...</a>";
                }
                return PartialView("TwittList", feed.Items.ToList());
            }
        }


        public ActionResult About()
        {
            return View();
        }

        private static bool IsFeedLink(string link)
        {
            Uri uri;
            // Null, empty or relative links are rejected before the scheme and host are checked.
            if (string.IsNullOrEmpty(link) || !Uri.TryCreate(link, UriKind.Absolute, out uri))
            {
                return false;
            }
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                return false;
            }
            // The host must match one of the two names exactly, so other subdomains fail.
            return uri.Host == "search.twitter.com" || uri.Host == "api.twitter.com";
        }
    }
}
