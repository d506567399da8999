/*
 * Tests of the RSS aggregator's table context, queues, web pages and worker, run against local
 * development storage and the running web app. Each test instance has its own category and feed
 * title. NewFeed builds a feed from two local XML sources, and the constructor runs
 * WorkerRole.Initialize before every test. Titles loads a feed from a file path or URL and returns
 * its item titles, so the published output can be compared. Drain empties the delete queue, so
 * later assertions see only the messages the test put there.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel.Syndication;
using System.Xml;
using SeldaNex.RSSAggregator_WorkerRole;
using SeldaNex.RssAggregatorBusiness;
using SeldaNex.RssAggregatorBusiness.Queue;
using SeldaNex.Table.RssAggregatorBusiness;
using Xunit;

namespace Tests
{
    /// <summary>The RSS aggregator: its table context and queues (012), the web app (011) and the worker (009).</summary>
    public class RssAggregatorTests
    {
        private readonly RSSAggregatorContext context = new RSSAggregatorContext();
        private readonly Browser browser = new Browser();
        private readonly string category = Site.Unique("cat"), title = Site.Unique("feed");
        private static readonly string Source1 = Path.Combine(Site.Root, "tests", "data", "source1.xml");
        private static readonly string Source2 = Path.Combine(Site.Root, "tests", "data", "source2.xml");

        public RssAggregatorTests()
        {
            // xUnit constructs the class once per test, so the worker's initialization runs before
            // each test.
            new WorkerRole().Initialize();
        }

        private Feed NewFeed()
        {
            var feed = new Feed(title, category) { Owner = "alex" };
            // The links are added in the order Source1, Source2, and GetUrls is expected to return
            // them in that order.
            feed.AddRssLink(Source1);
            feed.AddRssLink(Source2);
            return feed;
        }

        private static string[] Titles(string url)
        {
            // XmlReader.Create accepts either a local path or an http URL, so the same helper
            // reads the source files, blobs and service responses.
            using (XmlReader reader = XmlReader.Create(url))
                return SyndicationFeed.Load(reader).Items.Select(i => i.Title.Text).ToArray();
        }

        private static string[] Drain(QueueDeleteBlob queue)
        {
            // Reads every pending message and returns its text.
            return queue.GetBlobsToDelete().Select(m => m.ContentAsString()).ToArray();
        }

        [Fact]
        public void AFeedIsStoredWithItsLinksOnceAndIsDueUntilUpdated()
        {
            // The same feed is added twice, but Single and the count of two links show it is
            // stored once.
            context.AddFeed(NewFeed());
            context.AddFeed(NewFeed());

            Feed stored = context.GetFeedToUpdate(1, 1000).Single(f => f.Title == title);
            Assert.Equal(2, context.GetRssLinks(stored.RowKey).Count());
            Assert.Equal(new[] { Source1, Source2 }, stored.GetUrls().Select(u => u.Url));
            // After UpdatedFeed the feed is no longer due. The ?? lets the check also pass if the
            // call returns null.
            context.UpdatedFeed(stored);
            Assert.DoesNotContain(title, (context.GetFeedToUpdate(1, 1000) ?? new Feed[0]).Select(f => f.Title));
        }

        [Fact]
        public void QueuesGiveBackWhatWasPutThenNothing()
        {
            var delete = new QueueDeleteBlob();
            // Draining first makes the queue start empty, so one put gives one message and then
            // null.
            Drain(delete);
            delete.PutDeleteBlobInWaitList("techno:news");
            Assert.Equal("techno:news", delete.GetBlobToDelete().ContentAsString());
            Assert.Null(delete.GetBlobToDelete());

            var update = new QueueUpdateFeed();
            // The update queue is emptied by reading until null. PutUpdateFeed carries no content,
            // so only its presence is checked.
            while (update.GetUpdateFeed() != null) { }
            update.PutUpdateFeed();
            Assert.NotNull(update.GetUpdateFeed());
            Assert.Null(update.GetUpdateFeed());
        }

        [Fact]
        public void TheHomePagePublishesTheMergedFeedThatTheServiceServesAsRssAndAtom()
        {
            // The page is fetched first so the post carries its hidden fields. The unused feed
            // boxes 3 to 5 are sent empty.
            browser.Get(Site.RssAggregator);
            browser.Post(null, "TbName", "alex", "TbTitle", title, "TbCategory", category, "Feed1", Source1, "Feed2", Source2,
                "Feed3", "", "Feed4", "", "Feed5", "", "ValidationButton", "Create");
            // The FeedLink href is the published blob on the development blob endpoint, with the
            // category as container and the title as blob name.
            string link = System.Text.RegularExpressions.Regex.Match(browser.Html, "id=\"FeedLink\" href=\"([^\"]*)\"").Groups[1].Value;

            // The five items of both sources, alternating between them, in the order every output
            // is expected to keep.
            string[] merged = { "S1 item 3", "S2 item 2", "S1 item 2", "S2 item 1", "S1 item 1" };
            Assert.Equal("http://127.0.0.1:10000/devstoreaccount1/" + category + "/" + title, link);
            Assert.Equal(merged, Titles(link));
            // The service serves the same merged feed, and the format parameter picks rss or atom,
            // each checked by its root element.
            string service = Site.RssAggregator + "AgregatorService.svc/feeds?category=" + category + "&name=" + title + "&format=";
            Assert.StartsWith("<rss", browser.Get(service + "rss"));
            Assert.Equal(merged, Titles(service + "rss"));
            Assert.StartsWith("<feed xmlns=\"http://www.w3.org/2005/Atom\"", browser.Get(service + "atom"));
            Assert.Equal(merged, Titles(service + "atom"));
        }

        [Fact]
        public void TheDeletePageRemovesAFeedAndAsksForBothFields()
        {
            Drain(new QueueDeleteBlob());
            context.AddFeed(NewFeed());
            // The row key is kept to check afterwards that the feed's links are gone too.
            string rowKey = context.Feeds.Where(f => f.Title == title).ToList().Single().RowKey;
            browser.Get(Site.RssAggregator + "Manager/DeleteFeed.aspx");

            // With an empty title the page only shows the error. The second post with both fields
            // removes the feed.
            browser.Post(null, "TbCategory", category, "TbTitle", "", "Button1", "Delete");
            Assert.Contains(">Title and category must be filled!<", browser.Html);
            browser.Post(null, "TbCategory", category, "TbTitle", title, "Button1", "Delete");
            Assert.Contains(">Removed<", browser.Html);
            // A fresh context is queried to confirm the feed row is gone.
            Assert.Empty(new RSSAggregatorContext().Feeds.Where(f => f.Title == title).ToList());
            Assert.Empty(context.GetRssLinks(rowKey));
            // The delete page queues exactly one message, "category:title", for the worker to
            // remove the blob.
            Assert.Equal(new[] { category + ":" + title }, Drain(new QueueDeleteBlob()));
        }

        [Fact]
        public void TheWorkerPublishesAFeedCutAtItsNumberOfPosts()
        {
            // The worker is called directly. Only the first three of the five merged items are
            // published.
            WorkerRole.SaveRssInBlob(NewFeed());

            Assert.Equal(new[] { "S1 item 3", "S2 item 2", "S1 item 2" }, Titles("http://127.0.0.1:10000/devstoreaccount1/" + category + "/" + title));
        }

        [Fact]
        public void TheWorkerDeletesEveryBlobNamedInTheDeleteQueue()
        {
            var queue = new QueueDeleteBlob();
            // Two feeds with different titles are saved as blobs, and each is queued in the
            // "category:title" form the worker reads.
            Drain(queue);
            Feed[] feeds = { NewFeed(), NewFeed() };
            feeds[1].Title = title + "b";
            foreach (Feed feed in feeds)
            {
                WorkerRole.SaveRssInBlob(feed);
                queue.PutDeleteBlobInWaitList(feed.Category + ":" + feed.Title);
            }

            // DeleteBlobs is private and static, so it is invoked by reflection with no target and
            // no arguments.
            typeof(WorkerRole).GetMethod("DeleteBlobs", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            foreach (Feed feed in feeds)
            {
                browser.Get("http://127.0.0.1:10000/devstoreaccount1/" + category + "/" + feed.Title);
                // A 404 from the blob endpoint shows the blob is gone. Browser records it instead
                // of throwing.
                Assert.Equal(HttpStatusCode.NotFound, browser.Status);
            }
        }
    }
}
