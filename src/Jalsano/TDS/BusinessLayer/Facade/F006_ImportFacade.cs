using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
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
            return DeducteeFacade.LastPanReferences("NONEMPLOYEE");
        }

        /// <summary>
        /// For each of the branches, the last serial number of its non-employees, 0 when none.
        /// </summary>
        public DataTable SerialNoTable(string branchCodes)
        {
            return DeducteeFacade.LastSerialNumbers(branchCodes, "NONEMPLOYEE", "SERIALNO");
        }

        /// <summary>
        /// PAN of each employee, by "branch code-reference number".
        /// </summary>
        public Dictionary<string, string> GetAllPANRefNo()
        {
            Dictionary<string, string> pans = new Dictionary<string, string>();
            foreach (DataRow row in DB.ExecuteDataTable(
                "SELECT B.BRANCHCODE || '-' || D.REFERENCENO AS KEY, D.DEDUCTEEPAN FROM DEDUCTEE D JOIN COMPANYBRANCH B ON B.BRANCHID = D.BRANCHID " +
                "WHERE EXISTS (SELECT 1 FROM EMPLOYEE E WHERE E.DEDUCTEEID = D.DEDUCTEEID) ORDER BY D.DEDUCTEEID").Rows)
            {
                pans[row.Field<string>("KEY")] = row.Field<string>("DEDUCTEEPAN");
            }
            return pans;
        }

        /// <summary>
        /// "branch code-PAN" of every deductee, by "D_" (an employee) or "N_" (any other deductee) with its ID, then
        /// "-" and its reference number.
        /// </summary>
        public Dictionary<string, string> GetAllPan()
        {
            Dictionary<string, string> pans = new Dictionary<string, string>();
            foreach (DataRow row in DB.ExecuteDataTable(
                "SELECT CASE WHEN EXISTS (SELECT 1 FROM EMPLOYEE E WHERE E.DEDUCTEEID = D.DEDUCTEEID) THEN 'D_' ELSE 'N_' END || D.DEDUCTEEID || '-' || coalesce(D.REFERENCENO, '') AS KEY, " +
                "B.BRANCHCODE || '-' || D.DEDUCTEEPAN AS VALUE FROM DEDUCTEE D JOIN COMPANYBRANCH B ON B.BRANCHID = D.BRANCHID").Rows)
            {
                pans[row.Field<string>("KEY")] = row.Field<string>("VALUE");
            }
            return pans;
        }

        /// <summary>
        /// The branches among the given ones that have no deductor details for the quarter.
        /// </summary>
        public List<string> BranchDeductorList(string branchCodes, short quarter)
        {
            return DB.ExecuteDataTable(
                "SELECT CODE FROM unnest(string_to_array(@p0, ',')) AS CODE WHERE NOT EXISTS (SELECT 1 FROM DEDUCTOR R JOIN COMPANYBRANCH B ON B.BRANCHID = R.BRANCHID " +
                "WHERE B.BRANCHCODE = CODE AND R.QUARTER = @p1)",
                branchCodes, (int)quarter).AsEnumerable().Select(row => row.Field<string>("CODE")).ToList();
        }

        /// <summary>
        /// State of the branch's deductor for the quarter.
        /// </summary>
        public DataTable GetDeductorStateIDTable(string branchCode, short quarter)
        {
            DataTable states = new DataTable();
            states.Columns.Add("BRANCHCODE", typeof(string));
            states.Columns.Add("stateid", typeof(byte));
            foreach (DataRow row in DB.ExecuteDataTable(
                "SELECT B.BRANCHCODE, R.STATEID FROM DEDUCTOR R JOIN COMPANYBRANCH B ON B.BRANCHID = R.BRANCHID WHERE B.BRANCHCODE = @p0 AND R.QUARTER = @p1 ORDER BY R.DEDUCTORID",
                branchCode, (int)quarter).Rows)
            {
                states.Rows.Add(row.Field<string>("BRANCHCODE"), (byte)row.Field<int>("STATEID"));
            }
            return states;
        }
    }
}
