using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class DeducteeFacade
    {
        /// <summary>
        /// The deductees of the branches that have the reference numbers; without those that already are
        /// non-employees when withNonEmployee is false.
        /// </summary>
        public DataTable GetDeducteeIDBasedonReferenceAndBranch(string branchCodes, string referenceNos, bool withNonEmployee)
        {
            return DB.ExecuteDataTable(
                "SELECT B.BRANCHCODE, D.REFERENCENO, D.DEDUCTEEID FROM DEDUCTEE D JOIN COMPANYBRANCH B ON B.BRANCHID = D.BRANCHID " +
                "WHERE B.BRANCHCODE = ANY(string_to_array(@p0, ',')) AND upper(D.REFERENCENO) = ANY(string_to_array(upper(@p1), ',')) " +
                "AND (@p2 OR NOT EXISTS (SELECT 1 FROM NONEMPLOYEE N WHERE N.DEDUCTEEID = D.DEDUCTEEID)) ORDER BY D.DEDUCTEEID",
                branchCodes, referenceNos, withNonEmployee);
        }

        /// <summary>
        /// Name, PAN and ID of the deductees of the branches that have the reference numbers; without those that
        /// already are non-employees when withNonEmployee is false.
        /// </summary>
        public DataTable GetDeducteeIDBasedonNamePanAndbranch(string branchCodes, string referenceNos, bool withNonEmployee)
        {
            return DB.ExecuteDataTable(
                "SELECT B.BRANCHCODE, D.REFERENCENO, D.DEDUCTEENAME AS NAME, D.DEDUCTEEPAN AS PAN, D.DEDUCTEEID FROM DEDUCTEE D JOIN COMPANYBRANCH B ON B.BRANCHID = D.BRANCHID " +
                "WHERE B.BRANCHCODE = ANY(string_to_array(@p0, ',')) AND upper(D.REFERENCENO) = ANY(string_to_array(upper(@p1), ',')) " +
                "AND (@p2 OR NOT EXISTS (SELECT 1 FROM NONEMPLOYEE N WHERE N.DEDUCTEEID = D.DEDUCTEEID)) ORDER BY D.DEDUCTEEID",
                branchCodes, referenceNos, withNonEmployee);
        }

        /// <summary>
        /// The deductees of the branches; without those that already are employees when withEmployee is false.
        /// </summary>
        public DataTable GetDeducteeIDBasedonNamePanF005(string branchCodes, bool withEmployee)
        {
            return DB.ExecuteDataTable(
                "SELECT D.DEDUCTEEID, D.BRANCHID, B.BRANCHCODE, D.DEDUCTEENAME AS NAME, D.DEDUCTEEPAN AS PAN, D.REFERENCENO FROM DEDUCTEE D JOIN COMPANYBRANCH B ON B.BRANCHID = D.BRANCHID " +
                "WHERE B.BRANCHCODE = ANY(string_to_array(@p0, ',')) AND (@p1 OR NOT EXISTS (SELECT 1 FROM EMPLOYEE E WHERE E.DEDUCTEEID = D.DEDUCTEEID)) ORDER BY D.DEDUCTEEID",
                branchCodes, withEmployee);
        }

        /// <summary>
        /// For every branch, the last PAN reference (NOPANnnnnn) given to its employees, empty when none.
        /// </summary>
        public DataTable GetEmployeeMaxPanRef()
        {
            return DB.ExecuteDataTable(
                "SELECT B.BRANCHCODE, coalesce(max(D.PANREFERENCE), '') AS PanReference FROM COMPANYBRANCH B " +
                "LEFT JOIN DEDUCTEE D ON D.BRANCHID = B.BRANCHID AND D.PANREFERENCE LIKE 'NOPAN%' " +
                "AND EXISTS (SELECT 1 FROM EMPLOYEE E WHERE E.DEDUCTEEID = D.DEDUCTEEID) GROUP BY B.BRANCHCODE");
        }

        /// <summary>
        /// For each of the branches, the last serial number of its employees, 0 when none.
        /// </summary>
        public DataTable GetEmployeeSerialNo(string branchCodes)
        {
            return DB.ExecuteDataTable(
                "SELECT B.BRANCHCODE, coalesce(max(E.SERIALNUMBER), 0) AS SERIALNO FROM COMPANYBRANCH B " +
                "LEFT JOIN DEDUCTEE D ON D.BRANCHID = B.BRANCHID LEFT JOIN EMPLOYEE E ON E.DEDUCTEEID = D.DEDUCTEEID " +
                "WHERE B.BRANCHCODE = ANY(string_to_array(@p0, ',')) GROUP BY B.BRANCHCODE",
                branchCodes);
        }

        public List<Employee> GetEmployeesDetail(int deducteeID, string branchIDs)
        {
            throw new NotImplementedException("J10");
        }

        public string GetMaxBranchidsPanReference(string branchIDs)
        {
            throw new NotImplementedException("J10");
        }
    }
}
