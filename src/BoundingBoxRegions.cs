/*
 * Serves map regions for one layer and a north/east/south/west viewport. The four bounds become a
 * closed polygon, DAL_CensusData returns the IDs of regions on that layer, and their shapes are
 * then loaded at the given zoom level. The shapes can be clipped to the viewport, with each label
 * point recomputed. They are converted to RegionDTOs, given display names through the layer's
 * display dictionary, then serialized and compressed into a byte array on the returned STO. The
 * STO-returning methods catch exceptions and report them through errorMessage, so callers must
 * check that field before reading data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PelvoZa.DataAccess;
using PelvoZa.DataAccess.DTO;
using PelvoZa.libSTO;
using PelvoZa.libSvDTO;
using Microsoft.SqlServer.Types;
using PelvoZa.DataAccess.SQLServerTypes;
using PelvoZa.libSvCommonUtilities;

namespace PelvoZa.libServiceBusinessRules
{
    public static class BoundingBoxRegions
    {
        #region Service Methods
        /// <summary>
        /// usage:
        /// libServiceBusinessRules.BoundingBoxRegions.GetRegionShapesInView( targetLayerID, north, east, south, west)
        /// </summary>
        public static RegionShapesInViewSTO GetRegionShapesInView(RegionShapesInViewSTO sto)
        {
            // Reads layerID, zoomLevel and the four bounds from the incoming sto and writes the
            // results back into that same object, which is returned on every path.
            try
            {
                List<int> regionIDList = GetShapeRegionIDList(sto.layerID, sto.north, sto.east, sto.south, sto.west);
                // An empty ID list ends the call early with a message and no compressedRegionList,
                // so the shape query never runs for a view with no regions.
                if (0 == regionIDList.Count())
                {
                    //no data...
                    sto.errorMessage = "No shapes found";
                    return sto;
                }

                RegionsShapesSTO tempSTO = GetRegionListShapesClipped(sto.zoomLevel, sto.layerID, regionIDList, sto.north, sto.east, sto.south, sto.west);  
                
                // Non-empty error text from the clipped lookup is copied across in place of the
                // data, so this step fills either errorMessage or compressedRegionList.
                if (!(0 == tempSTO.errorMessage.Length ))
                {
                    sto.errorMessage = tempSTO.errorMessage;
                }
                else
                {
                    sto.compressedRegionList = tempSTO.compressedRegionList;
                }
            }
            catch (Exception ex)
            {
                sto.errorMessage = ex.Message;
                return sto;
            }
            return sto;
        }


        /// <summary>
        /// Returns only the IDs of regions in view, serialized then compressed, without any shapes.
        /// layerID is set before the try, so error results carry it too.
        /// </summary>
        public static RegionIDsSTO GetRegionIDsInView(int targetLayerID, double iNorth, double iEast, double iSouth, double iWest)
        {
            RegionIDsSTO sto = new RegionIDsSTO();

            sto.layerID = targetLayerID;
            try
            {
                List<int> regionList = GetShapeRegionIDList(targetLayerID, iNorth, iEast, iSouth, iWest);

                byte [] rawData = Serializer.Serialize(regionList);
                sto.compressedRegionIDList = CompressionManager.Compress(rawData);
            }
            catch (Exception ex)
            {
                sto.errorMessage = ex.Message;
                return sto;
            }

            return sto;
        }

        /// <summary>
        /// Shared by both in-view methods: the bounds become a polygon via BuildBoundingBox, and
        /// the DAL picks the matching region IDs on the target layer.
        /// </summary>
        private static List<int> GetShapeRegionIDList(int targetLayerID, double iNorth, double iEast, double iSouth, double iWest)
        {
            MapMultiShapeDTO mapShape = BuildBoundingBox(iNorth, iEast, iSouth, iWest); 
            DAL_CensusData dalCensus = new DAL_CensusData();

            return dalCensus.GetShapeRegionIDs(targetLayerID, mapShape);
        }

        /// <summary>
        /// usage:
        /// libServiceBusinessRules.BoundingBoxRegions.GetRegionListShapes( targetLayerID, iRegionIDList)
        /// </summary>
        public static RegionsShapesSTO GetRegionListShapes(double zoomLevel, int iTargetLayerID, List<int> iRegionIDList)
        {
            RegionsShapesSTO sto = new RegionsShapesSTO();
            sto.layerID = iTargetLayerID;
            
            try
            {
                //no bounding box

                DAL_CensusData dal = new DAL_CensusData();
                // Shapes are returned whole here; the centers stay as the DAL supplies them, and
                // boundingBox is derived from each full geometry during conversion.
                List<SQLRegionDTO> regionsList = dal.GetRegionListShapes(zoomLevel, iTargetLayerID, iRegionIDList);
                
                //convert to RegionDTO
                List<RegionDTO> regionsDTOList = ConvertSQLRegionDTOListToRegionDTO(regionsList);

                //get the names
                //to do this we do not want to waste resources. We make sure regionsList is not empty.
                if (regionsDTOList.Count() > 0)
                {
                    regionsDTOList = GetRegionListNames(iTargetLayerID, iRegionIDList, dal, regionsDTOList);
                }
                
                // When no regions match, an empty list is still serialized and compressed, so
                // compressedRegionList is set rather than left empty on success.
                byte [] rawData = Serializer.Serialize(regionsDTOList);
                
                byte[] compressedData = CompressionManager.Compress(rawData);
                sto.compressedRegionList = compressedData;

                return sto;

            }
            catch (Exception ex)
            {
                sto.errorMessage = ex.Message;
                return sto;
            }
        }

        /// <summary>
        /// Same pipeline as GetRegionListShapes, except that each shape is cut to the viewport box
        /// and its label point is recomputed from the clipped geometry.
        /// </summary>
        public static RegionsShapesSTO GetRegionListShapesClipped(double zoomLevel, int iTargetLayerID, List<int> iRegionIDList, double north, double east, double south, double west)
        {
            RegionsShapesSTO sto = new RegionsShapesSTO();
            sto.layerID = iTargetLayerID;

            try
            {
                DAL_CensusData dal = new DAL_CensusData();
                List<SQLRegionDTO> regionsList = dal.GetRegionListShapes(zoomLevel, iTargetLayerID, iRegionIDList);

              
                foreach (SQLRegionDTO shape in regionsList)
                {
                    
                   
                    // A fresh box is built for each shape and given that shape's SRID, because
                    // SqlGeometry operations between instances with different SRIDs return null
                    // instead of a geometry.
                    SqlGeometry box = TOOLS_SQLGeometry.BuildBoxFromCorners(north, south, east, west);
                    box.STSrid = shape.mapGeom.STSrid;
                    // mapGeom is replaced in place by the clipped geometry, so conversion and the
                    // name join see only the part inside the view.
                    shape.mapGeom = shape.mapGeom.STIntersection(box);

                    PointDTO centroid = new PointDTO();
                    
                    // Label point fallback chain: the helper's label location first, then
                    // STPointOnSurface, then the center the DAL already supplied. A clipped shape
                    // that makes both calls throw therefore keeps its original center.
                    try{
                        PointDTO tempCentroid =  TOOLS_SQLGeometry.GetLabelLocation(shape.mapGeom);
                        centroid = tempCentroid;
                    }
                    catch
                    {
                        try
                        {
                            SqlGeometry pointOnSurface = shape.mapGeom.STPointOnSurface();
                            // STPointN is 1-based. Y is read as latitude and X as longitude,
                            // matching the PointDTO(latitude, longitude) order of the fallback
                            // below.
                            centroid = new PointDTO((double)pointOnSurface.STPointN(1).STY, (double)pointOnSurface.STPointN(1).STX);
                        }
                        catch
                        {
                            centroid = new PointDTO(shape.centerLatY, shape.centerLngX);
                        }
                     }
               

                    shape.centerLatY = centroid.latitude;
                    shape.centerLngX = centroid.longitude;
                    shape.boundingBox = TOOLS_SQLGeometry.GeometrySTEnvelopeToBox(shape.mapGeom.MakeValid().STEnvelope());

                }

                List<RegionDTO> regionsDTOList = ConvertSQLRegionDTOListToRegionDTO(regionsList);

                
                //get the names
                if (regionsDTOList.Count() > 0)
                {
                    regionsDTOList = GetRegionListNames(iTargetLayerID, iRegionIDList, dal, regionsDTOList);
                }

                byte[] rawData = Serializer.Serialize(regionsDTOList);
                
                byte[] compressedData = CompressionManager.Compress(rawData);
                
                sto.compressedRegionList = compressedData;

                return sto;

            }
            catch (Exception ex)
            {
                sto.errorMessage = ex.Message;
                return sto;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Maps each SQL shape to a RegionDTO, deriving boundingBox from the envelope of the
        /// made-valid geometry and converting the geometry to the transport shape. name is not
        /// assigned here; GetRegionListNames fills it.
        /// </summary>
        private static List<RegionDTO> ConvertSQLRegionDTOListToRegionDTO(List<SQLRegionDTO> regionShapeList)
        {
            List<RegionDTO> output = regionShapeList.ConvertAll(rgn => new RegionDTO()
            {
                regionID = rgn.regionID,
                centerLatY = rgn.centerLatY,
                centerLngX = rgn.centerLngX,
                boundingBox = TOOLS_SQLGeometry.GeometrySTEnvelopeToBox(rgn.mapGeom.MakeValid().STEnvelope()),
                mapMultiShapeDTO = TOOLS_SQLGeometry.ToMapMultiShapeDTO(rgn.mapGeom)
            });
            return output;
        }

        private static List<RegionDTO> GetRegionListNames(int iTargetLayerID, List<int> iRegionIDList, DAL_CensusData dal, List<RegionDTO> regionsList)
        {
            // A negative display dictionary ID skips the name query and join, so every name ends
            // up empty.
            int mapDisplayDictionaryID = DAL_Global.GetDisplayDictionaryIDFromLayerID(iTargetLayerID);

            if (mapDisplayDictionaryID >= 0)
            {
                List<RegionDataDTO> regionsDataList = dal.GetRegionsListName(iTargetLayerID, iRegionIDList, mapDisplayDictionaryID);
                
                if (regionsDataList.Count > 0)
                {
                    // GroupJoin followed by SelectMany over DefaultIfEmpty is a left outer join on
                    // regionID: a shape with no name row keeps an empty name, and a shape with two
                    // name rows appears twice. For example, shapes 7 and 9 with a name row for 9
                    // only give 7 with an empty name and 9 with its dataValue.
                    regionsList = regionsList.GroupJoin(regionsDataList, regionShape => regionShape.regionID, regionNames => regionNames.regionID, (regionShape, tempRegions) => new { regionShape, tempRegions })
                                             .SelectMany(q => q.tempRegions.DefaultIfEmpty(), (q, subRegionName) => new RegionDTO
                                             {
                                                 regionID = q.regionShape.regionID,
                                                 name = subRegionName == null ? String.Empty : subRegionName.dataValue,
                                                 centerLngX = q.regionShape.centerLngX,
                                                 centerLatY = q.regionShape.centerLatY,
                                                 mapMultiShapeDTO = q.regionShape.mapMultiShapeDTO,
                                                 boundingBox = q.regionShape.boundingBox
                                             }).ToList();
                }
            }

            //set any null names to empty strings
            IEnumerable<RegionDTO> regions = regionsList.Where(rgn => rgn.name == null);
            // Covers names left null when the join is skipped or a matched row carries a null
            // dataValue.
            foreach (var rgn in regions)
            {
                rgn.name = String.Empty;
            }
            return regionsList;
        }

        /// <summary>
        /// usage:
        /// libServiceBusinessRules.BoundingBoxRegions.GetRegionListData(targetLayerID, iRegionIDList, iSourceLayerIDList, iDictionaryIDList)
        /// </summary>
        public static LayerRegionsDataSTO GetRegionListData(int iTargetLayerID, List<int> iRegionIDList, string iSourceLayerIDList, string iDictionaryIDList)
        {

            // The source layer and dictionary ID strings are passed to the DAL unchanged. layerID
            // is set only after the DAL call succeeds, so an error result keeps the default
            // layerID.
            LayerRegionsDataSTO answer = new LayerRegionsDataSTO();
            try
            {

                DAL_CensusData dal = new DAL_CensusData();
                answer.regionsDataList = dal.GetRegionListData(iTargetLayerID, iRegionIDList, iSourceLayerIDList, iDictionaryIDList);
                answer.layerID = iTargetLayerID;

                return answer;

 
            }
            catch (Exception ex)
            {
                answer.errorMessage = ex.Message;
                return answer;
            }
        }
        #endregion
        

        #region helpers
        /// <summary>
        /// Produces a single closed polygon with no holes; each PointDTO takes latitude first and
        /// longitude second.
        /// </summary>
        public static MapMultiShapeDTO BuildBoundingBox(double iNorth, double iEast, double iSouth, double iWest)
        {
            //builds a bounding box from the coordinates passed in.
    
            MapMultiShapeDTO answer = new MapMultiShapeDTO();
            answer.shapeType = MapMultiShapeType.Polygon;
            answer.shapeList = new List<MapMultiShapeEntryDTO>(); //needed for polyon, not for polyline


            MapMultiShapeEntryDTO mapMultiShapeEntry = new MapMultiShapeEntryDTO();
            mapMultiShapeEntry.ExteriorRing = new List<PointDTO>();

            // The ring runs SE, NE, NW, SW and back to SE, five points with the last equal to the
            // first so the ring closes. For north 10, east 20, south 0, west 5 this gives (0,20),
            // (10,20), (10,5), (0,5), (0,20).
            mapMultiShapeEntry.ExteriorRing.Add(new PointDTO(iSouth,iEast));
            mapMultiShapeEntry.ExteriorRing.Add(new PointDTO(iNorth,iEast));
            mapMultiShapeEntry.ExteriorRing.Add(new PointDTO(iNorth,iWest));
            mapMultiShapeEntry.ExteriorRing.Add(new PointDTO(iSouth,iWest));
            mapMultiShapeEntry.ExteriorRing.Add(new PointDTO(iSouth,iEast));

            mapMultiShapeEntry.InteriorRings = new List<List<PointDTO>>();


            answer.shapeList.Add(mapMultiShapeEntry);

            return answer;
        }

        #endregion
    }

    class BoundingBoxHelpers
    {
        
    }

}
