using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Microsoft.SqlServer.Types;
using Npgsql;
using PelvoZa.DataAccess.DTO;
using PelvoZa.DataAccess.SQLServerTypes;
using PelvoZa.libSvDTO;

namespace PelvoZa.DataAccess
{
    /// <summary>
    /// Reads the census database (schema.sql beside this file). ID lists given as "1,2,3" strings are
    /// passed whole as parameters and split in SQL.
    /// </summary>
    public class DAL_CensusData
    {
        /// <summary>The positions of the source layer and dictionary lists ($2 and $3), lined up.</summary>
        private const string SourcePositions = " FROM unnest(string_to_array($2, ',')::int[], string_to_array($3, ',')::int[])"
            + " WITH ORDINALITY AS p(layer_id, dictionary_id, position)";

        public List<LayerDTO> GetLayers()
        {
            return DAL_Global.Query("SELECT layer_id, name FROM layer ORDER BY layer_id",
                row => new LayerDTO { layerID = row.GetInt32(0), name = row.GetString(1) });
        }

        public List<CensusGeometryDTO> GetCensusGeometry()
        {
            return DAL_Global.Query("SELECT layer_id, region_id, center_lat, center_lng, ST_AsText(shape) FROM region ORDER BY layer_id, region_id",
                row => new CensusGeometryDTO { layerID = row.GetInt32(0), regionID = row.GetInt32(1), centerLatY = row.GetDouble(2), centerLngX = row.GetDouble(3), shapeWKT = row.GetString(4) });
        }

        public List<DataDictionaryDTO> GetLayerDataDictionary(int layerID)
        {
            return DAL_Global.Query("SELECT dictionary_id, layer_id, part_id, name FROM data_dictionary WHERE layer_id = $1 ORDER BY dictionary_id",
                row => new DataDictionaryDTO { dataDictionaryID = row.GetInt32(0), layerID = row.GetInt32(1), partID = row.GetInt32(2), name = row.GetString(3) },
                layerID);
        }

        public List<DataDictionaryPartDTO> GetDataDictionaryParts()
        {
            return DAL_Global.Query("SELECT part_id, name FROM data_dictionary_part ORDER BY part_id",
                row => new DataDictionaryPartDTO { partID = row.GetInt32(0), name = row.GetString(1) });
        }

        /// <summary>The entries of the listed parts that have a denominator, with that denominator.</summary>
        public List<DataDictionaryDenominatorDTO> GetDataDictionaryDenominators(string iDataPartIDList)
        {
            return DAL_Global.Query("SELECT dictionary_id, denominator_id FROM data_dictionary"
                + " WHERE denominator_id IS NOT NULL AND part_id = ANY(string_to_array($1, ',')::int[]) ORDER BY dictionary_id",
                row => new DataDictionaryDenominatorDTO { dataDictionaryID = row.GetInt32(0), denominatorID = row.GetInt32(1) },
                iDataPartIDList);
        }

        /// <summary>
        /// The source layer and dictionary lists line up by position. For each listed region, the value of
        /// each position's entry in that position's layer; for target layer -1 (a district), one row per
        /// position with the total over the listed regions and regionID -1.
        /// </summary>
        public List<RegionDataDTO> GetRegionListData(int iTargetLayerID, List<int> iRegionIDList, string iSourceLayerIDList, string iDictionaryIDList)
        {
            string sql = iTargetLayerID == -1
                ? "SELECT -1, p.layer_id, p.dictionary_id, coalesce(sum(d.data_value::numeric), 0)::text" + SourcePositions
                  + " LEFT JOIN region_data d ON d.layer_id = p.layer_id AND d.dictionary_id = p.dictionary_id AND d.region_id = ANY($1)"
                  + " GROUP BY p.position, p.layer_id, p.dictionary_id ORDER BY p.position"
                : "SELECT d.region_id, p.layer_id, p.dictionary_id, d.data_value" + SourcePositions
                  + " JOIN region_data d ON d.layer_id = p.layer_id AND d.dictionary_id = p.dictionary_id AND d.region_id = ANY($1)"
                  + " ORDER BY d.region_id, p.position";
            return DAL_Global.Query(sql, ReadRegionData, iRegionIDList.ToArray(), iSourceLayerIDList, iDictionaryIDList);
        }

        /// <summary>The listed regions' values of the display dictionary entry: their names.</summary>
        public List<RegionDataDTO> GetRegionsListName(int iLayerID, List<int> iRegionIDList, int displayDictionaryID)
        {
            return DAL_Global.Query("SELECT region_id, layer_id, dictionary_id, data_value FROM region_data"
                + " WHERE layer_id = $1 AND region_id = ANY($2) AND dictionary_id = $3 ORDER BY region_id",
                ReadRegionData, iLayerID, iRegionIDList.ToArray(), displayDictionaryID);
        }

        private static RegionDataDTO ReadRegionData(NpgsqlDataReader row)
        {
            return new RegionDataDTO { regionID = row.GetInt32(0), layerID = row.GetInt32(1), dataDictionaryID = row.GetInt32(2), dataValue = row.GetString(3) };
        }

