using Microsoft.SqlServer.Types;
using PelvoZa.libSvDTO;

namespace PelvoZa.DataAccess.DTO
{
    /// <summary>A region's shape as the database gives it, before it becomes a RegionDTO.</summary>
    public class SQLRegionDTO
    {
        public int regionID { get; set; }
        public SqlGeometry mapGeom { get; set; }
        public double centerLatY { get; set; }
        public double centerLngX { get; set; }
        public BoundingBoxDTO boundingBox { get; set; }
    }
}
