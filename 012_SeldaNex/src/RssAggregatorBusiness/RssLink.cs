/*
 * Table-storage entity for one source URL belonging to a feed. The constructor turns the owner key
 * and the URL into PartitionKey and RowKey by removing characters such as / \ # and ?, which table
 * keys do not accept. Empty Url or FeedHolder values read back as placeholders stamped with the
 * current time.
 */
using System;
using System.Data.Services.Common;
using Microsoft.Samples.ServiceHosting.StorageClient;

namespace SeldaNex.RssAggregatorBusiness
{
    [DataServiceKey("PartitionKey", "RowKey")]
    public class RssLink : TableStorageEntity
    {
        private string url;
        public string Url
        {
            get
            {
                // An empty URL yields a placeholder that changes with the clock, so a RowKey
                // derived from it depends on when it was built.
                if (String.IsNullOrEmpty(url))
                    return "unspecified_" + DateTime.Now.ToShortTimeString();
                return url;
            }
            set
            {
                url = value;
            }
        }

        private string feedHolder;
        public string FeedHolder
        {
            get
            {
                if (String.IsNullOrEmpty(feedHolder))
                    return "unspecified_holder" + DateTime.Now.ToShortTimeString();
                return feedHolder;
            }
            set
            {
                feedHolder = value;
            }
        }

        public RssLink() { }
        /// <summary>
        /// The order matters here. Url must be set before Init, because RowKey is derived from it.
        /// FeedHolder keeps the raw rowKey, while PartitionKey is cleaned afterwards.
        /// </summary>
        public RssLink(string rowKey, string url)
        {
            PartitionKey = rowKey;
            FeedHolder = rowKey;
            Url = url;
            Init();  
        }

        private void Init()
        {
            RowKey = Url.Replace("/", "").Replace("?", "").Replace("\\", "").Replace("#", "").Replace(":", "").Replace("&", "").Replace("!", "").Replace("§", "").Replace("$", "").Replace("-", "");
            PartitionKey = PartitionKey.Replace("/", "").Replace("?", "").Replace("\\", "").Replace("#", "").Replace(":", "").Replace("&", "").Replace("!", "").Replace("§", "").Replace("$", "").Replace("-", "");
        }
    }
}
