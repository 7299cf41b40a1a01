/*
 * Validates a lasso polygon given as WKT and returns the integer IDs the data layer finds for that
 * shape on the given layer, tagged with the district ID.
 */
using System;
using System.Collections.Generic;

using PelvoZa.DataAccess;
using PelvoZa.libSTO;
using PelvoZa.libSvDTO;
using Microsoft.SqlServer.Types;

namespace PelvoZa.libServiceBusinessRules
{
    public static class ShapeUogIDs
    {
        public static ShapeUogidSTO GetShapeUogIDs(string iWktList, int iLayerID, int iDistrictID)
        {
            ShapeUogidSTO viewSTO = new ShapeUogidSTO();
            try
            {
                System.Data.SqlTypes.SqlChars wktChar = new System.Data.SqlTypes.SqlChars((System.Data.SqlTypes.SqlString)iWktList.ToString());
                // Parsing uses SRID 4326, and malformed WKT throws here and ends up in
                // errorMessage.
                SqlGeometry geom = SqlGeometry.STGeomFromText(wktChar, 4326);
                // An invalid shape, such as a lasso that crosses itself, is rejected before the
                // query. The parsed geometry serves only this check, and the original text goes to
                // the data layer.
                if (!geom.STIsValid())
                {
                    throw new Exception("Can't evaluate your lasso, Please try again without crossing back into the lasso");
                }
                // districtID is set only after validation passes, so a rejected lasso returns it
                // at its default.
                viewSTO.districtID = iDistrictID;

                DAL_CensusData DALDataAccess = new DAL_CensusData();
                List<int> results = DALDataAccess.GetShapeUogIDs(iWktList, iLayerID);
                viewSTO.uogidList = results;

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
