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
        public DataTable GetDeducteeIDBasedonReferenceAndBranch(string branchCodes, string referenceNos, bool withNonEmployee)
        {
            throw new NotImplementedException("J4");
        }

        public DataTable GetDeducteeIDBasedonNamePanAndbranch(string branchCodes, string referenceNos, bool withNonEmployee)
        {
            throw new NotImplementedException("J5");
        }

        public DataTable GetDeducteeIDBasedonNamePanF005(string branchCodes, bool withEmployee)
        {
            throw new NotImplementedException("J6");
        }

        public DataTable GetEmployeeMaxPanRef()
        {
            throw new NotImplementedException("J6");
        }

        public DataTable GetEmployeeSerialNo(string branchCodes)
        {
            throw new NotImplementedException("J6");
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
