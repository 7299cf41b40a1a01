/*
 * Wraps blob storage access for the service. It reads blob timestamps and RowCount metadata to
 * decide whether client caches are stale, lists the blobs in a directory of the opendistricts
 * container, and downloads a blob by URL, returning its content compressed. Downloads go through
 * GetCloudFile, which picks text or binary handling by fileType. Each download first passes
 * IsCloudStorageUrl, so only URLs on the CensusStorageURL host or the configured blob endpoint are
 * fetched. Timestamp and metadata lookups build a CloudBlobClient from the base URL alone, while
 * directory listing uses the BlobStorageConnectionString account.
 */
using System;
using System.Collections.Generic;
using System.Text;

using PelvoZa.libSTO;
using PelvoZa.libSvDTO;
using PelvoZa.DataAccess;
using PelvoZa.libSvCommonUtilities;

using System.Net;
using System.IO;

using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.StorageClient;

namespace PelvoZa.libServiceBusinessRules
{
    public static class File
    {
        /// <summary>
        /// The storage base URL, from the setting CensusStorageURL; the service's own storage by default.
        /// </summary>
        public static string CensusStorageURL
        {
            // Read on every access rather than cached; when the environment variable is unset, the
            // fixed default is returned.
            get { return Environment.GetEnvironmentVariable("CensusStorageURL") ?? "https://census-storage.example"; }
        }

        public static FileSTO GetCloudFile(FileInfoDTO fileToGet)
        {
            FileSTO result = null;
            // A null request throws instead of returning a FileSTO with errorMessage, unlike the
            // two download methods below.
            if (fileToGet == null)
            {
                throw new Exception("GetCloudFile failed: No file specified");
            }

            // Only BinaryBlob takes the binary path; every other fileType value is decoded as
            // ASCII text.
            if (fileToGet.fileType == FileInfoFileType.BinaryBlob) //get binary format
            {
                result = GetBlobBinaryFile(fileToGet);
            }
            else //get ascii format
            {
                result = GetBlobTextFile(fileToGet);
            }
            return result;
        }

