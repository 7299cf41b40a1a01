/*
 * Checks the storage jobs against a local blob server, reached through the connection string in
 * the environment setting BlobStorageConnectionString. StorageBlobs is the xUnit class fixture,
 * built before the StorageTests facts run. It uploads a timestamp blob carrying a RowCount
 * metadata entry, plus one text and one binary test file. The facts then read those blobs back
 * through the library.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Xunit;

using PelvoZa.libServiceBusinessRules;
using PelvoZa.libSTO;
using PelvoZa.libSvCommonUtilities;
using PelvoZa.libSvDTO;

/// <summary>Puts the blobs that the storage jobs read into the local blob server (the setting BlobStorageConnectionString).</summary>
public class StorageBlobs
{
    public static readonly byte[] Binary = { 0, 1, 2, 200, 255, 128 };
    public const string Text = "layer,region\n2,5\n";

    public StorageBlobs()
    {
        BlobContainerClient container = new BlobServiceClient(Environment.GetEnvironmentVariable("BlobStorageConnectionString")).GetBlobContainerClient("opendistricts");
        // Blob-level public access allows anonymous reads by blob URL, as a CloudBlobClient built
        // from a base URL needs.
        container.CreateIfNotExists(PublicAccessType.Blob);
        BlobClient timestamp = container.GetBlobClient("DataFileTimestamps/CensusGeometry.txt");
        // Uploading with overwrite replaces the blob and its metadata on each run, so the metadata
        // must be set afterwards. The upload also moves the blob's last-modified time to now,
        // which the geometry fact compares against.
        timestamp.Upload(BinaryData.FromString(""), true);
        timestamp.SetMetadata(new Dictionary<string, string> { { "RowCount", "11" } });
        container.GetBlobClient("testfiles/plan.txt").Upload(BinaryData.FromString(Text), true);
        container.GetBlobClient("testfiles/plan.bin").Upload(BinaryData.FromBytes(Binary), true);
    }
}

public class StorageTests : IClassFixture<StorageBlobs>
{
    private static FileInfoDTO Request(string name, FileInfoFileType type)
    {
        // Builds the URL from the library's own storage base URL, so the file is addressed within
        // the configured storage.
        return new FileInfoDTO { url = File.CensusStorageURL + "/opendistricts/testfiles/" + name, fileType = type };
    }

    [Fact]
    public void CensusGeometryIsSentOnlyWhenTheClientsCopyIsOld()
    {
        // A client copy dated an hour ago is older than the timestamp blob just uploaded, so rows
        // are sent. A copy dated an hour ahead gets only the row count, and its packed list is
        // null.
        CensusGeometrySTO old = CensusGeometry.GetCensusGeometry(DateTime.UtcNow.AddHours(-1));
        Assert.Equal("", old.errorMessage);
        Assert.Equal(11, old.rowCount);
        List<CensusGeometryDTO> rows = Packed.Unpack<CensusGeometryListDTO>(old.packedDataList).censusGeometryList;
        Assert.Equal(11, rows.Count);
        Assert.Equal("POLYGON((-99.25 30.75,-99.25 31.25,-98.75 31.25,-98.75 30.75,-99.25 30.75))", rows.Single(row => row.layerID == 2 && row.regionID == 5).shapeWKT);

        CensusGeometrySTO current = CensusGeometry.GetCensusGeometry(DateTime.UtcNow.AddHours(1));
        Assert.Equal(11, current.rowCount);
        Assert.Null(current.packedDataList);
    }

    [Fact]
    public void CloudFilesAreDownloadedAsTextAndBinary()
    {
        FileSTO text = File.GetCloudFile(Request("plan.txt", FileInfoFileType.TextBlob));
        Assert.Equal("", text.errorMessage);
        // Text files come back compressed and flagged isCompressed, and are read through
        // CompressionManager.Decompress; the binary file is checked as plain GZip through
        // Packed.Gunzip.
        Assert.True(text.fileInfo.isCompressed);
        Assert.Equal(StorageBlobs.Text, CompressionManager.Decompress(text.fileData));

        FileSTO binary = File.GetCloudFile(Request("plan.bin", FileInfoFileType.BinaryBlob));
        Assert.Equal("", binary.errorMessage);
        Assert.Equal(StorageBlobs.Binary, Packed.Gunzip(binary.fileData));
    }

    [Fact]
    public void FileOffTheStorageIsRefused()
    {
        FileSTO result = File.GetCloudFile(new FileInfoDTO { url = "https://elsewhere.example/opendistricts/plan.txt", fileType = FileInfoFileType.TextBlob });
        Assert.Equal("GetBlobTextFile failed: file is not located in cloud storage", result.errorMessage);
        Assert.Null(result.fileData);
    }

    [Fact]
    public void DirectoryListingNamesItsFiles()
    {
        // The blob service lists names in lexical order, so plan.bin comes before plan.txt; the
        // directory name is given without a trailing slash.
        FileInfoSTO sto = File.GetBlobFileInfo("testfiles");
        Assert.Equal("", sto.errorMessage);
        Assert.Equal(new[] { "plan.bin", "plan.txt" }, sto.files.Select(file => file.fileName));
        Assert.Equal(File.CensusStorageURL + "/opendistricts/testfiles/plan.txt", sto.files[1].url);
    }
}
