/*
 * Wraps the storage queue that signals a feed update is wanted. The constructor connects with the
 * configured default queue account and creates the queue when absent. Each message carries empty
 * text, so only its presence matters. Consumers take one signal or a batch, and every signal is
 * deleted once it is read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Samples.ServiceHosting.StorageClient;

namespace SeldaNex.RssAggregatorBusiness.Queue
{
    public class QueueUpdateFeed
    {
        private StorageAccountInfo account;
        private QueueStorage service;
        private MessageQueue queue;

        public MessageQueue Queue
        {
            get
            {
                // Rechecks on each get, recreating the queue if it was removed; the setter
                // bypasses this check.
                if (!queue.DoesQueueExist())
                {
                    queue.CreateQueue(); 
                }
                return queue;
            }
            set { queue = value; }
        }

        public QueueUpdateFeed()
        {
            account = StorageAccountInfo.GetDefaultQueueStorageAccountFromConfiguration();
            service = QueueStorage.Create(account);
            // Queue names are lowercase only.
            queue = service.GetQueue("queueupdateblob");

            if (!queue.DoesQueueExist())
            {
                queue.CreateQueue(); 
            }
        }

        public void PutUpdateFeed()
        {
            // The empty text means a consumer learns only that an update was requested, not which
            // feed.
            Message message = new Message("");
            queue.PutMessage(message);
        }

        public Message GetUpdateFeed()
        {
            Message message = queue.GetMessage();
            // Null means the queue held no signal and is passed back to the caller as is.
            if (message != null)
                queue.DeleteMessage(message);
            return message;
        }

        public IEnumerable<Message> GetUpdateFeeds()
        {
            // The approximate count sets the batch size; zero yields an empty collection instead
            // of calling the service.
            int countMessages = queue.ApproximateCount();
            if (countMessages > 0)
            {
                IEnumerable<Message> messages = queue.GetMessages(countMessages);
                foreach (Message m in messages)
                {
                    queue.DeleteMessage(m);
                }
                return messages;
            }
            else
                return new Collection<Message>();
        }


    }
}
