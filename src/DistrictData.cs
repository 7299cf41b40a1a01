using System;
using System.Collections.Generic;
using System.Linq;

using PelvoZa.libSTO;
using PelvoZa.libSvDTO;
using PelvoZa.DataAccess;
using PelvoZa.libSvCommonUtilities;

namespace PelvoZa.libServiceBusinessRules
{
    public static class DistrictData
    {
        /// <summary>
        /// Pass a district ID and a list of Region identifiers(polygons).
        /// Return the demographic data of those regions for the district(plan).
        /// </summary>
        /// <param name="iDistrictID">Identifier of district (plan) to compile metrics</param>
        /// <param name="iRegionIDList">Comma separated list of region identifiers that make up the district</param>
        /// <param name="iSourceLayerIDList">Comma separated list of source layer identifiers</param>
        /// <param name="iDictionaryIDList">Comma separated list of data dictionary identifiers</param>
        /// <returns></returns>
        public static List<RegionDataDTO> GetDistrictData(int iDistrictID, string iRegionIDList, string iSourceLayerIDList, string iDictionaryIDList)
        {
            DAL_CensusData DALDataAccess = new DAL_CensusData();
            // The region list must be integers separated by commas; empty entries or spaces make
            // Int32.Parse throw. Layer -1 is passed as the target layer.
            return DALDataAccess.GetRegionListData(-1, iRegionIDList.Split(',').Select(Int32.Parse).ToList(), 
                iSourceLayerIDList, iDictionaryIDList);
        }
    }
}
