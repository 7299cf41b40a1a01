using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;

using Microsoft.SqlServer.Types;
using PelvoZa.libSvDTO;

namespace PelvoZa.DataAccess.SQLServerTypes
{
    /// <summary>
    /// Geometry helpers over SqlGeometry. X is the longitude and Y the latitude; PointDTO takes
    /// latitude first.
    /// </summary>
    public static class TOOLS_SQLGeometry
    {
        private const int SRID = 4326;

        public static SqlGeometry BuildBoxFromCorners(double north, double south, double east, double west)
        {
            string wkt = String.Format(CultureInfo.InvariantCulture, "POLYGON(({3} {1}, {2} {1}, {2} {0}, {3} {0}, {3} {1}))", north, south, east, west);
            return FromWKT(wkt);
        }

        /// <summary>The geometry of the WKT text, in SRID 4326.</summary>
        public static SqlGeometry FromWKT(string wkt)
        {
            return SqlGeometry.STGeomFromText(new SqlChars(wkt), SRID);
        }

        public static SqlGeometry BuildBoxFromBoundingBoxDTO(BoundingBoxDTO boundingBox)
        {
            return BuildBoxFromCorners(boundingBox.northWest.latitude, boundingBox.southEast.latitude, boundingBox.southEast.longitude, boundingBox.northWest.longitude);
        }

        /// <summary>A box of the given side in degrees, centred on the point.</summary>
        public static SqlGeometry BuildBoxFromPoint(double latitude, double longitude, double side)
        {
            double half = side / 2;
            return BuildBoxFromCorners(latitude + half, latitude - half, longitude + half, longitude - half);
        }

        /// <summary>The box of an envelope (or of any geometry) as north, west, south, east.</summary>
        public static BoundingBoxDTO GeometrySTEnvelopeToBox(SqlGeometry envelope)
        {
            List<PointDTO> points = Points(envelope);
            return new BoundingBoxDTO(points.Max(p => p.latitude), points.Min(p => p.longitude), points.Min(p => p.latitude), points.Max(p => p.longitude));
        }

        /// <summary>
        /// A point to label the shape with: the centre of its largest polygon, or a point on that
        /// polygon where the centre falls outside it. Throws where the shape has no polygon.
        /// </summary>
        public static PointDTO GetLabelLocation(SqlGeometry geom)
        {
            SqlGeometry largest = Polygons(geom).OrderByDescending(p => p.STArea()).FirstOrDefault();
            if (largest == null)
            {
                throw new Exception("The shape has no polygon to place a label in");
            }
            SqlGeometry label = largest.STCentroid();
            if (!largest.STContains(label))
            {
                label = largest.STPointOnSurface();
            }
            return new PointDTO(label.STY, label.STX);
        }

        /// <summary>One entry per polygon of the geometry, with its exterior ring and holes.</summary>
        public static MapMultiShapeDTO ToMapMultiShapeDTO(SqlGeometry geom)
        {
            MapMultiShapeDTO answer = new MapMultiShapeDTO();
            answer.shapeType = MapMultiShapeType.Polygon;
            answer.shapeList = Polygons(geom).Select(polygon => new MapMultiShapeEntryDTO
            {
                ExteriorRing = Points(polygon.STExteriorRing()),
                InteriorRings = Holes(polygon).Select(Points).ToList()
            }).ToList();
            return answer;
        }

        /// <summary>The union of the shapes.</summary>
        public static SqlGeometry AggregateShapes(List<SqlGeometry> shapes)
        {
            SqlGeometry answer = null;
            foreach (SqlGeometry shape in shapes)
            {
                answer = answer == null ? shape : answer.STUnion(shape);
            }
            return answer;
        }

        /// <summary>The polygons of a polygon, multipolygon or collection.</summary>
        public static List<SqlGeometry> Polygons(SqlGeometry geom)
        {
            return Enumerable.Range(1, geom.STNumGeometries()).Select(geom.STGeometryN).Where(g => g.STGeometryType() == "Polygon").ToList();
        }

        public static List<SqlGeometry> Holes(SqlGeometry polygon)
        {
            return Enumerable.Range(1, polygon.STNumInteriorRing()).Select(polygon.STInteriorRingN).ToList();
        }

        private static List<PointDTO> Points(SqlGeometry geom)
        {
            return Enumerable.Range(1, geom.STNumPoints()).Select(geom.STPointN).Select(p => new PointDTO(p.STY, p.STX)).ToList();
        }
    }
}
