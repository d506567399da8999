// Stand-in for the Windows Azure Table service, for the Atom protocol that DataServiceContext speaks
// (the storage emulator here answers JSON only, and no served package speaks Atom). A small HTTP
// server on this machine; entities are kept in memory, in PartitionKey, RowKey order.
// Usage: mono TableServer.exe [prefix]   (default http://127.0.0.1:10002/)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace TableServer
{
    public class Property
    {
        public string Type;
        public string Value;
        public bool IsNull;
    }

    public static class Program
    {
        static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        static readonly XNamespace D = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        static readonly XNamespace M = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
        static readonly Regex Resource = new Regex(@"^/(?<account>[^/]+)/(?<table>[A-Za-z][A-Za-z0-9]*)(\((?<keys>.*)\))?$");
        static readonly Dictionary<string, SortedDictionary<Tuple<string, string>, Dictionary<string, Property>>> Tables =
            new Dictionary<string, SortedDictionary<Tuple<string, string>, Dictionary<string, Property>>>();

        public static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://127.0.0.1:10002/");
            listener.Start();
            Console.WriteLine("TableServer listening on " + listener.Prefixes.First());
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        static void Handle(HttpListenerContext context)
        {
            try
            {
                lock (Tables)
                    Dispatch(context.Request, context.Response);
            }
            catch (Exception e)
            {
                Error(context.Response, 400, "InvalidInput", e.Message);
            }
            context.Response.Close();
        }

        static void Dispatch(HttpListenerRequest request, HttpListenerResponse response)
        {
            string method = request.HttpMethod;
            Match match = Resource.Match(Uri.UnescapeDataString(request.Url.AbsolutePath));
            if (!match.Success)
            {
                Error(response, 400, "InvalidUri", "The requested URI does not represent any resource on the server.");
                return;
            }
            string baseUri = request.Url.GetLeftPart(UriPartial.Authority) + "/" + match.Groups["account"].Value + "/";
            string table = match.Groups["table"].Value;
            Dictionary<string, string> keys = match.Groups["keys"].Success ? ParseKeys(match.Groups["keys"].Value) : new Dictionary<string, string>();
            Tuple<string, string> key = keys.ContainsKey("PartitionKey") ? Tuple.Create(keys["PartitionKey"], keys["RowKey"]) : null;

            if (table == "Tables")
            {
                // Only table creation is served here. Querying or deleting tables, which the Table
                // service supports, gets 405 instead.
                if (method != "POST")
                {
                    Error(response, 405, "MethodNotAllowed", "Only table creation is supported.");
                    return;
                }
                string name = ReadProperties(request)["TableName"].Value;
                if (Tables.ContainsKey(name))
                {
                    Error(response, 409, "TableAlreadyExists", "The table specified already exists.");
                    return;
                }
                Tables[name] = NewTable();
                // Table creation answers 201 with an empty body, whereas the Table service returns
                // the new table's Atom entry.
                response.StatusCode = 201;
                return;
            }

            SortedDictionary<Tuple<string, string>, Dictionary<string, Property>> rows;
            if (!Tables.TryGetValue(table, out rows))
            {
                Error(response, 404, "TableNotFound", "The table specified does not exist.");
                return;
            }
            Dictionary<string, Property> entity = null;
            if (key != null)
                rows.TryGetValue(key, out entity);

            switch (method)
            {
                case "GET":
                    IEnumerable<Dictionary<string, Property>> found;
                    if (key != null)
                        found = entity == null ? new Dictionary<string, Property>[0] : new[] { entity };
                    else
                    {
                        Dictionary<string, string> options = ParseQuery(request.Url.Query);
                        found = rows.Values;
                        if (options.ContainsKey("$filter"))
                        {
                            var filter = new Filter(options["$filter"]);
                            found = found.Where(filter.Matches).ToList();
                        }
                        // $top is applied, but no continuation headers are ever sent, so every
                        // match comes back in one response. The Table service returns at most 1000
                        // entities per response and gives a continuation token for the rest.
                        if (options.ContainsKey("$top"))
                            found = found.Take(int.Parse(options["$top"]));
                    }
                    if (key != null && entity == null)
                        Error(response, 404, "ResourceNotFound", "The specified resource does not exist.");
                    else if (key != null)
                        Write(response, 200, "application/atom+xml;charset=utf-8", EntryXml(baseUri, table, entity, true).ToString(), "1.0;");
                    else
                    {
                        var feed = new XElement(Atom + "feed",
                            new XAttribute(XNamespace.Xml + "base", baseUri),
                            new XAttribute(XNamespace.Xmlns + "d", D.NamespaceName),
                            new XAttribute(XNamespace.Xmlns + "m", M.NamespaceName),
                            new XElement(Atom + "title", new XAttribute("type", "text"), table),
                            new XElement(Atom + "id", baseUri + table),
                            new XElement(Atom + "updated", DateTime.UtcNow.ToString("o")),
                            new XElement(Atom + "link", new XAttribute("rel", "self"), new XAttribute("title", table), new XAttribute("href", table)),
                            found.Select(e => EntryXml(baseUri, table, e, false)));
                        Write(response, 200, "application/atom+xml;charset=utf-8", feed.ToString(), "1.0;");
                    }
                    return;
                case "POST":
                    Dictionary<string, Property> inserted = ReadProperties(request);
                    key = Tuple.Create(inserted["PartitionKey"].Value, inserted["RowKey"].Value);
                    if (rows.ContainsKey(key))
                    {
                        Error(response, 409, "EntityAlreadyExists", "The specified entity already exists.");
                        return;
                    }
                    Stamp(inserted);
                    rows[key] = inserted;
                    response.AddHeader("Location", baseUri + EditLink(table, inserted));
                    Write(response, 201, "application/atom+xml;charset=utf-8", EntryXml(baseUri, table, inserted, true).ToString(), "1.0;");
                    return;
                case "MERGE":
                case "DELETE":
                    // If-Match is never read, so MERGE and DELETE succeed whatever ETag the client
                    // sends. The Table service answers 412 when the ETag does not match.
                    if (entity == null)
                    {
                        Error(response, 404, "ResourceNotFound", "The specified resource does not exist.");
                        return;
                    }
                    if (method == "DELETE")
                        rows.Remove(key);
                    else
                    {
                        Dictionary<string, Property> changes = ReadProperties(request);
                        foreach (var change in changes)
                            entity[change.Key] = change.Value;
                        entity["PartitionKey"] = new Property { Value = key.Item1 };
                        entity["RowKey"] = new Property { Value = key.Item2 };
                        Stamp(entity);
                    }
                    response.StatusCode = 204;
                    response.AddHeader("DataServiceVersion", "1.0;");
                    return;
                // PUT, which the Table service uses to replace an entity, falls through to here
                // and gets 405.
                default:
                    Error(response, 405, "MethodNotAllowed", "The method is not supported.");
                    return;
            }
        }

        static SortedDictionary<Tuple<string, string>, Dictionary<string, Property>> NewTable()
        {
            return new SortedDictionary<Tuple<string, string>, Dictionary<string, Property>>(Comparer<Tuple<string, string>>.Create((a, b) =>
            {
                int c = string.CompareOrdinal(a.Item1, b.Item1);
                return c != 0 ? c : string.CompareOrdinal(a.Item2, b.Item2);
            }));
        }

        static void Stamp(Dictionary<string, Property> entity)
        {
            entity["Timestamp"] = new Property { Type = "Edm.DateTime", Value = DateTime.UtcNow.ToString("o") };
        }

        static Dictionary<string, Property> ReadProperties(HttpListenerRequest request)
        {
            XDocument document = XDocument.Load(request.InputStream);
            return document.Descendants(M + "properties").First().Elements().ToDictionary(
                e => e.Name.LocalName,
                e => new Property
                {
                    Type = (string)e.Attribute(M + "type"),
                    IsNull = (string)e.Attribute(M + "null") == "true",
                    Value = e.Value
                });
        }

        static string EditLink(string table, Dictionary<string, Property> entity)
        {
            return string.Format("{0}(PartitionKey='{1}',RowKey='{2}')", table,
                Uri.EscapeDataString(entity["PartitionKey"].Value.Replace("'", "''")),
                Uri.EscapeDataString(entity["RowKey"].Value.Replace("'", "''")));
        }

        static XElement EntryXml(string baseUri, string table, Dictionary<string, Property> entity, bool root)
        {
            string edit = EditLink(table, entity);
            // Entries are built without an m:etag attribute, and no ETag header is sent anywhere
            // in this server, whereas the Table service gives every entity an ETag.
            var entry = new XElement(Atom + "entry",
                new XElement(Atom + "id", baseUri + edit),
                new XElement(Atom + "title", new XAttribute("type", "text")),
                new XElement(Atom + "updated", DateTime.UtcNow.ToString("o")),
                new XElement(Atom + "author", new XElement(Atom + "name")),
                new XElement(Atom + "link", new XAttribute("rel", "edit"), new XAttribute("title", table), new XAttribute("href", edit)),
                new XElement(Atom + "content", new XAttribute("type", "application/xml"),
                    new XElement(M + "properties", entity.Select(p => new XElement(D + p.Key,
                        p.Value.Type == null ? null : new XAttribute(M + "type", p.Value.Type),
                        p.Value.IsNull ? new XAttribute(M + "null", "true") : null,
                        p.Value.IsNull ? null : p.Value.Value)))));
            if (root)
            {
                entry.Add(new XAttribute(XNamespace.Xml + "base", baseUri),
                    new XAttribute(XNamespace.Xmlns + "d", D.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + "m", M.NamespaceName));
            }
            return entry;
        }

        /// <summary>PartitionKey='a',RowKey='b' (a quote inside a value is doubled).</summary>
        static Dictionary<string, string> ParseKeys(string text)
        {
            var keys = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(text, @"(\w+)='((?:[^']|'')*)'"))
                keys[m.Groups[1].Value] = m.Groups[2].Value.Replace("''", "'");
            return keys;
        }

        static Dictionary<string, string> ParseQuery(string query)
        {
            var options = new Dictionary<string, string>();
            foreach (string part in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = part.IndexOf('=');
                if (equals > 0)
                    options[Uri.UnescapeDataString(part.Substring(0, equals))] = Uri.UnescapeDataString(part.Substring(equals + 1));
            }
            return options;
        }

        static void Write(HttpListenerResponse response, int status, string contentType, string body, string version)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.AddHeader("DataServiceVersion", version);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        static void Error(HttpListenerResponse response, int status, string code, string message)
        {
            var error = new XElement(M + "error", new XElement(M + "code", code),
                new XElement(M + "message", new XAttribute(XNamespace.Xml + "lang", "en-US"), message));
            Write(response, status, "application/xml", error.ToString(), "1.0;");
        }
    }
}
