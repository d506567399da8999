/*
 * Serves and updates one birthday alert feed per user, kept as a blob. ProcessRequest streams the
 * blob named by the UserId request value to the client. AddAlert loads the blob under the
 * Anniversaire's PartitionKey, or starts a new feed if there is none, appends one item and writes
 * the feed back as Atom XML in UTF-16. The two methods share only the blob key, so UserId must
 * equal the PartitionKey used when alerts were added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Microsoft.Samples.ServiceHosting.StorageClient;
using System.IO;
using System.Text;
using System.Xml;
using System.ServiceModel.Syndication;
using System.ServiceModel;

namespace RssAlerts
{
    public class RssAnniversaire : IHttpHandler
    {

        #region IHttpHandler Members

        public void ProcessRequest(HttpContext context)
        {

            context.Response.ContentType = "application/rss+xml";
            // AddAlert stores the feed as UTF-16.
            context.Response.ContentEncoding = Encoding.Unicode;
            context.Response.Cache.SetCacheability(HttpCacheability.Public);
            // Unbuffered output sends each chunk to the client as soon as it is written.
            context.Response.BufferOutput = false;

            string userId = context.Request["UserId"];

            // A null result skips the copy loop, so an unknown user gets an empty response body.
            MemoryStream ms = FileBlobManager.GetFileInBlob(userId);

            if (ms != null)
            {
                // Copies in 16 KB chunks until Read returns 0 at the end of the stream.
                byte[] buffer = new byte[16 * 1024];
                int read = ms.Read(buffer, 0, buffer.Length);
                while (read > 0)
                {
                    context.Response.OutputStream.Write(buffer, 0, read);
                    read = ms.Read(buffer, 0, buffer.Length);
                }
            }

            // Ends the response here so that nothing else is written after the feed.
            context.Response.End();

        }

        public static void AddAlert(CarnetAnniversaires.Metier.Anniversaire Anniv, string Message)
        {

            MemoryStream ms = FileBlobManager.GetFileInBlob(Anniv.PartitionKey);

            // The title joins first and last name with the month and day parts of the RowKey,
            // separated by an underscore. The Message becomes the item content, and the item has
            // no link.
            SyndicationItem si = new SyndicationItem("Anniversaire de " + Anniv.prenom + " " + Anniv.nom + " le " + CarnetAnniversaires.Metier.Anniversaire.GetMoisFromRowKey(Anniv.RowKey) + "_" + CarnetAnniversaires.Metier.Anniversaire.GetJourFromRowKey(Anniv.RowKey), Message, null);

            SyndicationFeed sf;

            List<SyndicationItem> items;

            // A missing blob and an empty blob both lead to a new feed.
            if (ms != null && ms.Length > 0)
            {

                // on charge d'abord le fil dans le blobstorage, puis on lui ajoute un élément si le fil existe
                sf = SyndicationFeed.Load(XmlReader.Create(ms));
                items = new List<SyndicationItem>();
                items.Add(si);
                // The new item goes last, so items stay in the order they were added.
                sf.Items = sf.Items.Concat(items);


                // et on met à jour le blobstorage
                FileBlobManager.DeleteFileInBlob(Anniv.PartitionKey);

            }
            else
            {
                // on crée un nouveau fil
                sf = new SyndicationFeed("Mes alertes Anniversaire", "Les alertes pour les anniversaires", null);

                items = new List<SyndicationItem>();
                items.Add(si);
                sf.Items = items.AsEnumerable();

            }


            // Uses the server's local time.
            sf.LastUpdatedTime = DateTime.Now;

            // Use Atom feed format
            SyndicationFeedFormatter atomFeedFormatter = new Atom10FeedFormatter(sf);


            // We use a StringBuilder here because the rss feed will most likely be small, and
            // we will need to turn it into a string to save it in the Blob.
            StringBuilder sb = new StringBuilder();

            // Creating an XMLWriter for the StringBuilder
            XmlWriter xml = XmlWriter.Create(sb);

            // Writing the Atom feed to a well-formed XML file
            atomFeedFormatter.WriteTo(xml);

            // Making sure all the data is in the XML file
            xml.Flush();

            // Putting the feed in the blob! I wish I could serialize it directly, but I either don't stream it right or the Syndicationn lib doesn't allow it.
            FileBlobManager.PutFileInBlob(Encoding.Unicode.GetBytes(sb.ToString()), Anniv.PartitionKey);

        }


        public bool IsReusable
        {
            get
            {
                // A new handler instance is created for every request.
                return false;
            }
        }

        #endregion
    }
}