        /// <summary>Every entry's name and value for one region.</summary>
        public List<RegionDataNameAndValueDTO> GetRegionData(int iLayerID, int iRegionID)
        {
            return DAL_Global.Query("SELECT dd.name, rd.data_value FROM region_data rd JOIN data_dictionary dd USING (dictionary_id)"
                + " WHERE rd.layer_id = $1 AND rd.region_id = $2 ORDER BY dictionary_id",
                row => new RegionDataNameAndValueDTO { name = row.GetString(0), dataValue = row.GetString(1) },
                iLayerID, iRegionID);
        }

        public List<DistrictPlanTypeDTO> GetDistrictPlanTypes()
        {
            return DAL_Global.Query("SELECT plan_type_id, name FROM district_plan_type ORDER BY plan_type_id",
                row => new DistrictPlanTypeDTO { planTypeID = row.GetInt32(0), name = row.GetString(1) });
        }

        /// <summary>IDs of the layer's regions whose shape intersects the given shape.</summary>
        public List<int> GetShapeRegionIDs(int iLayerID, MapMultiShapeDTO shape)
        {
            return DAL_Global.Query("SELECT region_id FROM region WHERE layer_id = $1 AND ST_Intersects(shape, ST_GeomFromText($2, 4326)) ORDER BY region_id",
                row => row.GetInt32(0), iLayerID, ToWKT(shape));
        }

        /// <summary>IDs of the layer's regions that the lasso covers.</summary>
        public List<int> GetShapeUogIDs(string iWktList, int iLayerID)
        {
            return DAL_Global.Query("SELECT region_id FROM region WHERE layer_id = $1 AND ST_Covers(ST_GeomFromText($2, 4326), shape) ORDER BY region_id",
                row => row.GetInt32(0), iLayerID, iWktList);
        }

        /// <summary>
        /// The listed regions' shapes, simplified to about one pixel at the web-map zoom level, with their
        /// stored centres.
        /// </summary>
        public List<SQLRegionDTO> GetRegionListShapes(double zoomLevel, int iLayerID, List<int> iRegionIDList)
        {
            double degreesPerPixel = 360 / (256 * Math.Pow(2, zoomLevel));
            return DAL_Global.Query("SELECT region_id, ST_AsText(ST_SimplifyPreserveTopology(shape, $3)), center_lat, center_lng FROM region"
                + " WHERE layer_id = $1 AND region_id = ANY($2) ORDER BY region_id",
                row => new SQLRegionDTO { regionID = row.GetInt32(0), mapGeom = TOOLS_SQLGeometry.FromWKT(row.GetString(1)), centerLatY = row.GetDouble(2), centerLngX = row.GetDouble(3) },
                iLayerID, iRegionIDList.ToArray(), degreesPerPixel);
        }

        /// <summary>The shapes of the "layer,uog,layer,uog" pairs.</summary>
        public List<SqlGeometry> GetDistrictGeometryShape(string shapeList)
        {
            int[] values = shapeList.Split(',').Select(Int32.Parse).ToArray();
            int[] layers = values.Where((value, index) => index % 2 == 0).ToArray();
            int[] regions = values.Where((value, index) => index % 2 == 1).ToArray();
            return DAL_Global.Query("SELECT ST_AsText(r.shape) FROM unnest($1::int[], $2::int[]) AS p(layer_id, region_id) JOIN region r USING (layer_id, region_id)",
                row => TOOLS_SQLGeometry.FromWKT(row.GetString(0)), layers, regions);
        }

        public List<ACSDistrictSummaryReportDefinitionDTO> GetACSReportDefinition()
        {
            return DAL_Global.Query("SELECT table_id, dictionary_id, line_order, label FROM acs_report_definition ORDER BY table_id, line_order",
                row => new ACSDistrictSummaryReportDefinitionDTO { tableID = row.GetString(0), dataDictionaryID = row.GetInt32(1), lineOrder = row.GetInt32(2), label = row.GetString(3) });
        }

        /// <summary>The dictionary entries of the listed ACS tables.</summary>
        public List<String> GetACSDictionaryIDs(string iTableIDList)
        {
            return DAL_Global.Query("SELECT dictionary_id::text FROM acs_report_definition WHERE table_id = ANY(string_to_array($1, ',')) ORDER BY table_id, line_order",
                row => row.GetString(0), iTableIDList);
        }

        /// <summary>Per position of the lists, the total over the listed regions.</summary>
        public List<ACSDistrictSummaryDataDTO> GetACSDistrictDataSummary(int iDistrictID, string iRegionIDList, string iSourceLayerIDList, string iDictionaryIDList)
        {
            return GetRegionListData(-1, iRegionIDList.Split(',').Select(Int32.Parse).ToList(), iSourceLayerIDList, iDictionaryIDList)
                .ConvertAll(total => new ACSDistrictSummaryDataDTO { dataDictionaryID = total.dataDictionaryID, dataValue = total.dataValue });
        }

        /// <summary>The shape as a WKT multipolygon: one polygon per entry, its exterior ring then its holes.</summary>
        private static string ToWKT(MapMultiShapeDTO shape)
        {
            IEnumerable<string> polygons = shape.shapeList.Select(entry => "(" + String.Join(", ",
                new[] { entry.ExteriorRing }.Concat(entry.InteriorRings).Select(ring => "(" + String.Join(", ",
                    ring.Select(point => String.Format(CultureInfo.InvariantCulture, "{0} {1}", point.longitude, point.latitude))) + ")")) + ")");
            return "MULTIPOLYGON(" + String.Join(", ", polygons) + ")";
        }
    }
}
