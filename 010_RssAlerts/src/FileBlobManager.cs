/*
 * Wraps the sample StorageClient blob API in static helpers that store, list, read and delete
 * named byte blobs. Init must run first, since it builds the shared static client that every other
 * method uses. Each operation has an overload taking a container name and one that passes the
 * static DefaultContainerName, which callers must set beforehand. Name listings and reads return
 * null when an exception is caught, while uploads, deletes and property listings let errors reach
 * the caller.
 */
using System;
using Microsoft.Samples.ServiceHosting.StorageClient;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

namespace RssAlerts
{
    public class FileBlobManager
    {
        private const int NumRetries = 3;
        private static BlobStorage _blobStorage;

        /// <summary>
        /// Used by every overload without a container argument, so it must be set before those are
        /// called.
        /// </summary>
        public static string DefaultContainerName;

        public FileBlobManager() {
        }

        public static void Init()
        {
            StorageAccountInfo account = StorageAccountInfo.GetDefaultBlobStorageAccountFromConfiguration();
            try{
               _blobStorage = BlobStorage.Create(account);
                // Failed requests are retried up to NumRetries (3) times, 100 ms apart, and each
                // request may run for up to five minutes.
                _blobStorage.RetryPolicy = RetryPolicies.RetryN(NumRetries, TimeSpan.FromMilliseconds(100));
                _blobStorage.Timeout = TimeSpan.FromMinutes(5);
            }catch (Exception){
                throw;
            }
        }

        public static bool PutFileInBlob(string ContainerName,byte[] FileContent, string FileName)
        {
            BlobContainer LoadContainer = _blobStorage.GetBlobContainer(ContainerName);
            // The container is created on every upload so that the first file sent to a new
            // container does not fail for lack of it.
            LoadContainer.CreateContainer();

            BlobProperties MyBlobProps = new BlobProperties(FileName);
            BlobContents MyContents = new BlobContents(FileContent);
            // Passing false asks the service not to overwrite a blob that already has this name.
            return LoadContainer.CreateBlob(MyBlobProps, MyContents, false);
        }

        public static bool PutFileInBlob(byte[] FileContent, string FileName)
        {
            return PutFileInBlob(DefaultContainerName, FileContent, FileName);
        }

        public static IEnumerable<string> getListFiles(string ContainerName)
        {
            BlobContainer LoadContainer; 
            IEnumerable<string> Result;
            try{
               LoadContainer = _blobStorage.GetBlobContainer(ContainerName);
               LoadContainer.CreateContainer();
               // An empty prefix with false lists every blob in the container, and each entry is
               // cast to BlobProperties to read its name.
               Result= from MyBlobProp in LoadContainer.ListBlobs("", false) select ((BlobProperties)MyBlobProp).Name;
            }catch (Exception){
                Result = null;
            }
            return Result;
        }

        public static IEnumerable<string> getListFiles()
        {
            return getListFiles(DefaultContainerName);
        }

        public static MemoryStream GetFileInBlob(string ContainerName, string FileName)
        {
            try
            {
                BlobContainer LoadContainer = _blobStorage.GetBlobContainer(ContainerName);
                MemoryStream stream = new MemoryStream();
                LoadContainer.GetBlob(FileName,new BlobContents(stream), false);
                // The download leaves the position at the end, so it is rewound for the caller to
                // read from the start.
                stream.Seek(0, SeekOrigin.Begin);
                return stream;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static MemoryStream GetFileInBlob( string FileName)
        {
            return GetFileInBlob(DefaultContainerName, FileName);
        }

        public static bool DeleteFileInBlob(string ContainerName, string Filename)
        {
            BlobContainer LoadContainer = _blobStorage.GetBlobContainer(ContainerName);
             return LoadContainer.DeleteBlob(Filename); 
        }

        public static bool DeleteFileInBlob(string Filename)
        {
            return DeleteFileInBlob(DefaultContainerName, Filename);
        }

        public static IEnumerable<BlobProperties> GetBlobProps(string ContainerName)
        {
            BlobContainer LoadContainer = _blobStorage.GetBlobContainer(ContainerName);
            return from MyBlobProp in LoadContainer.ListBlobs("", false) select (BlobProperties)MyBlobProp;
                   
        }

        public static IEnumerable<BlobProperties> GetBlobProps()
        {
            return GetBlobProps(DefaultContainerName);
        }
    }
}
