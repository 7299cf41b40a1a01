/*
 * Checks the census jobs against the sample database, one xUnit fact per job or pair of jobs. Each
 * fact expects an empty errorMessage on success and checks the rows the job returns. Rows are
 * flattened to strings through Values, and packed byte arrays are opened through Packed, so each
 * assertion compares one ordered string or sequence. The expected numbers come only from the
 * sample data, so editing that data means editing these strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

using PelvoZa.libServiceBusinessRules;
using PelvoZa.libSTO;
using PelvoZa.libSvCommonUtilities;
using PelvoZa.libSvDTO;

/// <summary>The jobs that read the census database, on the sample data (sample/census-sample.sql).</summary>
public class DataTests
{
    /// <summary>
    /// Renders each row as region:entry=value and joins the rows with spaces in the order returned,
    /// so a change of row order fails the comparison; for example region 3, entry 7, value Block 3
    /// gives 3:7=Block 3.
    /// </summary>
    private static string Values(IEnumerable<RegionDataDTO> rows)
    {
        return String.Join(" ", rows.Select(row => row.regionID + ":" + row.dataDictionaryID + "=" + row.dataValue));
    }

    [Fact]
    public void LayersAreListed()
    {
        LayerSTO sto = AppLayers.GetLayers();
        Assert.Equal("", sto.errorMessage);
        // Layers come back in ID order with their names, giving the joined form 1 Counties, 2
        // Blocks.
        Assert.Equal("1 Counties, 2 Blocks", String.Join(", ", sto.layerList.Select(layer => layer.layerID + " " + layer.name)));
    }

    [Fact]
    public void PlanTypesArePacked()
    {
        DistrictPlanTypeSTO sto = DistrictPlanTypes.GetDistrictPlanTypes(DateTime.UtcNow);
        Assert.Equal("", sto.errorMessage);
        // The plan types arrive packed, so they are unpacked before their names are compared.
        DistrictPlanTypeListDTO list = Packed.Unpack<DistrictPlanTypeListDTO>(sto.packedDataList);
        Assert.Equal(new[] { "Congressional", "State Senate" }, list.districtPlanTypeList.Select(type => type.name));
    }

    [Fact]
    public void DataDictionaryOfALayerItsPartsAndDenominators()
    {
        DataDictionarySTO dictionary = DataDictionary.GetLayerDataDictionary(2);
        // Layer 2's dictionary holds entries 4 to 9, the same six entries whose named values the
        // single-region fact reads for Block 5.
        Assert.Equal(new[] { 4, 5, 6, 7, 8, 9 }, dictionary.dictionary.Select(entry => entry.dataDictionaryID));

        DataDictionaryPartSTO parts = DataDictionary.GetDataDictionaryParts();
        Assert.Equal(new[] { "Population", "Households and workers" }, parts.dictionaryPart.Select(part => part.name));

        // The argument is a comma-separated ID list: asking for 1,2 yields the pairs 2/1 and 5/4,
        // and asking for 2 alone yields no denominators.
        DataDictionaryDenominatorSTO denominators = DataDictionary.GetDataDictionaryDenominators("1,2");
        Assert.Equal("", denominators.errorMessage);
        Assert.Equal(new[] { "2/1", "5/4" }, denominators.denominator.Select(entry => entry.dataDictionaryID + "/" + entry.denominatorID));
        Assert.Empty(DataDictionary.GetDataDictionaryDenominators("2").denominator);
    }

    [Fact]
    public void RegionListDataUnderBothNames()
    {
        // The regions are asked for as 3 then 1, yet the rows come back ordered 1 then 3, with
        // entry 4 before entry 7 for each region; both job names must return this same string.
        const string expected = "1:4=100 1:7=Block 1 3:4=300 3:7=Block 3";
        LayerRegionsDataSTO sto = RegionData.GetRegionListData(2, new List<int> { 3, 1 }, "2,2", "4,7");
        Assert.Equal("", sto.errorMessage);
        Assert.Equal(expected, Values(sto.regionsDataList));
        Assert.Equal(expected, Values(BoundingBoxRegions.GetRegionListData(2, new List<int> { 3, 1 }, "2,2", "4,7").regionsDataList));
    }

    [Fact]
    public void OneRegionsNamedValues()
    {
        RegionDataListSTO sto = RegionData.GetRegionDataList(2, 5);
        Assert.Equal("", sto.errorMessage);
        Assert.Equal("Total population=500, Voting age population=350, Households=200, Name=Block 5, Workers=250, Workers taking public transit=25",
            String.Join(", ", sto.regionDataList.Select(pair => pair.name + "=" + pair.dataValue)));
    }

    [Fact]
    public void DistrictDataTotalsEachPosition()
    {
        // The total rows carry region -1 in place of a region ID, one row per requested entry;
        // entry 4 summed over regions 1, 2 and 3 gives 600.
        Assert.Equal("-1:4=600 -1:8=300", Values(DistrictData.GetDistrictData(1, "1,2,3", "2,2", "4,8")));
    }

    [Fact]
    public void DistrictDataSummaryFromACompressedList()
    {
        // The region list goes in compressed by CompressionManager, and the district ID 3 is
        // echoed back in the result.
        DistrictDataSummarySTO sto = DistrictDataSummary.GetDistrictDataSummary(3, CompressionManager.Compress("1,2"), "1,1", "1,3");
        Assert.Equal("", sto.errorMessage);
        Assert.Equal(3, sto.districtID);
        Assert.Equal("-1:1=5500 -1:3=2200", Values(sto.districtDataSummaryList));
    }

    [Fact]
    public void DistrictDataSummaryOfAnEmptyOrMalformedList()
    {
        DistrictDataSummarySTO empty = DistrictDataSummary.GetDistrictDataSummary(3, CompressionManager.Compress(""), "2", "4");
        Assert.Equal("", empty.errorMessage);
        Assert.Empty(empty.districtDataSummaryList);

        // A non-numeric item such as x sets an error message and leaves the list null, whereas the
        // empty list above yields an empty list and no error.
        DistrictDataSummarySTO malformed = DistrictDataSummary.GetDistrictDataSummary(3, CompressionManager.Compress("1,x"), "2", "4");
        Assert.NotEqual("", malformed.errorMessage);
        Assert.Null(malformed.districtDataSummaryList);
    }

    [Fact]
    public void RegionIDsInView()
    {
        // The view runs from 30.3 to 30.9 in latitude and from -99.7 to -99.1 in longitude,
        // reaching the four squares 1, 2, 4 and 5; the IDs come back packed.
        RegionIDsSTO sto = BoundingBoxRegions.GetRegionIDsInView(2, 30.9, -99.1, 30.3, -99.7);
        Assert.Equal("", sto.errorMessage);
        Assert.Equal(new[] { 1, 2, 4, 5 }, Packed.Unpack<List<int>>(sto.compressedRegionIDList));
    }

    [Fact]
    public void LassoSelectsTheSquaresItCovers()
    {
        // The lasso spans -99.8 to -98.7 and 30.2 to 30.8, wholly covering the two squares from
        // -99.75 to -98.75 in the row from 30.25 to 30.75. Those are squares 1 and 2; the third
        // square of that row reaches to -98.25, so it is only partly inside and is not returned.
        ShapeUogidSTO sto = ShapeUogIDs.GetShapeUogIDs("POLYGON((-99.8 30.2, -98.7 30.2, -98.7 30.8, -99.8 30.8, -99.8 30.2))", 2, 4);
        Assert.Equal("", sto.errorMessage);
        Assert.Equal(4, sto.districtID);
        Assert.Equal(new[] { 1, 2 }, sto.uogidList);
    }

    [Fact]
    public void SelfCrossingLassoIsRefused()
    {
        // Swapping the second and fourth corners makes the edges cross; the job then returns an
        // error message and a null list.
        ShapeUogidSTO sto = ShapeUogIDs.GetShapeUogIDs("POLYGON((-99.8 30.2, -98.7 30.8, -98.7 30.2, -99.8 30.8, -99.8 30.2))", 2, 4);
        Assert.StartsWith("Can't evaluate your lasso", sto.errorMessage);
        Assert.Null(sto.uogidList);
    }

    [Fact]
    public void ACSReportDefinitionAndDistrictSummary()
    {
        ACSDistrictSummaryReportDefinitionSTO definition = Report.GetACSReportDefinition();
        Assert.Equal("", definition.errorMessage);
        Assert.Equal(new[] { "B08301/8 Workers 16 years and over", "B08301/9 Public transportation" },
            Packed.Unpack<ACSDistrictSummaryReportDefinitionListDTO>(definition.results).ACSDistrictSummaryReportDefinitionList.Select(row => row.tableID + "/" + row.dataDictionaryID + " " + row.label));

        // Regions 1, 2 and 9 are summed for table B08301, giving 600 for entry 8 and 60 for entry
        // 9.
        ACSDistrictSummaryReportSTO summary = Report.GetACSDistrictDataSummary(1, CompressionManager.Compress("1,2,9"), "2", "B08301");
        Assert.Equal("", summary.errorMessage);
        Assert.Equal(new[] { "8=600", "9=60" }, summary.dataSummary.Select(total => total.dataDictionaryID + "=" + total.dataValue));
    }
}
