/*
 * Checks the shape jobs on the sample grid by printing each bounding box as N, W, S, E text and
 * counting rings, holes and sub-shapes. Region shapes come back packed and are opened through
 * Packed. District shapes are built from compressed lists of layer,region pairs and may be clipped
 * to a view. Layer 2's squares are half a degree wide, starting at -99.75 and 30.25, so every
 * expected edge is a multiple of 0.25 and the boxes can be checked by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

using PelvoZa.libServiceBusinessRules;
using PelvoZa.libSTO;
using PelvoZa.libSvCommonUtilities;
using PelvoZa.libSvDTO;

/// <summary>The jobs on shapes, on the sample data: layer 2 is a 3 by 3 grid of half-degree squares.</summary>
public class ShapeTests
{
    private static string Box(BoundingBoxDTO box)
    {
        // The expected strings are written as default double formatting prints them, so 32 prints
        // as 32 and -99.25 as -99.25.
        return "N " + box.northWest.latitude + " W " + box.northWest.longitude + " S " + box.southEast.latitude + " E " + box.southEast.longitude;
    }

    private static RegionShapesInViewSTO View(double north, double east, double south, double west)
    {
        // Fixes layer 2 and zoom level 10 so that each view fact varies only the view's edges.
        return new RegionShapesInViewSTO { layerID = 2, zoomLevel = 10, north = north, east = east, south = south, west = west };
    }

    [Fact]
    public void ShapesOfListedRegionsWithTheirNames()
    {
        RegionsShapesSTO sto = BoundingBoxRegions.GetRegionListShapes(10, 2, new List<int> { 1, 5 });
        Assert.Equal("", sto.errorMessage);
        List<RegionDTO> regions = Packed.Unpack<List<RegionDTO>>(sto.compressedRegionList);
        Assert.Equal(new[] { "Block 1", "Block 5" }, regions.Select(region => region.name));
        // Region 5 is the centre square, so its box is the middle half-degree of the grid.
        Assert.Equal("N 31.25 W -99.25 S 30.75 E -98.75", Box(regions[1].boundingBox));
        MapMultiShapeEntryDTO square = Assert.Single(regions[1].mapMultiShapeDTO.shapeList);
        // The square's exterior ring closes on its first point, giving five points for four
        // corners.
        Assert.Equal(5, square.ExteriorRing.Count);
        Assert.Empty(square.InteriorRings);
    }

    [Fact]
    public void ShapesOfALayerWithoutNamesComeWithEmptyNames()
    {
        List<RegionDTO> regions = Packed.Unpack<List<RegionDTO>>(BoundingBoxRegions.GetRegionListShapes(3, 1, new List<int> { 1, 2 }).compressedRegionList);
        // Layer 1 has no names in the sample data, so the names come back as empty strings rather
        // than null; its second region spans two degrees each way.
        Assert.Equal(new[] { "", "" }, regions.Select(region => region.name));
        Assert.Equal("N 32 W -98 S 30 E -96", Box(regions[1].boundingBox));
    }

    [Fact]
    public void ShapesInViewAreClippedToIt()
    {
        // The view lies wholly inside Block 1, so only that block is returned, with its box cut to
        // the view.
        RegionShapesInViewSTO sto = BoundingBoxRegions.GetRegionShapesInView(View(30.5, -99.5, 30.3, -99.7));
        Assert.Equal("", sto.errorMessage);
        RegionDTO region = Assert.Single(Packed.Unpack<List<RegionDTO>>(sto.compressedRegionList));
        Assert.Equal("Block 1", region.name);
        Assert.Equal("N 30.5 W -99.7 S 30.3 E -99.5", Box(region.boundingBox));
        // The centre of the clipped shape is the middle of the view, 30.4 and -99.6, compared to
        // nine decimal places to allow for rounding in doubles.
        Assert.Equal(30.4, region.centerLatY, 9);
        Assert.Equal(-99.6, region.centerLngX, 9);
    }

    [Fact]
    public void EmptyViewHasNoShapes()
    {
        // A view near latitude 9 and longitude 9 meets no square, so the job reports No shapes
        // found and leaves the list null.
        RegionShapesInViewSTO sto = BoundingBoxRegions.GetRegionShapesInView(View(10, 10, 9, 9));
        Assert.Equal("No shapes found", sto.errorMessage);
        Assert.Null(sto.compressedRegionList);
    }

    /// <summary>The eight outer squares of the grid: one shape with one hole.</summary>
    private static readonly byte[] Ring = CompressionManager.Compress("2,1,2,2,2,3,2,4,2,6,2,7,2,8,2,9");

    [Fact]
    public void DistrictShapeHasItsSubShapesAndHoles()
    {
        // District 7 is the ring of the eight outer squares: one sub-shape spanning the whole grid
        // and one hole equal to the centre square. Its centre point is asserted to lie outside
        // that hole.
        DistrictShapeSTO sto = DistrictShape.GetDistrictShape(Ring, 7);
        Assert.Equal("", sto.errorMessage);
        Assert.Equal("N 31.75 W -99.75 S 30.25 E -98.25", Box(sto.districtShapeBoundingBox));
        Assert.Equal("N 31.75 W -99.75 S 30.25 E -98.25", Box(Assert.Single(sto.districtSubShapeList)));
        Assert.Equal("N 31.25 W -99.25 S 30.75 E -98.75", Box(Assert.Single(sto.districtHolesList)));
        Assert.False(sto.centerPoint.latitude > 30.75 && sto.centerPoint.latitude < 31.25 && sto.centerPoint.longitude > -99.25 && sto.centerPoint.longitude < -98.75);
        MapMultiShapeEntryDTO polygon = Assert.Single(Packed.Unpack<MapMultiShapeDTO>(sto.mapMultiShapeDTOCompressed).shapeList);
        Assert.Single(polygon.InteriorRings);
    }

    [Fact]
    public void DistrictSubShapesComeLargestFirst()
    {
        // The list pairs layer 2 region 1 with layer 1 region 2; the two-degree county comes
        // before the half-degree block because the sub-shapes come largest first.
        DistrictShapeSTO sto = DistrictShape.GetDistrictShape(CompressionManager.Compress("2,1,1,2"), 8);
        Assert.Equal(new[] { "N 32 W -98 S 30 E -96", "N 30.75 W -99.75 S 30.25 E -99.25" }, sto.districtSubShapeList.Select(Box));
        // The constructor arguments 3, 10, 1 and 13 give an area of 6, the product of the spans 3
        // - 1 and 13 - 10.
        Assert.Equal(6, DistrictShape.AreaFromBoundingBox(new BoundingBoxDTO(3, 10, 1, 13)));
    }

    [Fact]
    public void DistrictShapeClippedToTheView()
    {
        // The view from -99.5 to -99 and from 30 to 31 cuts the ring's box on three sides. The
        // south edge stays at the district's own 30.25, because the view reaches further south
        // than the district.
        DistrictShapeClippedSTO view = new DistrictShapeClippedSTO { districtID = 7, compressedShapeList = Ring, north = 31, west = -99.5, south = 30, east = -99 };
        DistrictShapeSTO sto = DistrictShape.GetDistrictShapeClipped(view).districtShapeSTO;
        Assert.Equal("", sto.errorMessage);
        Assert.Equal("N 31 W -99.5 S 30.25 E -99", Box(sto.districtShapeBoundingBox));

        // A view from -98 to -97 lies east of the ring's edge at -98.25, so the result holds only
        // the error text DISTRICT NOT IN VIEW.
        DistrictShapeClippedSTO beside = new DistrictShapeClippedSTO { districtID = 7, compressedShapeList = Ring, north = 31, west = -98, south = 30, east = -97 };
        Assert.Equal("DISTRICT NOT IN VIEW", DistrictShape.GetDistrictShapeClipped(beside).districtShapeSTO.errorMessage);
    }
}
