using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class ImportFVUFacade
    {
        /// <summary>
        /// The deductees of the branches (or the one given): the non-employees, or else the others; withSalary keeps only
        /// the employees, who have salary details.
        /// </summary>
        public DataTable GetDeducteeDetail(int deducteeID, bool isNonEmployee, bool withSalary, string branchIDs)
        {
            return DB.ExecuteDataTable(
                "SELECT D.DEDUCTEEID, D.BRANCHID, coalesce(D.DEDUCTEENAME, '') AS NAME, coalesce(D.DEDUCTEEPAN, '') AS PAN, coalesce(D.PANREFERENCE, '') AS PANREFERENCE, " +
                "coalesce(D.REFERENCENO, '') AS REFERENCENO FROM DEDUCTEE D WHERE (@p0 = 0 OR D.DEDUCTEEID = @p0) AND D.BRANCHID::text = ANY(string_to_array(@p1, ',')) " +
                "AND EXISTS (SELECT 1 FROM NONEMPLOYEE N WHERE N.DEDUCTEEID = D.DEDUCTEEID) = @p2 " +
                "AND (NOT @p3 OR EXISTS (SELECT 1 FROM EMPLOYEE E WHERE E.DEDUCTEEID = D.DEDUCTEEID)) ORDER BY D.DEDUCTEEID",
                deducteeID, branchIDs ?? string.Empty, isNonEmployee, withSalary);
        }
    }
}
