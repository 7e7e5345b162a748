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
