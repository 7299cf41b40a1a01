// Stand-in for Microsoft.SqlServer.Types.SqlGeometry, whose NuGet package stops with
// PlatformNotSupportedException on Linux. It holds only the members this project calls and does the
// geometry work through NetTopologySuite. It keeps SQL Server's behaviours that the project relies on:
// ToString() gives WKT, an empty result prints as GEOMETRYCOLLECTION EMPTY, the SRID is kept, and
// operations across two different SRIDs give null. Indexes (STPointN, STGeometryN, ...) start at 1.
using System.Data.SqlTypes;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Utilities;
using NetTopologySuite.IO;

namespace Microsoft.SqlServer.Types
{
    public class SqlGeometry
    {
        private readonly Geometry geometry;

        public int STSrid { get; set; }

        private SqlGeometry(Geometry geometry, int srid)
        {
            this.geometry = geometry;
            STSrid = srid;
        }

        private SqlGeometry Wrap(Geometry result)
        {
            return result == null ? null : new SqlGeometry(result, STSrid);
        }

        public static SqlGeometry STGeomFromText(SqlChars geometryTaggedText, int srid)
        {
            return new SqlGeometry(new WKTReader().Read(new string(geometryTaggedText.Value)), srid);
        }

        public SqlGeometry STIntersection(SqlGeometry other)
        {
            return other.STSrid != STSrid ? null : Wrap(geometry.Intersection(other.geometry));
        }

        public SqlGeometry STUnion(SqlGeometry other)
        {
            return other.STSrid != STSrid ? null : Wrap(geometry.Union(other.geometry));
        }

        public bool STContains(SqlGeometry other)
        {
            return other.STSrid == STSrid && geometry.Contains(other.geometry);
        }

        public bool STIsValid() { return geometry.IsValid; }

        public SqlGeometry MakeValid() { return Wrap(GeometryFixer.Fix(geometry)); }

        public SqlGeometry STEnvelope() { return Wrap(geometry.Envelope); }

        public SqlGeometry STPointOnSurface() { return Wrap(geometry.PointOnSurface); }

        public SqlGeometry STCentroid() { return Wrap(geometry.Centroid); }

        public double STArea() { return geometry.Area; }

        public string STGeometryType() { return geometry.GeometryType; }

        public int STNumGeometries() { return geometry.NumGeometries; }

        public SqlGeometry STGeometryN(int n) { return Wrap(geometry.GetGeometryN(n - 1)); }

        public SqlGeometry STExteriorRing() { return Wrap(((Polygon)geometry).ExteriorRing); }

        public int STNumInteriorRing() { return ((Polygon)geometry).NumInteriorRings; }

        public SqlGeometry STInteriorRingN(int n) { return Wrap(((Polygon)geometry).GetInteriorRingN(n - 1)); }

        public int STNumPoints() { return geometry.NumPoints; }

        /// <summary>The nth point of the geometry, or null past its last point.</summary>
        public SqlGeometry STPointN(int n)
        {
            Coordinate[] points = geometry.Coordinates;
            return n < 1 || n > points.Length ? null : Wrap(geometry.Factory.CreatePoint(points[n - 1]));
        }

        public double STX { get { return ((Point)geometry).X; } }

        public double STY { get { return ((Point)geometry).Y; } }

        public override string ToString()
        {
            return geometry.IsEmpty ? "GEOMETRYCOLLECTION EMPTY" : geometry.AsText();
        }
    }
}
