/*
 * Declares the reply object of each service call: the errorMessage from STOBase plus a payload.
 * Payloads come as plain DTO lists or as byte arrays holding gzipped DataContractSerializer
 * output, which the caller unpacks into the named type, as the example's Unpack does.
 * DistrictShapeClippedSTO stands apart: it is no STOBase but carries a view and district list in,
 * with the reply nested inside.
 */
using System;
using System.Collections.Generic;
using PelvoZa.libSvDTO;

namespace PelvoZa.libSTO
{
    // Service transfer objects: what each call of the service sends back. Like the DTOs they go through
    // DataContractSerializer as plain classes.

    /// <summary>An empty errorMessage marks success.</summary>
    public abstract class STOBase
    {
        /// <summary>
        /// Starts empty, so a reply that no step writes an error into reads as success, and callers
        /// can append it to output unchanged.
        /// </summary>
        public string errorMessage { get; set; } = String.Empty;
    }

    public class LayerSTO : STOBase
    {
        public List<LayerDTO> layerList { get; set; }
    }

    public class CensusGeometrySTO : STOBase
    {
        public int rowCount { get; set; }
        public byte[] packedDataList { get; set; }
    }

    public class DistrictPlanTypeSTO : STOBase
    {
        public byte[] packedDataList { get; set; }
    }

    public class DataDictionarySTO : STOBase
    {
        public List<DataDictionaryDTO> dictionary { get; set; }
    }

    public class DataDictionaryDenominatorSTO : STOBase
    {
        public List<DataDictionaryDenominatorDTO> denominator { get; set; }
    }

    public class DataDictionaryPartSTO : STOBase
    {
        public List<DataDictionaryPartDTO> dictionaryPart { get; set; }
    }

    public class LayerRegionsDataSTO : STOBase
    {
        public int layerID { get; set; }
        public List<RegionDataDTO> regionsDataList { get; set; }
    }

    public class RegionDataListSTO : STOBase
    {
        public int layerID { get; set; }
        public List<RegionDataNameAndValueDTO> regionDataList { get; set; }
    }

    public class DistrictDataSummarySTO : STOBase
    {
        public int districtID { get; set; }
        /// <summary>
        /// Values here are district totals, which RegionDataDTO marks with regionID -1; the example
        /// prints only dictionary ID and value.
        /// </summary>
        public List<RegionDataDTO> districtDataSummaryList { get; set; }
    }

    public class RegionIDsSTO : STOBase
    {
        public int layerID { get; set; }
        /// <summary>The serialized, compressed List&lt;int&gt; of region IDs.</summary>
        public byte[] compressedRegionIDList { get; set; }
    }

    public class RegionsShapesSTO : STOBase
    {
        public int layerID { get; set; }
        /// <summary>The serialized, compressed List&lt;RegionDTO&gt;.</summary>
        public byte[] compressedRegionList { get; set; }
    }

    /// <summary>The map view asked for, and the shapes in it.</summary>
    public class RegionShapesInViewSTO : RegionsShapesSTO
    {
        /// <summary>
        /// Web-map zoom: at zoom z one pixel spans 360/(256·2^z) degrees, about 0.00137 at zoom 10,
        /// the tolerance GetRegionListShapes simplifies with.
        /// </summary>
        public double zoomLevel { get; set; }
        /// <summary>
        /// The order here is north, east, south, west, unlike BoundingBoxDTO's constructor, which
        /// takes north, west, south, east; swapping them mirrors the view.
        /// </summary>
        public double north { get; set; }
        public double east { get; set; }
        public double south { get; set; }
        public double west { get; set; }
    }

    public class DistrictShapeSTO : STOBase
    {
        public int districtID { get; set; }
        public MapMultiShapeDTO mapMultiShapeDTO { get; set; }
        public byte[] mapMultiShapeDTOCompressed { get; set; }
        public PointDTO centerPoint { get; set; }
        public BoundingBoxDTO districtShapeBoundingBox { get; set; }
        /// <summary>
        /// GetDistrictSubshapes and GetDistrictHoles build lists of this kind, largest box area
        /// first, so index 0 is the biggest.
        /// </summary>
        public List<BoundingBoxDTO> districtSubShapeList { get; set; }
        public List<BoundingBoxDTO> districtHolesList { get; set; }
    }

    /// <summary>The map view and the district's compressed "layer,uog,..." list; districtShapeSTO holds the answer.</summary>
    public class DistrictShapeClippedSTO
    {
        public int districtID { get; set; }
        /// <summary>
        /// CompressionManager.Compress of "layer,region" pairs: "2,1,2,2" is regions 1 and 2 of
        /// layer 2.
        /// </summary>
        public byte[] compressedShapeList { get; set; }
        public double north { get; set; }
        public double east { get; set; }
        public double south { get; set; }
        public double west { get; set; }
        /// <summary>
        /// This class has no errorMessage of its own, so a failure shows up only in the nested
        /// STO's errorMessage.
        /// </summary>
        public DistrictShapeSTO districtShapeSTO { get; set; }
    }

    public class ShapeUogidSTO : STOBase
    {
        public int districtID { get; set; }
        /// <summary>
        /// A plain list, not a compressed byte array like RegionIDsSTO's.
        /// </summary>
        public List<int> uogidList { get; set; }
    }

    public class ACSDistrictSummaryReportDefinitionSTO : STOBase
    {
        /// <summary>The serialized, compressed ACSDistrictSummaryReportDefinitionListDTO.</summary>
        public byte[] results { get; set; }
    }

    public class ACSDistrictSummaryReportSTO : STOBase
    {
        public List<ACSDistrictSummaryDataDTO> dataSummary { get; set; }
    }

    public class FileSTO : STOBase
    {
        public FileInfoDTO fileInfo { get; set; }
        public byte[] fileData { get; set; }
    }

    public class FileInfoSTO : STOBase
    {
        public string directory { get; set; }
        public List<FileInfoDTO> files { get; set; }
    }
}
