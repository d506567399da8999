/*
 * Web page where a user builds an aggregated feed. On the button click the form values make a Feed
 * with up to five RSS links, which is inserted into table storage through RSSAggregatorContext.
 * SaveRssInBlob then writes the aggregated feed to a temp file in the "rssrepository" local
 * resource and uploads it as a blob named by the title, in a container named by the category.
 * Finally the page links to endpoint/category/title, the same path the blob was stored under.
 * SampleFeeds seeds two fixed feeds through the same table path.
 */
namespace RSSAggregator_WebRole
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using SeldaNex.RssAggregatorBusiness;
    using Microsoft.ServiceHosting.ServiceRuntime;
    using SeldaNex.Table.RssAggregatorBusiness;

    public partial class _Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Read from the "TableStorageEndpoint" configuration setting; both SampleFeeds and
        /// ValidationButton_Click build their RSSAggregatorContext from it.
        /// </summary>
        private Microsoft.Samples.ServiceHosting.StorageClient.StorageAccountInfo accountInfo =
            Microsoft.Samples.ServiceHosting.StorageClient.StorageAccountInfo.GetAccountInfoFromConfiguration("TableStorageEndpoint");

        /// <summary>
        /// Seeds table storage with two feeds in the "techno" category; ContinueOnError lets the
        /// second insert still be attempted if the first one fails.
        /// </summary>
        private void SampleFeeds()
        {
            Feed feed1 = new Feed("cloudcomputing", "techno");
            feed1.Owner = "Alex";
            feed1.AddRssLink("http://blog-a.example/rss.xml");
            feed1.AddRssLink("http://blog-b.example/posts/?fmt=rss");
            feed1.AddRssLink("http://blog-c.example/syndication.axd");
            feed1.AddRssLink("http://magazine.example/index.php?feed/rss2");

            Feed feed2 = new Feed("evangelistnews", "techno");
            feed2.Owner = "Alex";
            feed2.AddRssLink("http://blog-d.example/rss.xml");
            feed2.AddRssLink("http://blogs.msdn.com/cloudcomputing/rss.xml");
            feed2.AddRssLink("http://blog-e.example/feed/atom");
            feed2.AddRssLink("http://blogs.msdn.com/silverlight_plus_java/rss.xml");

            RSSAggregatorContext context = new RSSAggregatorContext(accountInfo);
            context.AddFeed(feed1);
            context.AddFeed(feed2);
            context.SaveChanges(System.Data.Services.Client.SaveChangesOptions.ContinueOnError);
        }

        /// <summary>
        /// Same create-if-missing, public-access lookup as the service uses, but static and
        /// uncached, so every call builds a new BlobStorage and calls CreateContainer again.
        /// </summary>
        private static Microsoft.Samples.ServiceHosting.StorageClient.BlobContainer GetContainer(string containerName)
        {
            Microsoft.Samples.ServiceHosting.StorageClient.BlobStorage account =
                Microsoft.Samples.ServiceHosting.StorageClient.BlobStorage.Create
                (Microsoft.Samples.ServiceHosting.StorageClient.StorageAccountInfo.
                    GetDefaultBlobStorageAccountFromConfiguration());

            Microsoft.Samples.ServiceHosting.StorageClient.BlobContainer container = account.GetBlobContainer(containerName);
            container.CreateContainer(null, Microsoft.Samples.ServiceHosting.StorageClient.ContainerAccessControl.Public);
            return container;
        }

        /// <summary>
        /// The blob is named by the feed title and stored in the container named by its category.
        /// The Filename metadata combines the title with today's short date, with slashes turned
        /// into dashes so the date adds no directory levels.
        /// </summary>
        public static void SaveRssInBlob(Feed rss)
        {
            // create the name/value collection and add the Last Modified date metadata.
            System.Collections.Specialized.NameValueCollection metaData = new System.Collections.Specialized.NameValueCollection();
            metaData["Id"] = rss.Title;
            metaData["Filename"] = String.Format("{0}-{1}.xml", rss.Title, DateTime.Now.ToShortDateString().Replace('/', '-'));
            metaData["Date"] = DateTime.Now.ToString();

            //create Blob Properties for the Blob
            Microsoft.Samples.ServiceHosting.StorageClient.BlobProperties properties =
                new Microsoft.Samples.ServiceHosting.StorageClient.BlobProperties(rss.Title);
            properties.ContentType = "text/xml";
            properties.Metadata = metaData;
            
            //write file to temp
            Microsoft.ServiceHosting.ServiceRuntime.ILocalResource localResource = RoleManager.
                GetLocalResource("rssrepository");
            // GetFileName drops any directory part of the title-based name, so the file stays in
            // the local resource root; for example "a/b-….xml" becomes "b-….xml".
            String tempFilePath = System.IO.Path.Combine(localResource.RootPath, System.IO.Path.GetFileName(metaData["Filename"]));
            // The returned stream is the upload source and is closed only after CreateBlob has
            // consumed it.
            System.IO.Stream stream = rss.GetAgregatorAsStream(tempFilePath,20);

            //add blob to blob storage
            Microsoft.Samples.ServiceHosting.StorageClient.BlobContents content =
                new Microsoft.Samples.ServiceHosting.StorageClient.BlobContents(stream);
            // Passing true overwrites an existing blob with the same title, so saving a feed again
            // replaces its content.
            GetContainer(rss.Category).CreateBlob(properties, content, true);
            stream.Close();
        }
        protected void ValidationButton_Click(object sender, EventArgs e)
        {
            string name = TbName.Text;
            string title = TbTitle.Text;
            string category = TbCategory.Text;

            //Add Rss feedlinks to aggregator
            Feed agregator = new Feed(title, category);
            agregator.Owner = name;
            
            // Only non-empty link boxes are added, so a feed can carry anywhere from zero to five
            // links.
            if(!string.IsNullOrEmpty(Feed1.Text))
                agregator.AddRssLink(Feed1.Text);
            
            if(!string.IsNullOrEmpty(Feed2.Text))
                agregator.AddRssLink(Feed2.Text);
            
            if(!string.IsNullOrEmpty(Feed3.Text))
                agregator.AddRssLink(Feed3.Text);
            
            if(!string.IsNullOrEmpty(Feed4.Text))
                agregator.AddRssLink(Feed4.Text);
            
            if(!string.IsNullOrEmpty(Feed5.Text))
                agregator.AddRssLink(Feed5.Text);

            //Add agregator to AzureStorage DB
            RSSAggregatorContext dataContext = new RSSAggregatorContext(
                    accountInfo);
            // With OverwriteChanges, entities read back through this context take the stored
            // values over any local edits.
            dataContext.MergeOption = System.Data.Services.Client.MergeOption.OverwriteChanges;

            dataContext.AddFeed(agregator);
            // The table insert happens before the blob upload, so if SaveRssInBlob throws, the
            // table entry already exists.
            dataContext.SaveChanges(System.Data.Services.Client.SaveChangesOptions.ContinueOnError);

            // read rss source and write to temp; then upload temp to Blob storge; 
            SaveRssInBlob(agregator);

            
            // The link mirrors the container (category) and blob name (title) used by
            // SaveRssInBlob; for example, category "techno" with title "news" gives
            // "<endpoint>/techno/news".
            FeedLink.NavigateUrl 
                = String.Format
                ("{0}/{1}/{2}",
                    RoleManager.GetConfigurationSetting("BlobStorageEndpoint"),
                    agregator.Category,
                    agregator.Title);
            FeedLink.Text = "Feed will be soon available here!";
            
            dataContext = null;

        }
    }
}
