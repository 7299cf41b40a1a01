/*
 * Two data layer lookups for region demographics, each returning an STO with errorMessage set
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PelvoZa.libSTO;
using PelvoZa.libSvDTO;
using PelvoZa.DataAccess;

namespace PelvoZa.libServiceBusinessRules
{
    public static class RegionData
    {
        public static LayerRegionsDataSTO GetRegionListData(int iTargetLayerID, List<int> iRegionIDList, string iSourceLayerIDList, string iDictionaryIDList)
        {
            LayerRegionsDataSTO viewSTO = new LayerRegionsDataSTO();
            try
            {
                DAL_CensusData DALDataAccess = new DAL_CensusData();
                viewSTO.regionsDataList = DALDataAccess.GetRegionListData(iTargetLayerID, iRegionIDList, iSourceLayerIDList, iDictionaryIDList);
                // layerID is filled only after the query succeeds, so on failure it keeps its
                // default. GetRegionDataList below sets it first and returns it in both cases.
                viewSTO.layerID = iTargetLayerID;
                return viewSTO;
            }
            catch (Exception ex)
            {
                viewSTO.errorMessage = ex.Message;
                return viewSTO;
            }
        }

        public static RegionDataListSTO GetRegionDataList(int iLayerID, int iRegionID)
        {
            RegionDataListSTO viewSTO = new RegionDataListSTO();
            viewSTO.layerID = iLayerID;
            try
            {
                DAL_CensusData DALDataAccess = new DAL_CensusData();
                // Returns the data for a single region on one layer; if this call throws,
                // regionDataList stays unset.
                viewSTO.regionDataList = DALDataAccess.GetRegionData(iLayerID, iRegionID);
                return viewSTO;
            }
            catch (Exception ex)
            {
                viewSTO.errorMessage = ex.Message;
                return viewSTO;
            }
        }
    }
}
