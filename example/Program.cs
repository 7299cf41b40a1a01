// Calls the library the way the census data service does, on the sample data, and prints what comes back.
// The settings (CensusDataConnectionString, ...) come from the environment: see the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;

using PelvoZa.libServiceBusinessRules;
using PelvoZa.libSTO;
using PelvoZa.libSvCommonUtilities;
using PelvoZa.libSvDTO;

public static class Program
{
    public static void Main()
    {
        // Each call returns an STO whose errorMessage starts empty, so on success these lines
        // print only their label. A null list counts as no layers.
        LayerSTO layers = AppLayers.GetLayers();
        Console.WriteLine("Layers: " + layers.errorMessage);
        foreach (LayerDTO layer in layers.layerList ?? new List<LayerDTO>())
        {
            Console.WriteLine("  " + layer.layerID + " " + layer.name);
        }

        // After the layer ID the arguments go north, east, south, west, as the printed line spells
        // out; this view spans 0.6 degrees each way.
        RegionIDsSTO inView = BoundingBoxRegions.GetRegionIDsInView(2, 30.9, -99.1, 30.3, -99.7);
        List<int> regionIDs = Unpack<List<int>>(inView.compressedRegionIDList);
        Console.WriteLine("Layer 2 regions in the view N 30.9 E -99.1 S 30.3 W -99.7: " + String.Join(",", regionIDs) + inView.errorMessage);

        // The found regions go as gzipped comma-joined text. The layer list "2,2,2" pairs by
        // position with the dictionary list "4,5,6", asking for entries 4, 5 and 6, each from
        // layer 2.
        DistrictDataSummarySTO summary = DistrictDataSummary.GetDistrictDataSummary(1, CompressionManager.Compress(String.Join(",", regionIDs)), "2,2,2", "4,5,6");
        Console.WriteLine("District 1 of those regions: " + summary.errorMessage);
        foreach (RegionDataDTO total in summary.districtDataSummaryList ?? new List<RegionDataDTO>())
        {
            Console.WriteLine("  dictionary entry " + total.dataDictionaryID + ": " + total.dataValue);
        }

        // The list alternates layer and region: "2,1,2,2,2,4,2,5" names regions 1, 2, 4 and 5 of
        // layer 2. Unlike the summary call, the district ID comes second here.
        DistrictShapeSTO shape = DistrictShape.GetDistrictShape(CompressionManager.Compress("2,1,2,2,2,4,2,5"), 1);
        BoundingBoxDTO box = shape.districtShapeBoundingBox;
        Console.WriteLine("District 1 shape: " + shape.errorMessage);
        // Only the box is checked; the label point and sub-shape list are read as if they are set
        // whenever the box is.
        if (box != null)
        {
            Console.WriteLine("  bounding box N " + box.northWest.latitude + " W " + box.northWest.longitude + " S " + box.southEast.latitude + " E " + box.southEast.longitude
                + ", label at " + shape.centerPoint.latitude + ", " + shape.centerPoint.longitude + ", " + shape.districtSubShapeList.Count + " sub-shape(s)");
        }
    }

    /// <summary>
    /// Reverses the service's packing: gunzip, then DataContractSerializer for T, which must be the
    /// type that was serialized. A null array gives default(T).
    /// </summary>
    private static T Unpack<T>(byte[] packed)
    {
        if (packed == null) { return default(T); }
        using (Stream data = new GZipStream(new MemoryStream(packed), CompressionMode.Decompress))
        {
            return (T)new DataContractSerializer(typeof(T)).ReadObject(data);
        }
    }
}
