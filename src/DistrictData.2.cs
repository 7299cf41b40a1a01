using System.Collections.Generic;
using System.Linq;
using PelvoZa.DataAccess;
using PelvoZa.libSvDTO;

namespace PelvoZa.libServiceBusinessRules
{
    public static class DistrictData
    {
        public static List<RegionDataDTO> GetDistrictData(int iDistrictID, string iRegionIDList, string iSourceLayerIDList, string iDictionaryIDList)
        {

                DAL_CensusData dal = new DAL_CensusData();
                // The ID lists are passed as strings, and their format is left to the data layer.
                List<RegionDataDTO> regionsList = dal.GetDistrictDataSummary(iDistrictID, iRegionIDList, iSourceLayerIDList, iDictionaryIDList);

                List <RegionDataDTO> answer = (from q in regionsList
                                                       select q).ToList();
                // The result is always a list and never null; an empty result gives a fresh empty
                // list.
                if (answer.Count == 0)
                    return new List<RegionDataDTO>();
                else
                    return answer;

        }
        
        

    }
}
