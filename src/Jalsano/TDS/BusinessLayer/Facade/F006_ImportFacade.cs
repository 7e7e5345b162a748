using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class F006_ImportFacade
    {
        public DataTable BranchTable()
        {
            return DB.ExecuteDataTable("SELECT BRANCHCODE, BRANCHID FROM COMPANYBRANCH ORDER BY BRANCHID");
        }

        /// <summary>
        /// For every branch, the last PAN reference (NOPANnnnnn) given to its non-employees, empty when none.
        /// </summary>
        public DataTable GetNonEmployeeMaxPanReference()
        {
            return DB.ExecuteDataTable(
                "SELECT B.BRANCHCODE, coalesce(max(D.PANREFERENCE), '') AS PanReference FROM COMPANYBRANCH B " +
                "LEFT JOIN DEDUCTEE D ON D.BRANCHID = B.BRANCHID AND D.PANREFERENCE LIKE 'NOPAN%' " +
                "AND EXISTS (SELECT 1 FROM NONEMPLOYEE N WHERE N.DEDUCTEEID = D.DEDUCTEEID) GROUP BY B.BRANCHCODE");
        }

        /// <summary>
        /// For each of the branches, the last serial number of its non-employees, 0 when none.
        /// </summary>
        public DataTable SerialNoTable(string branchCodes)
        {
            return DB.ExecuteDataTable(
                "SELECT B.BRANCHCODE, coalesce(max(N.SERIALNO), 0) AS SERIALNO FROM COMPANYBRANCH B " +
                "LEFT JOIN DEDUCTEE D ON D.BRANCHID = B.BRANCHID LEFT JOIN NONEMPLOYEE N ON N.DEDUCTEEID = D.DEDUCTEEID " +
                "WHERE B.BRANCHCODE = ANY(string_to_array(@p0, ',')) GROUP BY B.BRANCHCODE",
                branchCodes);
        }

        public Dictionary<string, string> GetAllPANRefNo()
        {
            throw new NotImplementedException("J6");
        }

        public Dictionary<string, string> GetAllPan()
        {
            throw new NotImplementedException("J6");
        }

        public List<string> BranchDeductorList(string branchCodes, short quarter)
        {
            throw new NotImplementedException("J6");
        }

        public DataTable GetDeductorStateIDTable(string branchCode, short quarter)
        {
            throw new NotImplementedException("J6");
        }
    }
}
