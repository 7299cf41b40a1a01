// Stand-in for the SDK 1.x surface of the Azure storage client (Microsoft.WindowsAzure and
// Microsoft.WindowsAzure.StorageClient), which no registry serves in that form. It holds only the members
// this project calls and hands the work on to Azure.Storage.Blobs, served here by Azurite on 127.0.0.1.
// As in the SDK, a directory is a blob name prefix ending in '/', ListBlobs() lists one level and
// CloudBlockBlob.Metadata is a NameValueCollection (a missing key reads null).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Microsoft.WindowsAzure.StorageClient;

namespace Microsoft.WindowsAzure
{
    public class CloudStorageAccount
    {
        private readonly BlobServiceClient serviceClient;

        private CloudStorageAccount(string connectionString)
        {
            serviceClient = new BlobServiceClient(connectionString);
        }

        /// <summary>Reads the connection string from the environment variable of that name; null where it is unset.</summary>
        public static CloudStorageAccount FromConfigurationSetting(string settingName)
        {
            string connectionString = Environment.GetEnvironmentVariable(settingName);
            return String.IsNullOrEmpty(connectionString) ? null : new CloudStorageAccount(connectionString);
        }

        public Uri BlobEndpoint { get { return serviceClient.Uri; } }

        public CloudBlobClient CreateCloudBlobClient() { return new CloudBlobClient(serviceClient); }
    }
}

namespace Microsoft.WindowsAzure.StorageClient
{
    public interface IListBlobItem
    {
        Uri Uri { get; }
    }

    public class CloudBlobClient
    {
        private readonly BlobServiceClient serviceClient;

        internal CloudBlobClient(BlobServiceClient serviceClient) { this.serviceClient = serviceClient; }

        /// <summary>An anonymous client: only what the container makes public can be read.</summary>
        public CloudBlobClient(string baseURL) : this(new BlobServiceClient(new Uri(baseURL))) { }

        /// <summary>The container as the top directory.</summary>
        public CloudBlobDirectory GetBlobDirectoryReference(string containerName)
        {
            return new CloudBlobDirectory(serviceClient.GetBlobContainerClient(containerName), String.Empty);
        }
    }

    public class CloudBlobDirectory : IListBlobItem
    {
        private readonly BlobContainerClient container;
        private readonly string prefix;

        internal CloudBlobDirectory(BlobContainerClient container, string prefix)
        {
            this.container = container;
            this.prefix = prefix;
        }

        public Uri Uri { get { return new Uri(container.Uri.AbsoluteUri + "/" + prefix); } }

        public CloudBlobDirectory GetSubdirectory(string name) { return new CloudBlobDirectory(container, prefix + name + "/"); }

        public CloudBlockBlob GetBlockBlobReference(string name) { return new CloudBlockBlob(container.GetBlobClient(prefix + name)); }

        /// <summary>The blobs and subdirectories directly under this directory.</summary>
        public IEnumerable<IListBlobItem> ListBlobs()
        {
            List<IListBlobItem> items = new List<IListBlobItem>();
            foreach (BlobHierarchyItem item in container.GetBlobsByHierarchy(BlobTraits.None, BlobStates.None, "/", prefix))
            {
                items.Add(item.IsPrefix ? new CloudBlobDirectory(container, item.Prefix) : GetBlockBlobReference(item.Blob.Name.Substring(prefix.Length)));
            }
            return items;
        }
    }

    public class BlobProperties
    {
        public DateTime LastModifiedUtc { get; internal set; }
    }

    public class CloudBlockBlob : IListBlobItem
    {
        private readonly BlobClient blob;

        internal CloudBlockBlob(BlobClient blob) { this.blob = blob; }

        public Uri Uri { get { return blob.Uri; } }

        public BlobProperties Properties { get; } = new BlobProperties();

        public NameValueCollection Metadata { get; } = new NameValueCollection();

        /// <summary>Reads the blob's properties and metadata from storage.</summary>
        public void FetchAttributes()
        {
            Azure.Storage.Blobs.Models.BlobProperties stored = blob.GetProperties().Value;
            Properties.LastModifiedUtc = stored.LastModified.UtcDateTime;
            Metadata.Clear();
            foreach (KeyValuePair<string, string> entry in stored.Metadata)
            {
                Metadata[entry.Key] = entry.Value;
            }
        }
    }
}
