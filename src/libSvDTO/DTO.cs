/*
 * Defines the data the service exchanges: layers, regions and their values, the data dictionary,
 * plan types, map geometry, files and ACS report lines. Regions are keyed by a layer and region ID
 * pair, and dictionary entries belong to a layer and a part. Values travel as strings whatever
 * they measure, so sums arrive as text. Geometry builds up from PointDTO into rings, polygons with
 * holes, multi-shapes and north-west/south-east boxes.
 */
using System.Collections.Generic;

namespace PelvoZa.libSvDTO
{
    // Data transfer types of the service. They go through DataContractSerializer as plain classes:
    // public read/write members and a parameterless constructor.

    public class LayerDTO
    {
        public int layerID { get; set; }
        public string name { get; set; }
    }

    public class CensusGeometryDTO
    {
        public int layerID { get; set; }
        public int regionID { get; set; }
        /// <summary>
        /// Y is latitude and X longitude, matching SqlGeometry's axes; shapeWKT puts longitude
        /// first, as in "POINT(-99.7 30.3)".
        /// </summary>
        public double centerLatY { get; set; }
        public double centerLngX { get; set; }
        public string shapeWKT { get; set; }
    }

    public class CensusGeometryListDTO
    {
        public List<CensusGeometryDTO> censusGeometryList { get; set; }
    }

    public class DataDictionaryDTO
    {
        public int dataDictionaryID { get; set; }
        public int layerID { get; set; }
        public int partID { get; set; }
        public string name { get; set; }
    }

    public class DataDictionaryDenominatorDTO
    {
        public int dataDictionaryID { get; set; }
        /// <summary>
        /// This ID is another dictionary entry. The DAL query returns only entries whose
        /// denominator is not null, so no placeholder value appears here.
        /// </summary>
        public int denominatorID { get; set; }
    }

    public class DataDictionaryPartDTO
    {
        public int partID { get; set; }
        public string name { get; set; }
    }

    /// <summary>One value of one dictionary entry for a region; regionID is -1 for a district total.</summary>
    public class RegionDataDTO
    {
        public int regionID { get; set; }
        public int layerID { get; set; }
        public int dataDictionaryID { get; set; }
        /// <summary>
        /// Kept as text. A district total is the numeric sum turned to text, so "10" and "5" give
        /// "15", and it is "0" when no listed region has a value.
        /// </summary>
        public string dataValue { get; set; }
    }

    public class RegionDataNameAndValueDTO
    {
        public string name { get; set; }
        public string dataValue { get; set; }
    }

    public class DistrictPlanTypeDTO
    {
        public int planTypeID { get; set; }
        public string name { get; set; }
    }

    public class DistrictPlanTypeListDTO
    {
        public List<DistrictPlanTypeDTO> districtPlanTypeList { get; set; }
    }

    public class PointDTO
    {
        public double latitude { get; set; }
        public double longitude { get; set; }

        public PointDTO() { }

        /// <summary>
        /// Latitude comes first, the reverse of geometry X/Y, so code building from SqlGeometry
        /// passes (STY, STX).
        /// </summary>
        public PointDTO(double latitude, double longitude)
        {
            this.latitude = latitude;
            this.longitude = longitude;
        }
    }

    public class BoundingBoxDTO
    {
        public PointDTO northWest { get; set; }
        public PointDTO southEast { get; set; }

        public BoundingBoxDTO() { }

        /// <summary>
        /// Argument order is north, west, south, east: the example view is new BoundingBoxDTO(30.9,
        /// -99.7, 30.3, -99.1).
        /// </summary>
        public BoundingBoxDTO(double north, double west, double south, double east)
        {
            northWest = new PointDTO(north, west);
            southEast = new PointDTO(south, east);
        }
    }

    /// <summary>
    /// Polygon is the only kind, and ToMapMultiShapeDTO keeps only the Polygon parts of a geometry.
    /// </summary>
    public enum MapMultiShapeType { Polygon }

    /// <summary>One polygon: its exterior ring and its holes.</summary>
    public class MapMultiShapeEntryDTO
    {
        /// <summary>
        /// The points follow the ring's stored order, and the ring is closed, so the last point
        /// repeats the first.
        /// </summary>
        public List<PointDTO> ExteriorRing { get; set; }
        public List<List<PointDTO>> InteriorRings { get; set; }
    }

    public class MapMultiShapeDTO
    {
        public MapMultiShapeType shapeType { get; set; }
        public List<MapMultiShapeEntryDTO> shapeList { get; set; }
    }

    public class RegionDTO
    {
        public int regionID { get; set; }
        public string name { get; set; }
        public double centerLatY { get; set; }
        public double centerLngX { get; set; }
        public BoundingBoxDTO boundingBox { get; set; }
        public MapMultiShapeDTO mapMultiShapeDTO { get; set; }
    }

    public enum FileInfoFileType { TextBlob, BinaryBlob }

    public class FileInfoDTO
    {
        public FileInfoFileType fileType { get; set; }
        public string directory { get; set; }
        public string fileName { get; set; }
        public string url { get; set; }
        public bool isCompressed { get; set; }
    }

    public class ACSDistrictSummaryReportDefinitionDTO
    {
        public string tableID { get; set; }
        public int dataDictionaryID { get; set; }
        /// <summary>
        /// Gives a line's position within its table. The DAL sorts definitions by tableID, then
        /// lineOrder, and GetACSDictionaryIDs returns entries in that same order.
        /// </summary>
        public int lineOrder { get; set; }
        public string label { get; set; }
    }

    public class ACSDistrictSummaryReportDefinitionListDTO
    {
        /// <summary>
        /// This wrapper is the single object that ACSDistrictSummaryReportDefinitionSTO.results
        /// carries, serialized and gzipped.
        /// </summary>
        public List<ACSDistrictSummaryReportDefinitionDTO> ACSDistrictSummaryReportDefinitionList { get; set; }
    }

    public class ACSDistrictSummaryDataDTO
    {
        public int dataDictionaryID { get; set; }
        public string dataValue { get; set; }
    }
}
