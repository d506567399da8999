/*
 * Wraps one storage queue of blob URLs waiting to be deleted. The constructor connects with the
 * default queue account from configuration and creates the queue if it is missing. Producers
 * enqueue a URL as message text, and consumers take one message or a batch, deleting each from the
 * queue as soon as it is read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Samples.ServiceHosting.StorageClient;

namespace SeldaNex.RssAggregatorBusiness.Queue
{
    public class QueueDeleteBlob
    {
        private StorageAccountInfo account;
        private QueueStorage service;
        private MessageQueue queue;

        /// <summary>
        /// The getter checks on every access, so it recreates the queue if it vanished after
        /// construction; the setter assigns without any check.
        /// </summary>
        public MessageQueue Queue
        {
            get
            {
                if (!queue.DoesQueueExist())
                {
                    queue.CreateQueue(); 
                }
                return queue;
            }
            set { queue = value; }
        }

        public QueueDeleteBlob()
        {
            account = StorageAccountInfo.GetDefaultQueueStorageAccountFromConfiguration();
            service = QueueStorage.Create(account);
            queue = service.GetQueue("queuedeleteblob");

            if (!queue.DoesQueueExist())
            {
                queue.CreateQueue(); 
            }
        }

        public void PutDeleteBlobInWaitList(string bloburl)
        {
            Message message = new Message(bloburl);
            queue.PutMessage(message);
        }

        public Message GetBlobToDelete()
        {
            Message message = queue.GetMessage();
            // A null result means nothing was available; it is returned unchanged, so callers must
            // test for null.
            if (message != null)
                queue.DeleteMessage(message);
            return message;
        }

        public IEnumerable<Message> GetBlobsToDelete()
        {
            // The count only sizes the batch request; zero or less skips the fetch and returns an
            // empty collection, never null.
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
