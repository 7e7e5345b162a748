using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class DeductionFacade
    {
        /// <summary>
        /// For each of the branches and forms, the last serial number of the quarter's deductions.
        /// </summary>
        public DataTable GetTextFilesDeductionSerialNo(string branchCodes, int quarter)
        {
            return DB.ExecuteDataTable(
                "SELECT BRANCHID AS BRANCHCODE, FORMTYPE AS FORMID, max(SERIALNO::integer) AS SERIALNO FROM DEDUCTIONDETAIL " +
                "WHERE BRANCHID = ANY(string_to_array(@p0, ',')) AND QUARTER = @p1 AND SERIALNO ~ '^[0-9]+$' GROUP BY BRANCHID, FORMTYPE",
                branchCodes, quarter);
        }
    }
}
