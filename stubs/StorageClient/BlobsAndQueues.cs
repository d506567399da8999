// Stand-in for the blob and queue part of Microsoft.Samples.ServiceHosting.StorageClient (sample
// library of the early Windows Azure SDK, not served by any registry). Only the members this program
// calls; the work is handed on to the storage emulator (Azurite) through WindowsAzure.Storage.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Queue;

namespace Microsoft.Samples.ServiceHosting.StorageClient
{
    public enum ContainerAccessControl
    {
        Private,
        Public
    }

    public class BlobStorage
    {
        private readonly CloudBlobClient client;

        /// <summary>
        /// Mono's HttpWebRequest, on a connection kept alive, now and then fails a request that the
        /// emulator has carried out, and the storage library then sends it again (a deleted message
        /// answers 404 the second time): every request here gets a connection of its own.
        /// </summary>
        static BlobStorage()
        {
            OperationContext.GlobalSendingRequest += CloseAfterResponse;
        }

        internal static void CloseAfterResponse(object sender, RequestEventArgs e)
        {
            e.Request.KeepAlive = false;
        }

        private BlobStorage(StorageAccountInfo account)
        {
            client = new CloudBlobClient(account.BaseUri, new StorageCredentials(account.AccountName, account.Base64Key));
            RetryPolicy = action => action();
        }

        public static BlobStorage Create(StorageAccountInfo account)
        {
            return new BlobStorage(account);
        }

        public RetryPolicy RetryPolicy { get; set; }

        public TimeSpan Timeout
        {
            get { return client.DefaultRequestOptions.ServerTimeout ?? TimeSpan.FromSeconds(90); }
            set { client.DefaultRequestOptions.ServerTimeout = value; }
        }

        public BlobContainer GetBlobContainer(string containerName)
        {
            return new BlobContainer(client.GetContainerReference(containerName), this);
        }
    }

    public class BlobProperties
    {
        public BlobProperties(string name)
        {
            Name = name;
            Metadata = new NameValueCollection();
        }

        public string Name { get; private set; }
        public string ContentType { get; set; }
        public NameValueCollection Metadata { get; set; }
        public Uri Uri { get; internal set; }
    }

    public class BlobContents
    {
        public BlobContents(Stream stream)
        {
            Stream = stream;
        }

        public BlobContents(byte[] value)
            : this(new MemoryStream(value))
        {
        }

        public Stream Stream { get; private set; }
    }

    public class BlobContainer
    {
        private readonly CloudBlobContainer container;
        private readonly BlobStorage storage;

        internal BlobContainer(CloudBlobContainer container, BlobStorage storage)
        {
            this.container = container;
            this.storage = storage;
        }

        /// <summary>True when created, false when it existed already.</summary>
        public bool CreateContainer()
        {
            return CreateContainer(null, ContainerAccessControl.Private);
        }

        public bool CreateContainer(NameValueCollection metadata, ContainerAccessControl accessControl)
        {
            bool created = false;
            var access = accessControl == ContainerAccessControl.Public ? BlobContainerPublicAccessType.Container : BlobContainerPublicAccessType.Off;
            // The metadata argument is never read here, so the container gets no metadata, while
            // the sample library stores it as the container's metadata.
            storage.RetryPolicy(() => created = container.CreateIfNotExists(access));
            return created;
        }

        /// <summary>False when the blob exists and overwrite is false.</summary>
        public bool CreateBlob(BlobProperties properties, BlobContents contents, bool overwrite)
        {
            CloudBlockBlob blob = container.GetBlockBlobReference(properties.Name);
            blob.Properties.ContentType = properties.ContentType;
            if (properties.Metadata != null)
                foreach (string key in properties.Metadata)
                    blob.Metadata[key] = properties.Metadata[key];
            try
            {
                storage.RetryPolicy(() => blob.UploadFromStream(contents.Stream, overwrite ? null : AccessCondition.GenerateIfNotExistsCondition()));
            }
            catch (StorageException e) when (e.RequestInformation.HttpStatusCode == 409)
            {
                return false;
            }
            properties.Uri = blob.Uri;
            return true;
        }

