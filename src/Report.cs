/*
 * Serves ACS reporting. GetACSReportDefinition returns the report definition list serialized and
 * compressed. GetACSDistrictDataSummary expands a set of table IDs into data dictionary IDs, pairs
 * each with the same source layer, and queries summary data for one district's regions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PelvoZa.libSTO;
using PelvoZa.libSvDTO;
using PelvoZa.DataAccess;
using PelvoZa.libSvCommonUtilities;

namespace PelvoZa.libServiceBusinessRules
{
    public class Report
    {
        public static ACSDistrictSummaryReportDefinitionSTO GetACSReportDefinition()
        {
            ACSDistrictSummaryReportDefinitionSTO result = new ACSDistrictSummaryReportDefinitionSTO();
            try
            {
                DAL_CensusData DALDataAccess = new DAL_CensusData();
                ACSDistrictSummaryReportDefinitionListDTO plainData = new ACSDistrictSummaryReportDefinitionListDTO();
                plainData.ACSDistrictSummaryReportDefinitionList = DALDataAccess.GetACSReportDefinition();

                // The order is serialize then compress, so the client reverses it to read the
                // ACSDistrictSummaryReportDefinitionListDTO.
                result.results = CompressionManager.Compress(Serializer.Serialize(plainData));
            }
            catch (Exception ex)
            {
                result.errorMessage = ex.Message;
            }
            return result;
        }

        public static ACSDistrictSummaryReportSTO GetACSDistrictDataSummary(int iDistrictID, byte[] compressediRegionIDList, string iSourceLayerID, string iTableIDList)
        {
            ACSDistrictSummaryReportSTO viewSTO = new ACSDistrictSummaryReportSTO();
            try
            {
                DAL_CensusData DALDataAccess = new DAL_CensusData();
                List<String> dataDictionaryIDList = DALDataAccess.GetACSDictionaryIDs(iTableIDList);
                var dictionaryIDsCount = dataDictionaryIDList.Count;
                string iSourceLayerIDList = "";
                // Builds a list with iSourceLayerID repeated once per dictionary ID, so both
                // comma-separated lists have the same number of entries. For example, three IDs
                // and layer "7" give "7,7,7"; with no IDs the list stays empty.
                for (var i = 0; i < dictionaryIDsCount; i++ )
                {
                    if (dictionaryIDsCount == 1) //if there is only one then no comma
                    {
                        iSourceLayerIDList += iSourceLayerID;
                    }
                    else
                    {
                        if (i == dictionaryIDsCount - 1) //if it is the last character in list also no comma
                        {
                            iSourceLayerIDList += iSourceLayerID;
                        }
                        else
                        {
                            iSourceLayerIDList = iSourceLayerIDList + iSourceLayerID + ",";
                        }
                    }
                }
                string iDictionaryIDList = String.Join(",", dataDictionaryIDList);
                string iRegionIDList = CompressionManager.Decompress(compressediRegionIDList); //decompress the byte array into string list
                // An empty region list returns an empty summary without the summary query, though
                // the dictionary ID lookup above has already run.
                if (iRegionIDList.Equals(""))
                {
                    viewSTO.dataSummary = new List<ACSDistrictSummaryDataDTO>();
                }
                else
                {
                    viewSTO.dataSummary = DALDataAccess.GetACSDistrictDataSummary(iDistrictID, iRegionIDList, iSourceLayerIDList, iDictionaryIDList);
                }
            }
            catch (Exception ex)
            {
                // Errors from any step, including the dictionary ID lookup and decompression,
                // leave dataSummary unset.
                viewSTO.errorMessage = ex.Message;
            }

            return viewSTO;
        }
    }
}
