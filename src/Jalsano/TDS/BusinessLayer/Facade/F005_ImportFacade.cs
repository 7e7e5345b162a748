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
        public bool UpdateCurReqForNew(int branchID)
        {
            throw new NotImplementedException("J2");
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
            throw new NotImplementedException("J2");
        }

        public Dictionary<string, int> GetDeductionSerNo(List<NICBDeduction> deductions)
        {
            throw new NotImplementedException("J2");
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
