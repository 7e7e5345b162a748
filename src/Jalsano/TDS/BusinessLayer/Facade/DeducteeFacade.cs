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
            return GetDeducteeIDBasedonNamePanAndbranch(branchCodes, referenceNos, withNonEmployee);
        }

        /// <summary>
        /// ID, branch, reference number, name and PAN of the deductees of the branches that have the reference numbers;
        /// without those that already are non-employees when withNonEmployee is false.
        /// </summary>
        public DataTable GetDeducteeIDBasedonNamePanAndbranch(string branchCodes, string referenceNos, bool withNonEmployee)
        {
            return DB.ExecuteDataTable(
                "SELECT D.DEDUCTEEID, D.BRANCHID, B.BRANCHCODE, D.REFERENCENO, D.DEDUCTEENAME AS NAME, D.DEDUCTEEPAN AS PAN FROM DEDUCTEE D JOIN COMPANYBRANCH B ON B.BRANCHID = D.BRANCHID " +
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
            return LastPanReferences("EMPLOYEE");
        }

        /// <summary>
        /// For each of the branches, the last serial number of its employees, 0 when none.
        /// </summary>
        public DataTable GetEmployeeSerialNo(string branchCodes)
        {
            return LastSerialNumbers(branchCodes, "EMPLOYEE", "SERIALNUMBER");
        }

        /// <summary>
        /// For every branch, the last PAN reference (NOPANnnnnn) given to its deductees that are in the table
        /// (EMPLOYEE or NONEMPLOYEE), empty when none.
        /// </summary>
        internal static DataTable LastPanReferences(string deducteeTable)
        {
            return DB.ExecuteDataTable(
                "SELECT B.BRANCHCODE, coalesce(max(D.PANREFERENCE), '') AS PanReference FROM COMPANYBRANCH B " +
                "LEFT JOIN DEDUCTEE D ON D.BRANCHID = B.BRANCHID AND D.PANREFERENCE LIKE 'NOPAN%' " +
                "AND EXISTS (SELECT 1 FROM " + deducteeTable + " T WHERE T.DEDUCTEEID = D.DEDUCTEEID) GROUP BY B.BRANCHCODE");
        }

        /// <summary>
        /// For each of the branches, the last serial number of its deductees in the table (EMPLOYEE or NONEMPLOYEE),
        /// 0 when none.
        /// </summary>
        internal static DataTable LastSerialNumbers(string branchCodes, string deducteeTable, string serialColumn)
        {
            return DB.ExecuteDataTable(
                "SELECT B.BRANCHCODE, coalesce(max(T." + serialColumn + "), 0) AS SERIALNO FROM COMPANYBRANCH B " +
                "LEFT JOIN DEDUCTEE D ON D.BRANCHID = B.BRANCHID LEFT JOIN " + deducteeTable + " T ON T.DEDUCTEEID = D.DEDUCTEEID " +
                "WHERE B.BRANCHCODE = ANY(string_to_array(@p0, ',')) GROUP BY B.BRANCHCODE",
                branchCodes);
        }

        /// <summary>
        /// The employees of the branches (a comma-joined list of branch IDs), or the one employee given.
        /// </summary>
        public List<Employee> GetEmployeesDetail(int deducteeID, string branchIDs)
        {
            return DB.ExecuteDataTable(
                "SELECT D.DEDUCTEEID, D.BRANCHID, E.SERIALNUMBER, coalesce(D.REFERENCENO, '') AS REFERENCENO, coalesce(D.DEDUCTEENAME, '') AS DEDUCTEENAME, " +
                "coalesce(D.DEDUCTEEPAN, '') AS DEDUCTEEPAN FROM DEDUCTEE D JOIN EMPLOYEE E ON E.DEDUCTEEID = D.DEDUCTEEID " +
                "WHERE (@p0 = 0 OR D.DEDUCTEEID = @p0) AND D.BRANCHID::text = ANY(string_to_array(@p1, ',')) ORDER BY D.BRANCHID, E.SERIALNUMBER",
                deducteeID, branchIDs ?? string.Empty).AsEnumerable()
                .Select(row => new Employee
                {
                    DeducteeID = row.Field<int>("DEDUCTEEID"),
                    BranchID = row.Field<int>("BRANCHID"),
                    SerialNumber = row.Field<int>("SERIALNUMBER"),
                    ReferenceNumber = row.Field<string>("REFERENCENO"),
                    DeducteeName = row.Field<string>("DEDUCTEENAME"),
                    PAN = row.Field<string>("DEDUCTEEPAN")
                }).ToList();
        }

        /// <summary>
        /// The next PAN reference (NOPANnnnnn) free in the branches: the import hands it out first, then counts on.
        /// </summary>
        public string GetMaxBranchidsPanReference(string branchIDs)
        {
            object next = DB.ExecuteScalar(
                "SELECT coalesce(max(substring(PANREFERENCE FROM 6)::integer), 0) + 1 FROM DEDUCTEE " +
                "WHERE PANREFERENCE ~ '^NOPAN[0-9]+$' AND BRANCHID::text = ANY(string_to_array(@p0, ','))", branchIDs ?? string.Empty);
            return "NOPAN" + Convert.ToInt32(next).ToString("00000");
        }
    }
}
