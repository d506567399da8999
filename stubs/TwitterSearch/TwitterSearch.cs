// Stand-in for the outside services that LocalTweet reads and that can't be had here: Twitter's
// search (search.twitter.com/search.atom: q, rpp, geocode=lat,long,Nkm, page; Atom, newest first,
// with a rel="next" link while more remain), its public timeline
// (api.twitter.com/1/statuses/public_timeline.atom) and ipinfodb (ipinfodb.com/ip_query.php?ip=:
// Latitude and Longitude). It answers as an HTTP proxy: the web app's system.net/defaultProxy points
// at it. Its tweets and IP ranges come from a small data file.
// Usage: mono TwitterSearch.exe 127.0.0.1:8089 tweets.xml
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace TwitterSearch
{
    public static class Program
    {
        static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        static XElement data;

        public static void Main(string[] args)
        {
            string[] endpoint = args[0].Split(':');
            data = XElement.Load(args[1]);
            var listener = new TcpListener(IPAddress.Parse(endpoint[0]), int.Parse(endpoint[1]));
            listener.Start();
            Console.WriteLine("TwitterSearch listening on " + args[0]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string[] requestLine = (reader.ReadLine() ?? "").Split(' ');
                string host = null;
                for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
                    if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase))
                        host = line.Substring(5).Trim();
                int status = 200;
                string body;
                try
                {
                    Uri uri = requestLine[1].StartsWith("http") ? new Uri(requestLine[1]) : new Uri("http://" + host + requestLine[1]);
                    body = Answer(uri);
                    if (body == null)
                    {
                        status = 404;
                        body = "Not found";
                    }
                }
                catch (Exception e)
                {
                    status = 400;
                    body = e.Message;
                }
                byte[] content = Encoding.UTF8.GetBytes(body);
                string head = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: {2}; charset=utf-8\r\nContent-Length: {3}\r\nConnection: close\r\n\r\n",
                    status, status == 200 ? "OK" : "Error", status == 200 ? "application/atom+xml" : "text/plain", content.Length);
                byte[] headBytes = Encoding.ASCII.GetBytes(head);
                stream.Write(headBytes, 0, headBytes.Length);
                stream.Write(content, 0, content.Length);
            }
        }

        static string Answer(Uri uri)
        {
            NameValueCollection query = HttpUtility.ParseQueryString(uri.Query);
            string address = uri.Host + uri.AbsolutePath;
            if (address == "ipinfodb.com/ip_query.php")
                return Locate(query["ip"]);
            if (address == "api.twitter.com/1/statuses/public_timeline.atom")
                return Feed(Tweets().Take(20), null).ToString();
            // Any other host or path gets a 404 from here and is never fetched from the real site,
            // as a true proxy would do.
            if (address != "search.twitter.com/search.atom")
                return null;

            IEnumerable<XElement> tweets = Tweets();
            if (!string.IsNullOrEmpty(query["q"]))
            {
                string[] words = query["q"].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Each space-separated word must appear, ignoring case, anywhere in the tweet
                // text. Twitter's search operators such as OR, quoted phrases or from: are not
                // interpreted.
                tweets = tweets.Where(t => words.All(w => t.Value.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0));
            }
            if (!string.IsNullOrEmpty(query["geocode"]))
            {
                string[] geocode = query["geocode"].Split(',');
                double latitude = Number(geocode[0]), longitude = Number(geocode[1]);
                if (geocode.Length > 2)
                {
                    // Only a radius in km is understood. A radius in mi, which Twitter also
                    // accepts, fails to parse and the request gets 400. With no radius at all, no
                    // geographic filter is applied.
                    double radius = Number(geocode[2].Replace("km", ""));
                    tweets = tweets.Where(t => Distance(latitude, longitude, Number((string)t.Attribute("lat")), Number((string)t.Attribute("long"))) <= radius);
                }
            }
            int perPage = string.IsNullOrEmpty(query["rpp"]) ? 15 : int.Parse(query["rpp"]);
            int page = string.IsNullOrEmpty(query["page"]) ? 1 : int.Parse(query["page"]);
            List<XElement> found = tweets.ToList();
            string next = null;
            if (found.Count > page * perPage)
            {
                query["page"] = (page + 1).ToString();
                next = "http://search.twitter.com/search.atom?" + query;
            }
            return Feed(found.Skip((page - 1) * perPage).Take(perPage), next).ToString();
        }

        static IEnumerable<XElement> Tweets()
        {
            return data.Elements("tweet").OrderByDescending(t => DateTime.Parse((string)t.Attribute("time"), CultureInfo.InvariantCulture));
        }

        static XElement Feed(IEnumerable<XElement> tweets, string next)
        {
            return new XElement(Atom + "feed",
                new XElement(Atom + "id", "tag:search.twitter.com,2005:search"),
                new XElement(Atom + "title", "Twitter"),
                new XElement(Atom + "updated", DateTime.UtcNow.ToString("s") + "Z"),
                next == null ? null : new XElement(Atom + "link", new XAttribute("rel", "next"), new XAttribute("href", next)),
                tweets.Select(t => new XElement(Atom + "entry",
                    new XElement(Atom + "id", "tag:search.twitter.com,2005:" + (string)t.Attribute("id")),
                    new XElement(Atom + "published", (string)t.Attribute("time")),
                    new XElement(Atom + "updated", (string)t.Attribute("time")),
                    new XElement(Atom + "title", t.Value),
                    new XElement(Atom + "content", new XAttribute("type", "text"), t.Value),
                    new XElement(Atom + "author", new XElement(Atom + "name", (string)t.Attribute("author"))))));
        }

        static string Locate(string ip)
        {
            uint address = ToNumber(ip);
            XElement range = data.Elements("iprange").FirstOrDefault(r => ToNumber((string)r.Attribute("from")) <= address && address <= ToNumber((string)r.Attribute("to")));
            return new XElement("Response",
                new XElement("Ip", ip),
                new XElement("Status", range == null ? "IP NOT FOUND" : "OK"),
                new XElement("Latitude", range == null ? "0" : (string)range.Attribute("lat")),
                new XElement("Longitude", range == null ? "0" : (string)range.Attribute("long"))).ToString();
        }

        static uint ToNumber(string ip)
        {
            return ip.Split('.').Aggregate(0u, (n, part) => n * 256 + uint.Parse(part));
        }

        static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>Great-circle distance in km.</summary>
        static double Distance(double lat1, double long1, double lat2, double long2)
        {
            double r = Math.PI / 180;
            double a = Math.Pow(Math.Sin((lat2 - lat1) * r / 2), 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin((long2 - long1) * r / 2), 2);
            return 6371 * 2 * Math.Asin(Math.Sqrt(a));
        }
    }
}
