/*
 * Data-service context over the Feeds and Urls tables. Adds, removes and refreshes aggregated
 * feeds together with the RssLink rows that belong to each feed. Changes stay pending in the
 * context until SaveChanges, so each public method decides when its own batch is sent. Lookups are
 * routed through ProcessFeedsQuery or ProcessRssLinkQuery, which run the query with
 * ExecuteAllWithRetries. Removing a feed also queues a "Category:Title" message on a
 * QueueDeleteBlob.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SeldaNex.RssAggregatorBusiness;
using SeldaNex.RssAggregatorBusiness.Constants;
using SeldaNex.RssAggregatorBusiness.Queue;
using Microsoft.Samples.ServiceHosting.StorageClient;
using System.Data.Services.Client;

namespace SeldaNex.Table.RssAggregatorBusiness
{

    public class RSSAggregatorContext : TableStorageDataServiceContext
    {
        public IQueryable<Feed> Feeds
        {
            get
            {
                return CreateQuery<Feed>(TableName.Feeds);
            }
        }

        public IQueryable<RssLink> Urls
        {
            get
            {
                return CreateQuery<RssLink>(TableName.Urls);
            }
        }

        /// <summary>
        /// Reads the storage account from the "TableStorageEndpoint" configuration setting.
        /// </summary>
        public RSSAggregatorContext()
            : this(StorageAccountInfo.GetAccountInfoFromConfiguration("TableStorageEndpoint"))
        {
        }

        /// <summary>
        /// Created with every context instance, and used only by RemoveFeed.
        /// </summary>
        private QueueDeleteBlob queue = new QueueDeleteBlob();
        public RSSAggregatorContext(StorageAccountInfo accountInfo)
            : base(accountInfo)
        {
        }


        /// <summary>
        /// A feed with the same Owner and Title as an existing row is silently skipped. Otherwise
        /// the feed and all its links are queued, then sent together by one SaveChanges.
        /// </summary>
        public void AddFeed(Feed f)
        {
            //Check if feed already exisits
            if (FeedsContains(f))
            {
            }
            else
            {
                base.AddObject(TableName.Feeds, f);

                foreach (RssLink url in f.GetUrls())
                {
                    AddRss(url);
                }
                base.SaveChanges();
            }
        }

        /// <summary>
        /// Matches on Title and Category. Returns true even when nothing matched, and returns false
        /// if any step throws.
        /// </summary>
        public bool RemoveFeed(string category, string feedName)
        {
            try
            {
                var fe = Feeds.Where(f => f.Title.Equals(feedName) & f.Category.Equals(category)).FirstOrDefault();
                if ( fe != null)
                { 
                    // The feed's RowKey serves as the FeedHolder of its links. RemoveRss saves on
                    // its own, so the links are deleted before the feed's own delete is sent.
                    RemoveRss(fe.RowKey);
                    base.DeleteObject(fe);
                    // For example, category "news" with title "Tech" queues "news:Tech".
                    queue.PutDeleteBlobInWaitList(fe.Category + ":" + fe.Title);
                }
                base.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
        public void RemoveRss(string feedholder)
        {
            var links =
                from url in Urls
                where url.FeedHolder.Equals(feedholder)
                select url;
            // The link query is executed here, so the later deletes work on fetched entities.
            IEnumerable<RssLink> queryResults = ProcessRssLinkQuery(links);
            foreach(RssLink r in queryResults)
                base.DeleteObject(r);
            base.SaveChanges();
        }

        /// <summary>
        /// Any exception from AddObject is swallowed, so one failing link is skipped and the others
        /// are still queued.
        /// </summary>
        private void AddRss(RssLink rssLink)
        {
            try
            {
                base.AddObject(TableName.Urls, rssLink);
            }
            catch
            {
                //Something is wrong
            }
        }
        /// <summary>
        /// True when a row with the same FeedHolder and Url exists; FirstOrDefault asks for one
        /// match at most.
        /// </summary>
        public bool LinksContains(RssLink rssLink)
        {
            var urls =
                from r in Urls
                where r.FeedHolder == rssLink.FeedHolder && r.Url == rssLink.Url
                select r;

            if (urls.FirstOrDefault() == null)
                return false;
            else
                return true;
        }

        public bool FeedsContains(Feed feed)
        {
            var feeds =
                from f in Feeds
                where f.Owner == feed.Owner && f.Title == feed.Title
                select f;

            if (feeds.FirstOrDefault() == null)
                return false;
            else
                return true;
        }

        public IEnumerable<RssLink> GetRssLinks(string feedholderRowKey)
        {
            var urls =
                from u in Urls
                where u.FeedHolder == feedholderRowKey
                select u;
            return ProcessRssLinkQuery(urls);

        }

        /// <summary>
        /// The cutoff is UtcNow minus minutes, so minutes 30 at 12:00 UTC selects feeds last
        /// updated before 11:30. Returns null when no feed qualifies, or on ArgumentNullException.
        /// </summary>
        public IEnumerable<Feed> GetFeedToUpdate(int minutes, int amount)
        {
            try
            {
                DateTime dt = DateTime.UtcNow.AddMinutes(-minutes); 
                return GetFeedToUpdate(dt, amount);
            }
            catch (ArgumentNullException)
            {
                return null;
            }
        }

        private IEnumerable<Feed> GetFeedToUpdate(DateTime updateTime, int amount)
        {
            IQueryable<Feed> feeds =
                from f in Feeds
                where f.LastUpdateTime < updateTime
                select f;

            // Take(amount) is applied to the results of the executed query.
            IEnumerable<Feed> feedsToUpdate = ProcessFeedsQuery(feeds).Take(amount);

            // Callers get null, not an empty sequence, when nothing is due.
            if (feedsToUpdate.Count() == 0)
                return null;

            foreach (Feed f in feedsToUpdate)
            {
                // Each returned feed gets the RssLink rows whose FeedHolder equals its RowKey.
                IEnumerable<RssLink> links = GetRssLinks(f.RowKey);

                if (links != null)
                {
                    foreach (RssLink rs in links)
                    {
                        f.AddRssLink(rs);
                    }
                }
            }
            return feedsToUpdate;
        }

        /// <summary>
        /// A PreconditionFailed (412) response means another writer changed the feed since it was
        /// read, and it is ignored. Other DataServiceRequestExceptions end up in the same catch and
        /// are also swallowed, while exceptions of other types propagate.
        /// </summary>
        public void UpdatedFeed(Feed f)
        {
            try
            {
                
                //Set last update time
                f.UpdateFeed();

                //Update Feed
                UpdateObject(f);
                SaveChanges();
            }
            catch (DataServiceRequestException dsre)
            {
                OperationResponse response = dsre.Response.First();
                if (response.StatusCode == (int)System.Net.HttpStatusCode.PreconditionFailed)
                {
                    //Do not need to do antyhing...just ingnore...other has updated the feed
                }
            }
        }


        //Internal queries
        public IEnumerable<Feed> ProcessFeedsQuery(IQueryable<Feed> resultset)
        {
            // Wraps the LINQ query in the storage client's query type so that
            // ExecuteAllWithRetries can run it.
            TableStorageDataServiceQuery<Feed> query = new TableStorageDataServiceQuery<Feed>(resultset as DataServiceQuery<Feed>);
            return query.ExecuteAllWithRetries();
        }

        public IEnumerable<RssLink> ProcessRssLinkQuery(IQueryable<RssLink> resultset)
        {
            TableStorageDataServiceQuery<RssLink> query = new TableStorageDataServiceQuery<RssLink>(resultset as DataServiceQuery<RssLink>);
            return query.ExecuteAllWithRetries();
        }
        
    }
}
