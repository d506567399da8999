// Stand-in for the table part of Microsoft.Samples.ServiceHosting.StorageClient, the sample storage
// library of the early Windows Azure SDK, which no registry serves. Only the members this program
// calls. Tables are read and written by DataServiceContext (the Atom protocol of the Table service),
// here answered by the TableServer stand-in at the TableStorageEndpoint setting.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Services.Client;
using System.Data.Services.Common;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Microsoft.Samples.ServiceHosting.StorageClient
{
    public class StorageAccountInfo
    {
        public StorageAccountInfo(Uri baseUri, string accountName, string base64Key)
        {
            BaseUri = baseUri;
            AccountName = accountName;
            Base64Key = base64Key;
        }

        /// <summary>Endpoint with the account, e.g. http://127.0.0.1:10002/devstoreaccount1.</summary>
        public Uri BaseUri { get; private set; }
        public string AccountName { get; private set; }
        public string Base64Key { get; private set; }

        /// <summary>Null when the endpoint setting is missing.</summary>
        public static StorageAccountInfo GetAccountInfoFromConfiguration(string endpointSettingName)
        {
            string endpoint = ConfigurationManager.AppSettings[endpointSettingName];
            if (string.IsNullOrEmpty(endpoint))
                return null;
            return new StorageAccountInfo(new Uri(endpoint.TrimEnd('/')),
                ConfigurationManager.AppSettings["AccountName"], ConfigurationManager.AppSettings["AccountSharedKey"]);
        }

        public static StorageAccountInfo GetDefaultBlobStorageAccountFromConfiguration()
        {
            return GetAccountInfoFromConfiguration("BlobStorageEndpoint");
        }

        public static StorageAccountInfo GetDefaultQueueStorageAccountFromConfiguration()
        {
            return GetAccountInfoFromConfiguration("QueueStorageEndpoint");
        }
    }

    public delegate void RetryPolicy(Action action);

    public static class RetryPolicies
    {
        /// <summary>Runs the action again, up to numberOfRetries times, while it fails for want of an answer or with a 5xx.</summary>
        public static RetryPolicy RetryN(int numberOfRetries, TimeSpan intervalBetweenRetries)
        {
            return action =>
            {
                for (int attempt = 0; ; attempt++)
                {
                    try
                    {
                        action();
                        return;
                    }
                    catch (Exception e) when (attempt < numberOfRetries && IsTransient(e))
                    {
                        Thread.Sleep(intervalBetweenRetries);
                    }
                }
            };
        }

        private static bool IsTransient(Exception e)
        {
            var storage = e as Microsoft.WindowsAzure.Storage.StorageException;
            return storage != null && (storage.RequestInformation.HttpStatusCode == 0 || storage.RequestInformation.HttpStatusCode >= 500);
        }
    }

    [DataServiceKey("PartitionKey", "RowKey")]
    public abstract class TableStorageEntity
    {
        public virtual string PartitionKey { get; set; }
        public virtual string RowKey { get; set; }
        public DateTime Timestamp { get; set; }
    }

    public class TableStorageDataServiceContext : DataServiceContext
    {
        public TableStorageDataServiceContext(StorageAccountInfo accountInfo)
            : base(accountInfo.BaseUri)
        {
            IgnoreMissingProperties = true;
            // A key lookup that finds nothing answers an empty result, not an error.
            IgnoreResourceNotFoundException = true;
            // Read-only properties (such as an id made of the keys) are not stored.
            WritingEntity += (sender, e) =>
            {
                foreach (XElement property in e.Data.Descendants(Metadata + "properties").Elements().ToList())
                {
                    PropertyInfo info = e.Entity.GetType().GetProperty(property.Name.LocalName);
                    if (info != null && info.GetSetMethod() == null)
                        property.Remove();
                }
            };
        }

        private static readonly XNamespace Metadata = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

        public RetryPolicy RetryPolicy { get; set; }
    }

    public class TableStorageDataServiceQuery<T>
    {
        private readonly DataServiceQuery<T> query;

        public TableStorageDataServiceQuery(DataServiceQuery<T> query)
        {
            this.query = query;
        }

        /// <summary>All results at once: the table service here answers a query whole, with no continuation.</summary>
        public IEnumerable<T> ExecuteAllWithRetries()
        {
            return query.Execute().ToList();
        }
    }

    public static class TableStorage
    {
        /// <summary>One table per public IQueryable&lt;T&gt; property of the context type, named after the property.</summary>
        public static void CreateTablesFromModel(Type serviceContextType, StorageAccountInfo account)
        {
            foreach (var property in serviceContextType.GetProperties())
            {
                if (!property.PropertyType.IsGenericType || property.PropertyType.GetGenericTypeDefinition() != typeof(IQueryable<>))
                    continue;
                string entry = "<?xml version=\"1.0\" encoding=\"utf-8\"?><entry xmlns=\"http://www.w3.org/2005/Atom\" "
                    + "xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\" "
                    + "xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\"><content type=\"application/xml\">"
                    + "<m:properties><d:TableName>" + property.Name + "</d:TableName></m:properties></content></entry>";
                var client = new WebClient();
                client.Headers[HttpRequestHeader.ContentType] = "application/atom+xml";
                try
                {
                    client.UploadData(account.BaseUri + "/Tables", Encoding.UTF8.GetBytes(entry));
                }
                catch (WebException e) when (e.Response != null && ((HttpWebResponse)e.Response).StatusCode == HttpStatusCode.Conflict)
                {
                    // The table exists already.
                }
            }
        }
    }
}
