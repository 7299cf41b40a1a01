/*
 * Decompresses a client-supplied region ID list and returns the demographic summary for one
 * district. The summary is wrapped with the district ID and any error message.
 */
using System;
using System.Collections.Generic;

using PelvoZa.libSTO;
using PelvoZa.libSvDTO;
using PelvoZa.DataAccess;
using PelvoZa.libSvCommonUtilities;

namespace PelvoZa.libServiceBusinessRules
{
    public static class DistrictDataSummary
    {
        public static DistrictDataSummarySTO GetDistrictDataSummary(int iDistrictID, byte[] compressediRegionIDList, string iSourceLayerIDList, string iDictionaryIDList)
        {
            DAL_CensusData DALDataAccess = new DAL_CensusData();
            DistrictDataSummarySTO viewSTO = new DistrictDataSummarySTO();
            // Set before the try so the district ID comes back even when decompression or the
            // query fails.
            viewSTO.districtID = iDistrictID;
            try
            {
                string iRegionIDList = CompressionManager.Decompress(compressediRegionIDList); //decompress the byte array into string list
                // An empty list short-circuits to an empty summary. Passing "" on to
                // GetDistrictData would fail, since it splits on commas and parses each piece with
                // Int32.Parse.
                if (iRegionIDList.Equals(""))
                {
                    viewSTO.districtDataSummaryList = new List<RegionDataDTO>();
                }
                else
                {
                    viewSTO.districtDataSummaryList = DistrictData.GetDistrictData(iDistrictID, iRegionIDList, iSourceLayerIDList, iDictionaryIDList);
                }
            }
            catch (Exception ex)
            {
                viewSTO.errorMessage = ex.Message;
                return viewSTO;
            }
            return viewSTO;
        }
    }
}
