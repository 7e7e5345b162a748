using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class F005_ImportFacade
    {
        /// <summary>
        /// Ends the branch's current import request, before a new one is made.
        /// </summary>
        public bool UpdateCurReqForNew(int branchID)
        {
            DB.ExecuteNonQuery("UPDATE IMPORTSTATUS SET ISREQUESTACTIVE = false WHERE BRANCHID = @p0 AND ISREQUESTACTIVE", branchID);
            return true;
        }

        /// <summary>
        /// The branch's current import request, or null when it has none.
        /// </summary>
        public ImportStatus GetCurImportDetails(int branchID)
        {
            DataTable table = DB.ExecuteDataTable("SELECT * FROM IMPORTSTATUS WHERE BRANCHID = @p0 AND ISREQUESTACTIVE ORDER BY IMPORTSTATUSID DESC LIMIT 1", branchID);
            if (table.Rows.Count == 0)
                return null;
            DataRow row = table.Rows[0];
            return new ImportStatus
            {
                BranchID = row.Field<int>("BRANCHID"),
                MonthId = row.Field<int>("MONTHID"),
                IsValid = row.Field<bool>("ISVALID"),
                IsRequestActive = row.Field<bool>("ISREQUESTACTIVE"),
                QueueId = row.Field<string>("QUEUEID"),
                CurStatus = row.Field<int>("CURSTATUS"),
                RecCount = row.Field<int>("RECCOUNT"),
                ImportedDate = row.IsNull("IMPORTEDDATE") ? Common.DefaultDate : row.Field<DateTime>("IMPORTEDDATE")
            };
        }

        public bool SaveImportStatusDetail(ImportStatus importStatus)
        {
            DB.ExecuteNonQuery("INSERT INTO IMPORTSTATUS (BRANCHID, MONTHID, ISVALID, ISREQUESTACTIVE, QUEUEID, CURSTATUS, RECCOUNT) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                importStatus.BranchID, importStatus.MonthId, importStatus.IsValid, importStatus.IsRequestActive, importStatus.QueueId, importStatus.CurStatus, importStatus.RecCount);
            return true;
        }

        /// <summary>
        /// Serial numbers of the saved deductions that the given ones are: 1 for those whose payment is negative,
        /// 2 for those whose payment is below the tax deducted.
        /// </summary>
        public Dictionary<string, int> GetDeductionSerNo(List<NICBDeduction> deductions)
        {
            Dictionary<string, int> serialNumbers = new Dictionary<string, int>();
            foreach (NICBDeduction deduction in deductions)
            {
                DataTable found = DB.ExecuteDataTable(
                    "SELECT D.SERIALNO FROM DEDUCTIONDETAIL D JOIN DEDUCTEE E ON E.DEDUCTEEID = D.DEDUCTEECODE " +
                    "WHERE E.BRANCHID = @p0 AND upper(E.REFERENCENO) = upper(@p1) AND D.FORMTYPE = @p2 AND D.QUARTER = @p3 " +
                    "AND D.PAYMENTMADE = @p4 AND D.PAYMENTDATE = @p5 ORDER BY D.DEDUCTIONID",
                    deduction.BranchId, deduction.CustomerID ?? string.Empty, (int)deduction.FormType, (int)deduction.Quarter, DB.ToText(deduction.PaymentMade), DB.ToText(deduction.PaymentDate));
                foreach (DataRow row in found.Rows)
                    serialNumbers[row.Field<string>("SERIALNO")] = deduction.PaymentMade < 0 ? 1 : 2;
            }
            return serialNumbers;
        }

        public DataTable GetExistingDeductees(int branchID, string referenceNos)
        {
            throw new NotImplementedException("J4");
        }

        public DataTable GetExistingDeductees(string branchCodes, string referenceNos)
        {
            throw new NotImplementedException("J7");
        }

        public bool UpdateExistingDeductees(DataTable deductees, DataTable existingDeductees)
        {
            throw new NotImplementedException("J4");
        }

        public bool UpdateExistingDeducteesKB(DataTable deductees, DataTable existingDeductees)
        {
            throw new NotImplementedException("J5");
        }

        public bool DeleteExistingF005Records(int branchID, int formID, int quarter, int sectionID)
        {
            throw new NotImplementedException("J2");
        }

        public bool SaveChallanDetails(List<Challan> challans)
        {
            throw new NotImplementedException("J2");
        }

        public DataTable GetDeductionDetailF005(int branchID, int quarter)
        {
            throw new NotImplementedException("J2");
        }

        public DataTable GetChallanDetailF005(int branchID, int formID, int quarter, int sectionID)
        {
            throw new NotImplementedException("J2");
        }
    }
}
