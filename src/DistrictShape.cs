using System;
using System.Collections.Generic;
using System.Data.SqlTypes;

using PelvoZa.DataAccess;
using PelvoZa.libSTO;
using PelvoZa.libSvDTO;
using Microsoft.SqlServer.Types;
using PelvoZa.libSvCommonUtilities;
using PelvoZa.DataAccess.SQLServerTypes;

namespace PelvoZa.libServiceBusinessRules
{
    /// <summary>
    /// This class calculates the entire Plan(District) Shape
    /// </summary>
    public static partial class DistrictShape
    {
        /// <summary>
        /// Text form SqlGeometry produces for an empty intersection, used to spot a district
        /// entirely outside the view.
        /// </summary>
        private const string emptyGeometricCollection = "GEOMETRYCOLLECTION EMPTY";
        private const string DistrictNotInView = "DISTRICT NOT IN VIEW";

        /// <summary>
        /// Compute the district shape as clipped by the current view, used mainly for printing at the client side.
        /// </summary>
        /// <param name="viewSTO">The map view bounding box(as north, west, south, east) and district shape as a packed byte list.</param>
        /// <returns>The district shape, clipped by the view bounding box, as lists of sub shapes and holes</returns>
        public static DistrictShapeClippedSTO GetDistrictShapeClipped(DistrictShapeClippedSTO viewSTO)
        {
            byte[] shapeList = viewSTO.compressedShapeList;
            int districtID = viewSTO.districtID;

            // The constructor takes north, west, south, east in that order.
            BoundingBoxDTO mapViewBB = new BoundingBoxDTO(viewSTO.north, viewSTO.west, viewSTO.south, viewSTO.east);

            DistrictShapeSTO result = new DistrictShapeSTO();
            result.districtID = districtID;
            result.mapMultiShapeDTO = null;
            // District ID 0 gets no shape and no error; the result carries only the ID.
            if (districtID != 0)
            {
                try
                {
                    SqlGeometry geom = BuildDistrictShape(shapeList);

                    DistrictShapeSTO backupSTO = new DistrictShapeSTO();
                    FillDistrictShapeSTO(backupSTO, geom);                 
                    
                    //build a basic multishape for baseline
                    SqlGeometry unclipped = TOOLS_SQLGeometry.BuildBoxFromBoundingBoxDTO(mapViewBB);
                    // STIntersection needs both geometries in the same spatial reference;
                    // otherwise it returns null instead of a shape.
                    unclipped.STSrid = geom.STSrid; //Spatial Reference identifier must be same as the polygons the geom variable carries
                    geom = geom.STIntersection(unclipped);
                    // A district wholly outside the view is reported through errorMessage, leaving
                    // the shape fields empty.
                    if (emptyGeometricCollection == geom.ToString())
                    {
                        result.errorMessage = DistrictNotInView;
                    }
                    else
                    {
                        FillDistrictShapeSTO(result, geom);
                    }
                }
                catch (Exception ex)
                {
                    result.errorMessage = "CensusDataService: Get Clipped District Shape failed for District [" + districtID.ToString() + "] " + ex.Message;
                }
            }
            viewSTO.districtShapeSTO = result;
            return viewSTO;
        }

        /// <summary>
        /// Compute the district shape.
        /// </summary>
        /// <param name="compressedShapeList">List of LayerID and UOGId pairs, specifying the polygons that must be aggregated into a shape</param>
        /// <param name="districtID">The district ID</param>
        /// <returns>The district shape as lists of sub shapes and holes</returns>
        public static DistrictShapeSTO GetDistrictShape(byte[] compressedShapeList, int districtID)
        {
            DistrictShapeSTO result = new DistrictShapeSTO();
            result.districtID = districtID;
            result.mapMultiShapeDTO = null;
            // As in the clipped version, district ID 0 skips all geometry work.
            if (districtID != 0)
            {
                try
                {
                    SqlGeometry geom = BuildDistrictShape(compressedShapeList);
                    FillDistrictShapeSTO(result, geom);
                }
                catch (Exception ex)
                {
                    result.errorMessage = "CensusDataService: Get District Shape failed for District [" + districtID.ToString() + "] " + ex.Message;
                }
            }
            return result;
        }
 
        /// <summary>
        /// Fills label point, bounding box, sub-shapes, holes and the compressed drawing map from
        /// one geometry.
        /// </summary>
        private static void FillDistrictShapeSTO(DistrictShapeSTO result, SqlGeometry geom)
        {
            //center point
            result.centerPoint = TOOLS_SQLGeometry.GetLabelLocation(geom);

            //bounding box
            result.districtShapeBoundingBox = TOOLS_SQLGeometry.GeometrySTEnvelopeToBox(geom.MakeValid().STEnvelope());

            //sub-shapes and holes
            result.districtSubShapeList = GetDistrictSubshapes(geom);
            result.districtHolesList = GetDistrictHoles(geom);

            //compress a map for drawing 
            byte[] mapMultiShapeBytes;
            // If the drawing map cannot be built, an empty byte array is compressed so the other
            // fields still go back.
            try { mapMultiShapeBytes = Serializer.Serialize(TOOLS_SQLGeometry.ToMapMultiShapeDTO(geom)); }
            catch { mapMultiShapeBytes = new byte[]{}; }
            result.mapMultiShapeDTOCompressed = CompressionManager.Compress(mapMultiShapeBytes);
        }

        /// <summary>
        /// Turns a compressed list of LayerID and UOGId pairs into one aggregated geometry.
        /// </summary>
        private static SqlGeometry BuildDistrictShape(byte[] compressedShapeList)
        {
            SqlGeometry geom = null;

            string shapeList = CompressionManager.Decompress(compressedShapeList); //decompress the byte array into string list

            // An empty list never reaches the database.
            if (shapeList.Length > 0)
            {
                DAL_CensusData DALDataAccess = new DAL_CensusData();
                geom = TOOLS_SQLGeometry.AggregateShapes(DALDataAccess.GetDistrictGeometryShape(shapeList));
            }
            else //no input means draw a degenerate district that does not display anthing
            {
                // Builds a tiny box, 0.000001 on a side, so later steps still have a non-null
                // geometry to work on.
                geom = TOOLS_SQLGeometry.BuildBoxFromPoint(25.8921, -97.5010, .000001);
            }
            return geom;
        }

        /// <summary>
        /// Plain product of latitude and longitude spans in degrees, not a surface area; e.g. 2
        /// degrees by 3 degrees gives 6.
        /// </summary>
        public static double AreaFromBoundingBox(BoundingBoxDTO boundingBox)
        {
            return (boundingBox.northWest.latitude - boundingBox.southEast.latitude) * (boundingBox.southEast.longitude - boundingBox.northWest.longitude);
        }
    }

    public class SubShapesWithArea
    {
        public double area { get; set; }
        public BoundingBoxDTO boundingBox { get; set; }
    }

}
