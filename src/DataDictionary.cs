/*
 * Thin wrappers that fetch data dictionary entries, denominators and dictionary parts through
 * DAL_CensusData and return them in STO envelopes. Any exception is caught and its message placed
 * in errorMessage instead of propagating to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PelvoZa.libSTO;
using PelvoZa.libSvDTO;
using PelvoZa.DataAccess;

namespace PelvoZa.libServiceBusinessRules
{
    public static class DataDictionary
    {
        public static DataDictionarySTO GetLayerDataDictionary(int layerID)
        {
            DataDictionarySTO viewSTO = new DataDictionarySTO();
            try
            {
                viewSTO.dictionary = new List<DataDictionaryDTO>();
                DAL_CensusData DALDataAccess = new DAL_CensusData();
                // If this call throws, dictionary remains the empty list created above, so callers
                // see an empty list plus errorMessage rather than null.
                viewSTO.dictionary = DALDataAccess.GetLayerDataDictionary(layerID);
                return viewSTO;
            }
            catch (Exception ex)
            {
                viewSTO.errorMessage = ex.Message;
                return viewSTO;
            }
        }

        public static DataDictionaryDenominatorSTO GetDataDictionaryDenominators(string iDataPartIDList)
        {
            DataDictionaryDenominatorSTO viewSTO = new DataDictionaryDenominatorSTO();
            try
            {
                DAL_CensusData DALDataAccess = new DAL_CensusData();
                // The ID list string is handed to the data layer unparsed, and its format is not
                // checked here.
                viewSTO.denominator = DALDataAccess.GetDataDictionaryDenominators(iDataPartIDList);
                return viewSTO;
            }
            catch (Exception ex)
            {
                viewSTO.errorMessage = ex.Message;
                return viewSTO;
            }
        }

        public static DataDictionaryPartSTO GetDataDictionaryParts()
        {
            DataDictionaryPartSTO viewSTO = new DataDictionaryPartSTO();
            try
            {
                DAL_CensusData DALDataAccess = new DAL_CensusData();
                // On failure dictionaryPart is left at its default and only errorMessage is set.
                viewSTO.dictionaryPart = DALDataAccess.GetDataDictionaryParts();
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
