/*
 * Returns the list of district plan types as serialized, compressed bytes, following the same
 * steps as the census geometry download. It runs a timestamp check against DistrictPlanTypes.txt,
 * then a data layer read, DataContract serialization and compression.
 */
using System;
using System.Collections.Generic;

using PelvoZa.DataAccess;
using PelvoZa.libSTO;
using PelvoZa.libSvDTO;
using PelvoZa.libSvCommonUtilities;

namespace PelvoZa.libServiceBusinessRules
{
    public static class DistrictPlanTypes
    {
        public static DistrictPlanTypeSTO GetDistrictPlanTypes(DateTime clientFileTimestamp)
        {
            DistrictPlanTypeSTO result = new DistrictPlanTypeSTO();
            try
            {
                Boolean retrieveFileFlg = true;
                try
                {
                    File.IsFileStale(clientFileTimestamp, File.CensusStorageURL, "opendistricts", "DataFileTimestamps", "DistrictPlanTypes.txt");
                }
                catch //swallow error and get the file anyway; 
                {
                    retrieveFileFlg = true;
                }

                if (retrieveFileFlg == true)
                {
                    DAL_CensusData DALDataAccess = new DAL_CensusData();
                    List<DistrictPlanTypeDTO> districtPlanTypeList = DALDataAccess.GetDistrictPlanTypes();
                    DistrictPlanTypeListDTO resultList = new DistrictPlanTypeListDTO();
                    resultList.districtPlanTypeList = districtPlanTypeList;
                    // The client has to decompress first and then deserialize as a
                    // DistrictPlanTypeListDTO, reversing these two steps.
                    byte[] plainData = Serializer.Serialize(resultList);
                    byte[] packedData = CompressionManager.Compress(plainData);
                    result.packedDataList = packedData;
                }
            }
            catch (Exception ex)
            {
                // Failures in the read, serialization or compression land here and leave
                // packedDataList unset. The message prefix identifies which download failed.
                result.errorMessage = "Can not download DistrictPlanFile Types data : " + ex.Message;
            }
            return result;
        } 
    }
}
