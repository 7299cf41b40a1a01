/*
 * Builds the census geometry download for a client. It checks whether the client's cached copy is
 * older than the CensusGeometry.txt timestamp blob, and whether that blob carries a readable row
 * count. Only when one of these fails does it read all geometry rows through the data layer,
 * serialize them and compress the bytes. When the client copy is current, packedDataList stays
 * unset and only rowCount comes back.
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
    public static class CensusGeometry
    {
        public static CensusGeometrySTO GetCensusGeometry(DateTime clientFileTimestamp)
        {
            CensusGeometrySTO result = new CensusGeometrySTO();
            try
            {
                Boolean retrieveFileFlg = true;
                try
                {
                    retrieveFileFlg = File.IsFileStale(clientFileTimestamp
                        , File.CensusStorageURL
                        , "opendistricts"
                        , "DataFileTimestamps"
                        , "CensusGeometry.txt");
                    result.rowCount = File.GetBlockBlobRowCount(File.CensusStorageURL
                        , "opendistricts"
                        , "DataFileTimestamps"
                        , "CensusGeometry.txt");
                    // GetBlockBlobRowCount returns -1 when the RowCount metadata is absent or not
                    // an integer. A negative count therefore forces a fresh download even if the
                    // client's timestamp is current.
                    if (result.rowCount < 0)
                    {
                        retrieveFileFlg = true; //we must be unable to read from file, so go get the file
                    }
                }
                catch (Exception ex) //swallow error and get the file anyway; 
                {
                    // Any storage failure, such as a missing blob or a network error, also forces
                    // the download, so the response falls back to data read through the data
                    // layer.
                    retrieveFileFlg = true;
                }

                if (retrieveFileFlg == true)
                {
                    DAL_CensusData DALDataAccess = new DAL_CensusData();
                    List<CensusGeometryDTO> censusGeometryList = DALDataAccess.GetCensusGeometry();
                    CensusGeometryListDTO resultList = new CensusGeometryListDTO();
                    resultList.censusGeometryList = censusGeometryList;
                    byte[] plainData = Serializer.Serialize(resultList);
                    byte[] packedData = CompressionManager.Compress(plainData);
                    result.packedDataList = packedData;
                }
            }
            catch (Exception ex)
            {
                // Failures in the data read, serialization or compression end up here, and result
                // keeps any rowCount already read.
                result.errorMessage = " Can not download Census Geometry data :" + ex.Message;
            }
            return result;
        }   
    }
}
