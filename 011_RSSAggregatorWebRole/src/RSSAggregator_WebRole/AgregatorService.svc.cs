/*
 * Serves a stored aggregated feed from blob storage as RSS 2.0 or Atom 1.0. Both public methods
 * load the feed through getSyndicationFeedFromBlob, which first calls GetTempRssFile so that
 * GetContainer opens the container named after the category (creating it with public access if
 * needed) and stores it in the container field. The blob named feedName is then fetched from that
 * container, and the feed itself is parsed by reading the blob's URI with XmlReader and
 * SyndicationFeed.Load.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Syndication;
using System.Xml;

namespace RSSAggregator_WebRole
{
    using Microsoft.ServiceHosting.ServiceRuntime;
    using Microsoft.Samples.ServiceHosting.StorageClient;
    
    public class AgregatorService : IAgregatorService
    {
        /// <summary>
        /// Set only by GetContainer; it stays null until a container has been opened, so nothing
        /// may read it before GetTempRssFile has run.
        /// </summary>
        BlobContainer container = null;
        public Rss20FeedFormatter GetRssFeeds(string category, string feedName)
        {
            SyndicationFeed synFeed = getSyndicationFeedFromBlob(category, feedName);
            return synFeed.GetRss20Formatter();
        }

        public Atom10FeedFormatter GetAtomFeeds(string category, string feedName)
        {
            SyndicationFeed synFeed = getSyndicationFeedFromBlob(category, feedName);
            return synFeed.GetAtom10Formatter();
        }

        private BlobContainer GetContainer(string containerName)
        {
            // Get a reference to the Blob container
            BlobStorage blobStorage = BlobStorage.Create
                (StorageAccountInfo.GetDefaultBlobStorageAccountFromConfiguration());

            BlobContainer container = blobStorage.GetBlobContainer(containerName);
            
            // Create the container if it doesn't already exist
            container.CreateContainer(null, ContainerAccessControl.Public);
            this.container = container;
            return container;
        }

        /// <summary>
        /// Gets RSS feed from blob and creates SyndicationFeed from it
        /// </summary>
        private SyndicationFeed getSyndicationFeedFromBlob(string category, string feedName)
        {
            // Must come first: through GetContainer it sets the container field that the GetBlob
            // call below reads.
            GetTempRssFile(category);
            // Prepare to receive the BLOB contents in a stream
            System.IO.MemoryStream contentsRss = new System.IO.MemoryStream();
            BlobContents outputContents = new BlobContents(contentsRss);
            BlobProperties props = container.GetBlob(feedName, outputContents, false);
            contentsRss.Flush();
            contentsRss.Close();

            // The feed is parsed from the blob's URI, which the public access set in GetContainer
            // makes readable without credentials.
            XmlReader reader = XmlReader.Create(props.Uri.ToString());
            SyndicationFeed synFeed = SyndicationFeed.Load(reader);
            reader.Close();
            
            
            return synFeed;
        }

        /// <summary>
        /// Return Path for RSS feed (not from Aggregated object)
        /// </summary>
        private string GetTempRssFile(string category)
        {
            GetContainer(category);

            ILocalResource localResource = RoleManager.
                GetLocalResource("rssrepository");

            // Slashes and colons become dashes so the short time is a legal file name; for example
            // "3:45 PM" gives "rss3-45 PM.xml" (the exact text follows the current culture).
            string filename = String.Format("rss{0}.xml",DateTime.Now.ToShortTimeString().Replace('/', '-').Replace(':', '-'));
            return System.IO.Path.Combine(localResource.RootPath, filename);
        }
    }
}
