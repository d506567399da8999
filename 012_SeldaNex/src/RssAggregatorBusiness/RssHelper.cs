/*
 * Merges several RSS or Atom sources into one feed and writes a feed out as RSS 2.0 XML in UTF-8.
 * CreateAgregator downloads every URL, pools all items and keeps only the newest ones. The two
 * save overloads differ only in whether output goes to a file path or to a caller-supplied stream.
 */
using System.Xml;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ServiceModel.Syndication;

namespace SeldaNex.RssAggregatorBusiness
{
    public class RssHelper
    {
        /// <summary>
        /// Uses the fixed title "Unknown" and the description "No Description".
        /// </summary>
        public static SyndicationFeed CreateAgregator(List<string> rssUrls, int numberOfPost)
        {
            return CreateAgregator("Unknown", "No Description", rssUrls, numberOfPost);
        }

        public static SyndicationFeed CreateAgregator(string title, string description, List<string> rssUrls, int numberOfPost)
        {
            var feeds = new Collection<SyndicationFeed>();
            // Each URL is read in turn, and nothing catches errors here. So one unreachable or
            // malformed source throws out of the method, and no feed is built.
            foreach (var rssUrl in rssUrls)
            {
                using (XmlReader reader = XmlReader.Create(rssUrl))
                {
                    var feed = SyndicationFeed.Load(reader);

                    feeds.Add(feed);
                }
            }
            // Flattens the items of all loaded feeds into one sequence, sorted newest first by
            // PublishDate.
            var sorter =
                from fe in feeds
                from item in fe.Items
                orderby item.PublishDate descending
                select item;

            // Keeps the newest numberOfPost items across all sources. For example, with sources
            // holding 3 and 5 items and numberOfPost 4, the result holds the 4 most recent of the
            // 8.
            var rssSite = new SyndicationFeed(sorter.Take(numberOfPost))
            {
                Title = SyndicationContent.CreatePlaintextContent(title),
                Description = SyndicationContent.CreatePlaintextContent(description),
            };

            return rssSite;
        }

        public static void SaveSyndicationFeedAsXml(SyndicationFeed feed, string outputfileName)
        {
            XmlTextWriter writer = new XmlTextWriter(outputfileName, System.Text.Encoding.UTF8);
            feed.SaveAsRss20(writer);
            // Flush pushes any buffered output before Close.
            writer.Flush();
            writer.Close();
        }

        public static void SaveSyndicationFeedAsXml(SyndicationFeed feed, System.IO.Stream stream)
        {
            XmlTextWriter writer = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
            feed.SaveAsRss20(writer);
            writer.Flush();
            // Closing this XmlTextWriter also closes the stream passed in, so the caller cannot
            // write to that stream afterwards.
            writer.Close();
        }
    }
}
