/*
 * Reads the "DataConnectionString" setting once at startup, keeps a shared queue client, and makes
 * sure the "tweetstosearch" queue exists.
 */
using System;
using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.StorageClient;
namespace MyCloudHelpers
{
    /// <summary>
    /// This class is used to init queue service 
    /// </summary>
    public static class QueueHelper
    {
        /// <summary>
        /// Stays null until AppStart succeeds, so AppStart must run before other code uses this
        /// client.
        /// </summary>
        public static Microsoft.WindowsAzure.StorageClient.CloudQueueClient queueStorage;
    
        public static void AppStart()
        {
            try
            {
                CloudStorageAccount storageAccount = CloudStorageAccount.FromConfigurationSetting("DataConnectionString");
                queueStorage = storageAccount.CreateCloudQueueClient();
                            //Create a queue client for interacting with the queue service

                CloudQueue queue = queueStorage.GetQueueReference("tweetstosearch");
                // Creates the queue only when it is absent, so repeated startups reuse the
                // existing queue.
                queue.CreateIfNotExist();
            }
            catch (Exception)
            {
                // Any failure above, from reading the setting to creating the queue, surfaces as
                // this one message.
                throw new Exception("The Windows Azure storage services cannot be contacted via the current account configuration or the local development storage tool is not running. Please start the development storage tool if you run the service locally!");
            }
        }
    }
}
