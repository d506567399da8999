/*
 * Feed is a table-storage entity for one aggregated feed: a title, category, owner, description,
 * vote and subscriber counters, and a list of RssLink sources. Both constructors end in Init. Init
 * derives PartitionKey from the lowercased title, builds a time-ordered unique RowKey, creates an
 * empty link list, and resets the counters and dates. Links are added either from a URL, which
 * stamps them with the current RowKey, or as ready-made RssLink objects. The GetAgregatorAsStream
 * overloads collect the link URLs and ask RssHelper to merge them into one SyndicationFeed, then
 * return its XML from a file they write or from memory.
 */
using Microsoft.Samples.ServiceHosting.StorageClient;
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel.Syndication;
using System.Data.Services.Common;

namespace SeldaNex.RssAggregatorBusiness
{
    /// <summary>
    /// PartitionKey and RowKey together identify the row; both are assigned in Init.
    /// </summary>
    [DataServiceKey("PartitionKey", "RowKey")]
    public class Feed : TableStorageEntity
    {
        #region fields
        private String title;
        private String owner;
        private String category;
        private String description;
        /// <summary>
        /// Sources of this feed; Init replaces it with a new empty list, and GetUrls hands out this
        /// same instance.
        /// </summary>
        private List<RssLink> rssUrls;
        private int score;
        private int subscribers;
        private DateTime creationDate;
        /// <summary>
        /// Last Update from RSS urls
        /// </summary>
        private DateTime lastUpdateDate;
        #endregion

        #region Properties
        public DateTime CreationDate {
            get
            {
                return creationDate;
            }

            set
            {
                creationDate = value;
            }
        }


        public DateTime LastUpdateTime
        {
            get
            {
                return lastUpdateDate;
            }
            set
            {
                lastUpdateDate = value;

            }

        }

        public String Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }
        public String Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        public String Category
        {
            get
            {
                return category;
            }
            set {
                category = value;
            }


        }

        public String Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }
        public int Score
        {
            get
            {
                return score;
            }
            set
            {
                score = value;
            }
        }
        public int Subscribers
        {
            get
            {
                return subscribers;
            }
            set
            {
                subscribers = value;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Chains to the two-argument constructor, which already runs Init; the second Init call
        /// here draws a new RowKey and fresh dates, so the values from this last call are the ones
        /// kept.
        /// </summary>
        public Feed() : this("unspecified", "unknown")
        {
            Init();
        }
        
        public Feed(String title, String category)
        
        {
            Title = title;
            Category = category;
            Init();

        }
        #endregion

        #region PrivateMethods

        /// <summary>
        /// Title must be non-null here because it is lowercased into PartitionKey, so feeds whose
        /// titles differ only in case share one partition.
        /// </summary>
        private void Init()
        {

            PartitionKey = Title.ToLower();
            // MaxValue.Ticks minus the current ticks shrinks as time passes, so newer feeds get
            // lower numbers; the GUID keeps keys distinct when two feeds are created within the
            // same tick.
            RowKey = string.Format("{0:10}_{1}", DateTime.MaxValue.Ticks - DateTime.Now.Ticks, Guid.NewGuid());
            // Starts two hours before creation.
            lastUpdateDate = DateTime.UtcNow.AddHours(-2);
            rssUrls = new List<RssLink>();
            creationDate = DateTime.UtcNow;
            Score = 0;
            Subscribers = 0;
            Description = "no description";
        }

        #endregion
        #region public methods

        /// <summary>
        /// Passes this feed's RowKey with the URL, so the link carries the key the feed has at call
        /// time; no duplicate check is made here, unlike the internal overload.
        /// </summary>
        public void AddRssLink(String url)
        {
            RssLink rss = new RssLink(RowKey,url);
            rssUrls.Add(rss);
        }

        public void RemoveRssLink(RssLink rssLink)
        {
            if (rssUrls.Contains(rssLink))
            {
                rssUrls.Remove(rssLink);
            }
        }

        /// <summary>
        /// Score and Subscribers have no bounds checks, so the Down methods can take them below
        /// zero.
        /// </summary>
        public void ScoresUp()
        {
            Score += 1;
        }

        public void ScoresDown()
        {
            Score -= 1;
        }

        public void SubscribersUp()
        {
            Subscribers += 1;
        }

        public void SubscribersDown()
        {
            Subscribers -= 1;
        }

        /// <summary>
        /// Uses 20 as the post count.
        /// </summary>
        public Stream GetAgregatorAsStream(String outputFile)
        {
            return GetAgregatorAsStream(outputFile,20);
        }
        
        /// <summary>
        /// The file at outputFile is written first and then reopened with FileMode.Open; the caller
        /// owns the returned FileStream and must dispose it to release the file.
        /// </summary>
        public Stream GetAgregatorAsStream(String outputFile, int numberOfPost)
        {

            List<String> listUrls = new List<string>();
            foreach (RssLink url in rssUrls)
            {
                listUrls.Add(url.Url);
            }


            SyndicationFeed agregator = RssHelper.CreateAgregator(title, description, listUrls,numberOfPost);
            RssHelper.SaveSyndicationFeedAsXml(agregator, outputFile);
            return new FileStream(outputFile, FileMode.Open);
        }
        /// <summary>
        /// Same aggregation as the file overload, but the XML goes into a MemoryStream, so no file
        /// is touched.
        /// </summary>
        public Stream GetAgregatorAsStream(int numberOfPost)
        {
            List<String> listUrls = new List<string>();
            foreach (RssLink url in rssUrls)
            {
                listUrls.Add(url.Url);
            }


            SyndicationFeed agregator = RssHelper.CreateAgregator(title, description, listUrls, numberOfPost);
            MemoryStream strm = new MemoryStream();
            RssHelper.SaveSyndicationFeedAsXml(agregator, strm);

         
            return strm;

        }


        /// <summary>
        /// Returns the live list, not a copy, so changes made by the caller change this feed's
        /// links.
        /// </summary>
        public List<RssLink> GetUrls()
        {
            return rssUrls;
        }

        public void UpdateFeed()
        {


            // UTC, as Init sets it and as GetFeedToUpdate compares it.
            LastUpdateTime = DateTime.UtcNow;

        }

        /// <summary>
        /// Skips a link already present, as judged by the equality that RssLink defines.
        /// </summary>
        internal void AddRssLink(RssLink r)
        {
            if(!rssUrls.Contains(r))
                rssUrls.Add(r);
              
        }
        #endregion
    }
}
