/*
 * Lists a district geometry's polygons, or the holes inside all of them, as bounding boxes sorted
 * by box area, largest first. Both entry points send their geometries through LargestFirst.
 * LargestFirst takes each geometry's envelope, turns it into a north-west/south-east box, and
 * ranks that box with the class's AreaFromBoundingBox.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.SqlServer.Types;
using PelvoZa.libSvDTO;
using PelvoZa.DataAccess.SQLServerTypes;

namespace PelvoZa.libServiceBusinessRules
{
    public static partial class DistrictShape
    {
        /// <summary>The bounding boxes of the district's polygons, largest first.</summary>
        private static List<BoundingBoxDTO> GetDistrictSubshapes(SqlGeometry geom)
        {
            return LargestFirst(TOOLS_SQLGeometry.Polygons(geom));
        }

        /// <summary>The bounding boxes of the holes in the district's polygons, largest first.</summary>
        private static List<BoundingBoxDTO> GetDistrictHoles(SqlGeometry geom)
        {
            // SelectMany joins the holes of every polygon into one list, so the result no longer
            // shows which polygon a hole belongs to.
            return LargestFirst(TOOLS_SQLGeometry.Polygons(geom).SelectMany(TOOLS_SQLGeometry.Holes));
        }

        private static List<BoundingBoxDTO> LargestFirst(IEnumerable<SqlGeometry> shapes)
        {
            // The ranking uses the area of each envelope box, not the polygon's own area, so a
            // thin diagonal polygon can outrank a compact larger one. OrderByDescending is stable,
            // so equal areas keep the polygons' order.
            return shapes.Select(shape => TOOLS_SQLGeometry.GeometrySTEnvelopeToBox(shape.STEnvelope()))
                         .Select(box => new SubShapesWithArea { boundingBox = box, area = AreaFromBoundingBox(box) })
                         .OrderByDescending(subShape => subShape.area)
                         .Select(subShape => subShape.boundingBox)
                         .ToList();
        }
    }
}
