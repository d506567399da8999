/*
 * Runs a worker role that repeatedly finds feeds due for update in table storage, renders each one
 * to a local file and uploads it as a public XML blob in a container named after the feed's
 * category. Initialize reads settings, creates the storage clients and tables, and builds the main
 * thread; Start then launches that thread. Each pass of the main loop sleeps a random interval,
 * starts a thread that deletes blobs named in a queue, processes feeds until none are returned,
 * and then sleeps for the configured number of minutes. The storage clients and settings are
 * static fields, so Initialize must run before MainThread uses them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.Services.Client;
using System.IO;
using System.Linq;
using SeldaNex.RssAggregatorBusiness;
using SeldaNex.RssAggregatorBusiness.Queue;
using SeldaNex.Table.RssAggregatorBusiness;
using Microsoft.ServiceHosting.ServiceRuntime;
using Microsoft.Samples.ServiceHosting.StorageClient;
using System.Threading;

namespace SeldaNex.RSSAggregator_WorkerRole
{
    public class WorkerRole : RoleEntryPoint
    {
        private static StorageAccountInfo accountTableInfo;
        private static BlobStorage blobStorage;
        private static QueueDeleteBlob queueDeleteBlob;
        private static Thread mainThread,DeleteBlobThread;
        private static bool isInitialized;
        private static int numberOfPosts;
        private static int timeToSleep;
        

        public override bool Initialize()
        {
            isInitialized = false;

            blobStorage = BlobStorage.Create(StorageAccountInfo.GetDefaultBlobStorageAccountFromConfiguration());
            queueDeleteBlob = new QueueDeleteBlob();
            // TryParse leaves the field at 0 when the setting is missing or not a number, so
            // NumberOfPosts 0 is passed on as-is and TimeToSleep 0 removes the pause between
            // passes.
            int.TryParse(RoleManager.GetConfigurationSetting("NumberOfPosts"), out numberOfPosts);
            int.TryParse(RoleManager.GetConfigurationSetting("TimeToSleep"), out timeToSleep);
            accountTableInfo = StorageAccountInfo.GetAccountInfoFromConfiguration("TableStorageEndpoint");
            
            // Tables are created here so that the queries made later through RSSAggregatorContext
            // find them.
            TableStorage.CreateTablesFromModel(typeof(RSSAggregatorContext), accountTableInfo);

            // The thread is only created here; Start is what runs it.
            mainThread = new Thread(MainThread);

            isInitialized = base.Initialize();
            return isInitialized;
        }


        /// <summary>
        /// Delete old blob from the queue
        /// </summary>
        private static void DeleteBlobs()
        {
            foreach (Message blobToDelete in queueDeleteBlob.GetBlobsToDelete())
            {
                string blob = blobToDelete.ContentAsString();
                RoleManager.WriteToLog("Information", "Request for delete received :" + blob);
                // Each message is read as "container:blob": data[0] names the container and
                // data[1] the blob. A message without a colon leaves data[1] out of range.
                string[] data = blob.Split(':');
                BlobContainer blobContainer = blobStorage.GetBlobContainer(data[0]);
                bool deleted = blobContainer.DeleteBlob(data[1]);
                RoleManager.WriteToLog("Information", "Delete blob " + blob + ":" + deleted);
            }
        }

        public override void Start()
        {
            // Spins without sleeping until Initialize has set isInitialized to true, which happens
            // only when base.Initialize succeeds.
            while (!isInitialized)
            {
            }
            mainThread.Start();
        }

        
        /// <summary>
        /// Reports Healthy whatever the state of the main or delete threads.
        /// </summary>
        public override RoleStatus GetHealthStatus()
        {
            return RoleStatus.Healthy;
        }


        public static void DeleteOldBlobThread()
        {

        }
        /// <summary>
        /// Main thread
        /// </summary>
        public static void MainThread()
        {
            RoleManager.WriteToLog("Information", "Main Thread entry point called");
            int i = 0;

            

            while (true)  
            {

                SleepRandom();
                ////Get delete queue

                DeleteBlobThread = new Thread(DeleteBlobs);
                // A new delete thread starts on each pass and is not joined, so deletions run
                // alongside the feed updates below.
                DeleteBlobThread.Start();    
                
                RoleManager.WriteToLog("Information", "Checking for feeds to update");
                IEnumerable<Feed> feeds;
                var context = new RSSAggregatorContext(accountTableInfo);
                // OverwriteChanges makes each repeated query replace cached entities with the
                // values currently in storage.
                context.MergeOption = System.Data.Services.Client.MergeOption.OverwriteChanges;
                // Only a null result ends this loop; any non-null sequence, even an empty one,
                // triggers another query.
                do
                {
                    feeds = context.GetFeedToUpdate(1, 1);
                    if (feeds != null)
                    {
                        RoleManager.WriteToLog("Information", "Updating  : " + feeds.Count() + " feeds");
                        RoleManager.WriteToLog("Information", "Iteration : " + i++);
                        foreach (var rss in feeds)
                        {
                            context.UpdatedFeed(rss);
                            RoleManager.WriteToLog("Information", "Updating " + rss.Title + " feed");
                            RoleManager.WriteToLog("Information", "Number of feeds : " + rss.GetUrls().Count);
                            SaveRssInBlob(rss);

                        }
                    }
                } while (feeds != null);
                context = null;
                // The setting is in minutes: TimeToSleep 15 gives 15 * 60 * 1000 = 900000 ms.
                Thread.Sleep(timeToSleep*60 * 1000);
                
            }
        }


        

        /// <summary>
        /// Get or create blob container
        /// </summary>
        /// <param name="containerName">Name of blob container</param>
        /// <returns>Blob contianer</returns>
        private static BlobContainer GetContainer(string containerName)
        {
            BlobContainer blobContainer = blobStorage.GetBlobContainer(containerName);
            // This runs on every save, and the container is given public access.
            blobContainer.CreateContainer(null, ContainerAccessControl.Public);
            return blobContainer;
        }

        /// <summary>
        /// Create blob and push it into blob container
        /// </summary>
        /// <param name="rss">Agregator</param>
        public static void SaveRssInBlob(Feed rss)
        {
            NameValueCollection metaData = new NameValueCollection();
            metaData["Id"] = rss.Title;
            // Slashes in the short date are replaced with dashes so they don't act as path
            // separators; a Title of "News" gives "News-", the dashed date, then ".xml".
            metaData["Filename"] = string.Format("{0}-{1}.xml", rss.Title, DateTime.Now.ToShortDateString().Replace('/', '-'));
            metaData["Date"] = DateTime.Now.ToString();
            // The blob is named by the feed title, so each save of a feed targets the same blob;
            // the true passed to CreateBlob below allows replacing it.
            BlobProperties blobProperties = new BlobProperties(rss.Title);
            blobProperties.ContentType = "text/xml";
            blobProperties.Metadata = metaData;
            ILocalResource localStorage = RoleManager.GetLocalResource("rssrepository");
            string fileName = Path.Combine(localStorage.RootPath, metaData["Filename"]);
            // The stream is built from a path under the "rssrepository" local resource and limited
            // by the NumberOfPosts setting.
            Stream stream = rss.GetAgregatorAsStream(fileName, numberOfPosts);
            try
            {
                BlobContents blobContents = new BlobContents(stream);
                GetContainer(rss.Category).CreateBlob(blobProperties, blobContents, true);
            }
            finally
            {
                // Closed after the upload, since BlobContents reads from it, and when it fails.
                stream.Close();
            }
        }

        /// <summary>
        /// Post sleep
        /// </summary>
        public static void SleepRandom()
        {
            Random random = new Random();
            // Next(100) returns 0 to 99 tenths of a second, so the pause is 0 to 9.9 s. The
            // log rounds down: 57 sleeps 5.7 s but is logged as 5.
            int tenthsOfSecond = random.Next(100);
            RoleManager.WriteToLog("Information", "Role will sleep for " + tenthsOfSecond / 10 + " seconds");
            Thread.Sleep(tenthsOfSecond*100);
        }

    }
}