        /// <summary>Writes the blob into the contents' stream; throws when there is no such blob.</summary>
        public BlobProperties GetBlob(string name, BlobContents contents, bool transferAsRunningBlocks)
        {
            // transferAsRunningBlocks is ignored in this stub, and the download is always left
            // whole to the storage library; the sample library used it to fetch the blob in
            // pieces, retrying a smaller piece on failure.
            CloudBlockBlob blob = container.GetBlockBlobReference(name);
            storage.RetryPolicy(() => blob.DownloadToStream(contents.Stream));
            return ToProperties(blob);
        }

        public bool DeleteBlob(string name)
        {
            bool deleted = false;
            storage.RetryPolicy(() => deleted = container.GetBlockBlobReference(name).DeleteIfExists());
            return deleted;
        }

        public IEnumerable<object> ListBlobs(string prefix, bool combineCommonPrefixes)
        {
            // Only block blobs are kept, so with combineCommonPrefixes true the common prefixes
            // are dropped, whereas the sample library returns them as strings next to the
            // BlobProperties.
            return container.ListBlobs(prefix, !combineCommonPrefixes, BlobListingDetails.Metadata)
                .OfType<CloudBlockBlob>().Select(ToProperties).ToList();
        }

        private static BlobProperties ToProperties(CloudBlockBlob blob)
        {
            var properties = new BlobProperties(blob.Name) { ContentType = blob.Properties.ContentType, Uri = blob.Uri };
            foreach (var pair in blob.Metadata)
                properties.Metadata[pair.Key] = pair.Value;
            return properties;
        }
    }

    public class QueueStorage
    {
        private readonly CloudQueueClient client;

        static QueueStorage()
        {
            OperationContext.GlobalSendingRequest += BlobStorage.CloseAfterResponse;
        }

        private QueueStorage(StorageAccountInfo account)
        {
            client = new CloudQueueClient(account.BaseUri, new StorageCredentials(account.AccountName, account.Base64Key));
        }

        public static QueueStorage Create(StorageAccountInfo account)
        {
            return new QueueStorage(account);
        }

        public MessageQueue GetQueue(string queueName)
        {
            return new MessageQueue(client.GetQueueReference(queueName));
        }
    }

    public class Message
    {
        public Message(string content)
        {
            CloudMessage = new CloudQueueMessage(content);
        }

        internal Message(CloudQueueMessage message)
        {
            CloudMessage = message;
        }

        internal CloudQueueMessage CloudMessage { get; private set; }

        public string ContentAsString()
        {
            return CloudMessage.AsString;
        }
    }

    public class MessageQueue
    {
        private const int MaxMessagesPerRequest = 32;
        private readonly CloudQueue queue;

        internal MessageQueue(CloudQueue queue)
        {
            this.queue = queue;
        }

        public bool DoesQueueExist()
        {
            return queue.Exists();
        }

        public bool CreateQueue()
        {
            return queue.CreateIfNotExists();
        }

        public bool PutMessage(Message message)
        {
            queue.AddMessage(message.CloudMessage);
            return true;
        }

        /// <summary>Null when the queue is empty.</summary>
        public Message GetMessage()
        {
            CloudQueueMessage message = queue.GetMessage();
            return message == null ? null : new Message(message);
        }

        public IEnumerable<Message> GetMessages(int numberOfMessages)
        {
            var messages = new List<Message>();
            while (messages.Count < numberOfMessages)
            {
                var batch = queue.GetMessages(Math.Min(MaxMessagesPerRequest, numberOfMessages - messages.Count)).ToList();
                if (batch.Count == 0)
                    break;
                messages.AddRange(batch.Select(m => new Message(m)));
            }
            return messages;
        }

        public bool DeleteMessage(Message message)
        {
            queue.DeleteMessage(message.CloudMessage);
            return true;
        }

        public int ApproximateCount()
        {
            queue.FetchAttributes();
            return queue.ApproximateMessageCount ?? 0;
        }
    }
}
