/*
 * RssAgregatorModel is a table-storage entity that keeps a feed's sources as plain URL strings
 * rather than RssLink objects. Both constructors set the title and category, then Init creates an
 * empty URL list, stamps the creation date and zeroes the counters. Unlike Feed, no code in this
 * class assigns PartitionKey or RowKey, and Description stays null until it is set.
 * GetAgregatorAsStream passes the stored URLs to RssHelper, writes the merged XML to a file and
 * reopens that file.
 */
namespace SeldaNex.RssAggregatorBusiness
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    
    
    
    using System.Xml.Serialization;
    using System.ServiceModel.Syndication;

    using Microsoft.Samples.ServiceHosting.StorageClient;


    public class RssAgregatorModel : TableStorageEntity
    {
        #region fields
        private DateTime creationDate;
        private String title;
        private String category;
        private String description;
        private int score;
        private List<String> rssUrls;
        private int subscribers;
        #endregion

        #region Properties

        /// <summary>
        /// Set by Init to local time, unlike Feed, which uses UTC; the setter restores the stored value.
        /// </summary>
        public DateTime CreationDate
        {
            get
            {
                return creationDate;
                
            }
            set
            {
                creationDate = value;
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
            set
            {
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

        /// <summary>
        /// The setter accepts any list, including null; AddRssLink and RemoveRssLink go through
        /// this property, so they work on whichever list was set last.
        /// </summary>
        public List<String> RssUrls
        {
            get
            {
                return rssUrls;
            }
            set
                {
                    rssUrls = value;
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
        /// The default category here is capitalized "Unknown", whereas Feed's default is lowercase.
        /// </summary>
        public RssAgregatorModel()
        {
            Title = "unspecified";
            Category = "Unknown";
            Init();
        }

        public RssAgregatorModel(String title, String category)

        {
            Title = title;
            Category = category;
            Init();

        }

        #endregion

        #region Public Methods

        public void AddRssLink(String rssLink)
        {
            RssUrls.Add(rssLink);
        }

        /// <summary>
        /// Removes only the first matching string, compared with ordinal string equality.
        /// </summary>
        public void RemoveRssLink(String rssLink)
        {
            if (RssUrls.Contains(rssLink))
            {
                RssUrls.Remove(rssLink);
            }
        }

        /// <summary>
        /// The counters are unbounded, so ScoresDown and SubscribersDown can take them below zero.
        /// </summary>
        public void ScoresUp()
        {
            Score +=1;
        }

        public void ScoresDown()
        {
            Score -=1;
        }

        public void SubscribersUp()
        {
            Subscribers +=1;
        }

        public void SubscribersDown()
        {
            Subscribers -= 1;
        }

        /// <summary>
        /// Passes the internal list and a fixed post count of 10 to RssHelper. The file at
        /// outputFile is then reopened with FileMode.Open, and the caller must dispose the returned
        /// stream.
        /// </summary>
        public Stream GetAgregatorAsStream(String outputFile)
        {
            SyndicationFeed agregator = RssHelper.CreateAgregator(title, description, RssUrls, 10);
            

            RssHelper.SaveSyndicationFeedAsXml(agregator, outputFile);
            return new FileStream(outputFile, FileMode.Open);
        }
        #endregion
       

        /// <summary>
        /// Runs after either constructor has set Title and Category; it does not touch them or
        /// Description.
        /// </summary>
        private void Init()
        {
            RssUrls = new List<string>();
            creationDate = DateTime.Now;
            Score = 0;
            Subscribers = 0;


        }
    }
}
