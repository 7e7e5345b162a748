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
        /// The quarter's deductions of the branches (@p0, @p1) that the daily imports wrote, in one layout: term deposits as
        /// DEDUCTIONDETAIL's columns are named, other payments by position (form first, then the quarter, the deductee ID,
        /// the customer ID; serial number 67th).
        /// </summary>
        private const string TextFileDeductions =
            "WITH TEXTFILEDEDUCTION AS MATERIALIZED (SELECT * FROM (SELECT X.BRANCHID AS BRANCHCODE, X.FORMTYPE AS FORMID, X.QUARTER, X.SERIALNO::integer AS SERIALNO, D.REFERENCENO " +
            "FROM DEDUCTIONDETAIL X JOIN DEDUCTEE D ON D.DEDUCTEEID = X.DEDUCTEECODE WHERE X.SERIALNUMBER IS NULL AND X.BRANCHID IS NOT NULL " +
            "UNION ALL SELECT B.BRANCHCODE, X.DEDUCTEECODE, X.ASSESSMENTYEAR, X.SERIALNUMBER, X.SERIALNO FROM DEDUCTIONDETAIL X " +
            "JOIN DEDUCTEE D ON D.DEDUCTEEID = X.FINANCIALPERIOD JOIN COMPANYBRANCH B ON B.BRANCHID = D.BRANCHID WHERE X.SERIALNUMBER IS NOT NULL) T " +
            "WHERE BRANCHCODE = ANY(string_to_array(@p0, ',')) AND QUARTER = @p1) ";

        /// <summary>
        /// For each of the branches and forms, the last serial number of the quarter's deductions (BRANCHCODE, FORMID,
        /// SERIALNO); after them, for each of their customer IDs, the last serial number of its deductions (BRANCHID,
        /// DEDUCTREFRENCENO, DEDUCFVALUE).
        /// </summary>
        public DataTable GetTextFilesDeductionSerialNo(string branchCodes, int quarter)
        {
            return DB.ExecuteDataTable(TextFileDeductions +
                "SELECT BRANCHCODE, FORMID, max(SERIALNO) AS SERIALNO, NULL AS BRANCHID, NULL AS DEDUCTREFRENCENO, NULL::integer AS DEDUCFVALUE FROM TEXTFILEDEDUCTION GROUP BY BRANCHCODE, FORMID " +
                "UNION ALL SELECT NULL, FORMID, NULL, BRANCHCODE, REFERENCENO, max(SERIALNO) FROM TEXTFILEDEDUCTION " +
                "GROUP BY BRANCHCODE, FORMID, REFERENCENO ORDER BY BRANCHID NULLS FIRST",
                branchCodes, quarter);
        }
    }
}
