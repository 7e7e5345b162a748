using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class F011_ImportFacade
    {
        public DataTable GetDeductionCount(string branchCodes, int month)
        {
            throw new NotImplementedException("J6");
        }

        public DataTable GetExistingDeducteesF011(string branchCodes, string referenceNos)
        {
            throw new NotImplementedException("J6");
        }

        /// <summary>
        /// The deductees of the branches that have one of the names and one of the PANs.
        /// </summary>
        public DataTable GetExistingDeducteesF011BasedOnNamePan(string branchCodes, string names, string pans)
        {
            return DB.ExecuteDataTable(
                "SELECT D.DEDUCTEEID, B.BRANCHCODE, D.DEDUCTEENAME AS NAME, D.DEDUCTEEPAN AS PAN, D.REFERENCENO FROM DEDUCTEE D JOIN COMPANYBRANCH B ON B.BRANCHID = D.BRANCHID " +
                "WHERE B.BRANCHCODE = ANY(string_to_array(@p0, ',')) AND D.DEDUCTEENAME = ANY(string_to_array(@p1, ',')) AND D.DEDUCTEEPAN = ANY(string_to_array(@p2, ','))",
                branchCodes, names, pans);
        }

        public DataTable GetTextFilesDeductionSerialNo(string branchCodes, int quarter)
        {
            throw new NotImplementedException("J6");
        }

        public bool UpdateExistingDeducteesF011(DataTable deductees, DataTable existingDeductees, bool isEmployee)
        {
            throw new NotImplementedException("J6");
        }
    }
}