        /// <summary>
        /// Returns a file on Cloud named in URL parm as a compressed text file.
        /// </summary>
        /// <param name="fileToGet">Info of the file on cloud, including its URL</param>
        /// <returns></returns>
        public static FileSTO GetBlobTextFile(FileInfoDTO fileToGet)
        {
            FileSTO result = new FileSTO();
            try
            {
                // The URL is checked before any network call. A rejected URL becomes errorMessage
                // through the catch below, with fileData left unset.
                if (!IsCloudStorageUrl(fileToGet.url))
                {
                    throw new Exception("GetBlobTextFile failed: file is not located in cloud storage");
                }
                using WebClient webClient = new WebClient();
                byte[] dataBuffer = webClient.DownloadData(fileToGet.url);
                // ASCII decoding turns each byte above 127 into '?', so non-ASCII content is not
                // preserved on this path.
                ASCIIEncoding ascii = new ASCIIEncoding();
                string dataString = ascii.GetString(dataBuffer);
                result.fileInfo = fileToGet;
                result.fileInfo.isCompressed = true;
                // The string overload of Compress is used here, while the binary path passes raw
                // bytes, so the client needs the matching decompression for each.
                result.fileData = CompressionManager.Compress(dataString);
            }
            catch (Exception ex)
            {
                result.errorMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Returns a binary file on Cloud named in URL parm.
        /// </summary>
        /// <param name="fileToGet">Info of the file on cloud, including its URL</param>
        /// <returns></returns>
        public static FileSTO GetBlobBinaryFile(FileInfoDTO fileToGet)
        {
            FileSTO result = new FileSTO(); 
            try
            {
                if (!IsCloudStorageUrl(fileToGet.url))
                {
                    throw new Exception("GetBlobBinaryFile failed: file is not located in cloud storage");
                }
                using WebClient webClient = new WebClient();
                byte[] dataBuffer = webClient.DownloadData(fileToGet.url);
                result.fileInfo = fileToGet;
                result.fileInfo.isCompressed = true;
                // Bytes are compressed exactly as downloaded, without decoding, so arbitrary
                // binary content survives.
                result.fileData = CompressionManager.Compress(dataBuffer);
            }
            catch (Exception ex)
            {
                result.errorMessage = ex.Message;
            }
            return result;
        }

        private static Boolean IsCloudStorageUrl(string url)
        {
            Uri requested;
            // Null, empty or relative URLs are rejected outright.
            if (String.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out requested)) { return false; }
            // CensusStorageURL is always an allowed endpoint. The account's blob endpoint is added
            // when the connection string setting can be read.
            List<Uri> endpoints = new List<Uri> { new Uri(CensusStorageURL) };
            try
            {
                // A failure to read this setting is swallowed, leaving CensusStorageURL as the
                // only endpoint.
                CloudStorageAccount account = CloudStorageAccount.FromConfigurationSetting("BlobStorageConnectionString");
                if (account != null && account.BlobEndpoint != null) { endpoints.Add(account.BlobEndpoint); }
            }
            catch { }
            foreach (Uri endpoint in endpoints)
            {
                // Only scheme, host and port are compared, ignoring case. Any path on a matching
                // host passes, while the same host over a different scheme or port does not.
                if (Uri.Compare(requested, endpoint, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0) { return true; }
            }
            return false;
        }

        public static FileInfoSTO GetBlobFileInfo(string directoryName)
        {
            FileInfoSTO viewSTO = new FileInfoSTO();
            try
            {
                viewSTO.directory = directoryName;
                viewSTO.files = GetCloudDirectoryBlobInfo(CensusStorageURL
                                                        , "opendistricts"
                                                       , directoryName);
            }
            catch (Exception ex)
            {
                viewSTO.errorMessage = ex.Message;
            }
            return viewSTO;
        }

        public static List<FileInfoDTO> GetCloudDirectoryBlobInfo(string baseURL, string container, string directory)
        {
            // Listing uses the credentialed account from BlobStorageConnectionString, unlike
            // GetBlobSubDir, which builds its client from a URL.
            CloudStorageAccount cloudstorageAccount = CloudStorageAccount.FromConfigurationSetting("BlobStorageConnectionString");
            if (cloudstorageAccount == null) { throw new Exception("MyDistrictBuilder's Cloud Storage access credentials are not set up correctly"); }

            CloudBlobClient cloudblobClient = cloudstorageAccount.CreateCloudBlobClient();
            CloudBlobDirectory mycontainerDirectory = cloudblobClient.GetBlobDirectoryReference(container);
            CloudBlobDirectory mysubDirectory = mycontainerDirectory.GetSubdirectory(directory);
            IEnumerable<IListBlobItem> filesInfoList = mysubDirectory.ListBlobs();

            List<FileInfoDTO> results = new List<FileInfoDTO>();
            foreach (var item in filesInfoList)
            {
                FileInfoDTO fileinfo = new FileInfoDTO();
                fileinfo.fileType = FileInfoFileType.BinaryBlob;
                fileinfo.directory = directory;
                // Placeholder name only. An entry is added after its URL and name are read, so
                // items that throw are dropped rather than returned with this name.
                fileinfo.fileName = "Unable to determine filename";
                try
                {
                    fileinfo.url = item.Uri.AbsoluteUri;
                    // The name is the last path segment after unescaping, e.g.
                    // .../opendistricts/Plans/My%20Plan.zip gives My Plan.zip.
                    fileinfo.fileName = Path.GetFileName(Uri.UnescapeDataString(fileinfo.url));
                    results.Add(fileinfo);
                }
                catch { }
            }
            return results;
        }

        public static CloudBlobDirectory GetBlobSubDir(string baseURL, string container, string directory)
        {
            CloudBlobClient cloudblobClient = new CloudBlobClient(baseURL);
            CloudBlobDirectory mycontainerDirectory = cloudblobClient.GetBlobDirectoryReference(container);
            return mycontainerDirectory.GetSubdirectory(directory);
        }

        public static DateTime GetBlockBlobDateTime(string baseURL, string container, string directory, string fileName)
        {
            CloudBlobDirectory mysubDirectory = GetBlobSubDir(baseURL, container, directory);
            CloudBlockBlob blockBlob = mysubDirectory.GetBlockBlobReference(fileName);
            // FetchAttributes loads the blob's properties and metadata from storage before
            // LastModifiedUtc is read; a missing blob throws here for the caller to handle.
            blockBlob.FetchAttributes();
            DateTime answer = blockBlob.Properties.LastModifiedUtc;
            return answer;
        }

        public static Boolean IsFileStale(DateTime clientTimeStampUTC, string blobBaseURL, string blobContainer, string blobDirectory, string blobFileName)
        {
            DateTime dataFileTimestamp = File.GetBlockBlobDateTime(blobBaseURL, blobContainer, blobDirectory, blobFileName);
            // Only a strictly earlier client stamp counts as stale, so a stamp equal to
            // LastModifiedUtc counts as current. The client's time must be UTC for the comparison
            // to hold.
            return clientTimeStampUTC < dataFileTimestamp;
        }

        public static Int32 GetBlockBlobRowCount(string baseURL, string container, string directory, string fileName)
        {
            CloudBlobDirectory mysubDirectory = GetBlobSubDir(baseURL, container, directory);
            CloudBlockBlob blockBlob = mysubDirectory.GetBlockBlobReference(fileName);
            blockBlob.FetchAttributes();
            // A missing RowCount entry yields null, which is mapped to an empty string so that
            // TryParse fails.
            String countStr = blockBlob.Metadata["RowCount"] ?? string.Empty;
            int count = -1;
            if (!Int32.TryParse(countStr, out count))
            {
                // TryParse sets count to 0 on failure, so it is reset to -1, which callers treat
                // as unreadable. For example, RowCount "abc" yields -1 rather than 0.
                count = -1;
            }
            return count;
        }
    }
}
