/*
 * Fetches the list of map layers from DAL_CensusData and wraps it in a LayerSTO. On any exception,
 * layerList stays unset and the exception message goes into errorMessage instead of being thrown.
 */
using System;
using System.Collections.Generic;
using PelvoZa.DataAccess;
using PelvoZa.libSTO;
using PelvoZa.libSvDTO;

namespace PelvoZa.libServiceBusinessRules
{
    public static class AppLayers
    {

        public static LayerSTO GetLayers()
        {
            LayerSTO sto = new LayerSTO();

            try
            {
                DAL_CensusData dalCensus = new DAL_CensusData();
                List<LayerDTO> layerList = dalCensus.GetLayers();

                sto.layerList = layerList;
            }
            catch (Exception ex)
            {
                sto.errorMessage = ex.Message;
            }
            return sto;
        }

    }
}
