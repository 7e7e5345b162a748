/*
 * Database calls behind the import of deductees and of import requests. An import request is a row
 * in IMPORTSTATUS: UpdateCurReqForNew clears the active flag on the branch's rows,
 * SaveImportStatusDetail inserts the new row, and GetCurImportDetails reads back the newest active
 * row, so the calls go in that order to leave one active request. Deductee updates first fetch
 * existing rows through a GetExistingDeductees overload, then match the incoming rows against
 * them, by branch and reference number or by deductee ID, and write each match through
 * UpdateDeductee.
 */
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
            // Every active row of the branch is switched off, not just the newest, so afterwards
            // the branch has no active request.
            DB.ExecuteNonQuery("UPDATE IMPORTSTATUS SET ISREQUESTACTIVE = false WHERE BRANCHID = @p0 AND ISREQUESTACTIVE", branchID);
            return true;
        }

        /// <summary>
        /// The branch's current import request, or null when it has none.
        /// </summary>
        public ImportStatus GetCurImportDetails(int branchID)
        {
            // If several rows are active, the one with the highest IMPORTSTATUSID wins.
            DataTable table = DB.ExecuteDataTable("SELECT * FROM IMPORTSTATUS WHERE BRANCHID = @p0 AND ISREQUESTACTIVE ORDER BY IMPORTSTATUSID DESC LIMIT 1", branchID);
            if (table.Rows.Count == 0)
            {
                return null;
            }
            DataRow row = table.Rows[0];
            // A null IMPORTEDDATE maps to Common.DefaultDate, because Field<DateTime> would throw
            // on it; the other columns are read as non-null.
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
            // IMPORTEDDATE is not part of the insert, and IsRequestActive is written as given, so
            // the caller must set it for GetCurImportDetails to find the new request.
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
            // An empty list gives an empty dictionary; one query is run for each deduction.
            Dictionary<string, int> serialNumbers = new Dictionary<string, int>();
            foreach (NICBDeduction deduction in deductions)
            {
                // A saved deduction matches on branch, reference number ignoring case, form,
                // quarter, payment amount and payment date.
                DataTable found = DB.ExecuteDataTable(
                    "SELECT D.SERIALNO FROM DEDUCTIONDETAIL D JOIN DEDUCTEE E ON E.DEDUCTEEID = D.DEDUCTEECODE " +
                    "WHERE E.BRANCHID = @p0 AND upper(E.REFERENCENO) = upper(@p1) AND D.FORMTYPE = @p2 AND D.QUARTER = @p3 " +
                    "AND D.PAYMENTMADE = @p4 AND D.PAYMENTDATE = @p5 ORDER BY D.DEDUCTIONID",
                    deduction.BranchId, deduction.CustomerID ?? string.Empty, (int)deduction.FormType, (int)deduction.Quarter, DB.ToText(deduction.PaymentMade), DB.ToText(deduction.PaymentDate));
                foreach (DataRow row in found.Rows)
                {
                    // Keyed by serial number, so when two deductions find the same saved row, the
                    // later one in the list decides. For example, a payment of -500 gives 1 and
                    // one of 300 gives 2.
                    serialNumbers[row.Field<string>("SERIALNO")] = deduction.PaymentMade < 0 ? 1 : 2;
                }
            }
            return serialNumbers;
        }

        /// <summary>
        /// The deductees of the company of the branch that have the reference numbers.
        /// </summary>
        public DataTable GetExistingDeductees(int branchID, string referenceNos)
        {
            // referenceNos is a comma-joined list compared ignoring case, so "ab1,Cd2" matches AB1
            // and cd2; spaces are not trimmed, so "ab1, cd2" would miss the second.
            return DB.ExecuteDataTable(
                "SELECT D.DEDUCTEEID, D.BRANCHID, B.BRANCHCODE, D.REFERENCENO FROM DEDUCTEE D JOIN COMPANYBRANCH B ON B.BRANCHID = D.BRANCHID " +
                "WHERE upper(D.REFERENCENO) = ANY(string_to_array(upper(@p0), ','))",
                referenceNos);
        }

        /// <summary>
        /// The deductees of the branches that have the reference numbers.
        /// </summary>
        public DataTable GetExistingDeductees(string branchCodes, string referenceNos)
        {
            // Passing true keeps deductees that already are non-employees in the result.
            return new DeducteeFacade().GetDeducteeIDBasedonNamePanAndbranch(branchCodes, referenceNos, true);
        }

        /// <summary>
        /// Updates the existing deductees with the details given for their branch and reference number.
        /// </summary>
        public bool UpdateExistingDeductees(DataTable deductees, DataTable existingDeductees)
        {
            // Each incoming row needs BranchId, ReferenceNo and PanRef columns, plus the columns
            // that UpdateDeductee reads.
            foreach (DataRow deductee in deductees.Rows)
            {
                // Matches on branch ID and on reference number ignoring case. An incoming row that
                // matches several existing rows updates each of them, and one that matches none is
                // skipped.
                foreach (DataRow existing in existingDeductees.AsEnumerable().Where(row => row.Field<int>("BRANCHID") == Common.ConvertToInt(deductee["BranchId"])
                    && string.Equals(row.Field<string>("REFERENCENO"), Common.ConvertToString(deductee["ReferenceNo"]), StringComparison.OrdinalIgnoreCase)))
                {
                    UpdateDeductee(existing.Field<int>("DEDUCTEEID"), deductee, Common.ConvertToString(deductee["PanRef"]));
                }
            }
            return true;
        }

        /// <summary>
        /// Updates the existing deductees with the details given for them.
        /// </summary>
        public bool UpdateExistingDeducteesKB(DataTable deductees, DataTable existingDeductees)
        {
            foreach (DataRow deductee in deductees.Rows)
            {
                // Here the match is by DEDUCTEEID alone, and the PAN reference comes from the
                // PANREFERENCE column; incoming rows whose ID is not among the existing ones are
                // skipped.
                int deducteeID = Common.ConvertToInt(deductee["DEDUCTEEID"]);
                if (existingDeductees.AsEnumerable().Any(row => row.Field<int>("DEDUCTEEID") == deducteeID))
                {
                    UpdateDeductee(deducteeID, deductee, Common.ConvertToString(deductee["PANREFERENCE"]));
                }
            }
            return true;
        }

        /// <summary>
        /// Writes a deductee's name, PAN, reference number and address, and the deductee code (and mobile number, where
        /// given) of its non-employee row. One without a PAN keeps the PAN reference it has.
        /// </summary>
        private static void UpdateDeductee(int deducteeID, DataRow deductee, string panReference)
        {
            // Both updates go in one call, keyed by @p0. PAN reference rule: an empty given value
            // clears it; otherwise an existing NOPAN reference stays; otherwise the given value is
            // written. For example, a stored NOPAN00012 with a given ABC stays NOPAN00012. Without
            // a MobileNO column, null is sent, and coalesce keeps the stored mobile number.
            DB.ExecuteNonQuery(
                "UPDATE DEDUCTEE SET DEDUCTEENAME = @p1, DEDUCTEEPAN = @p2, PANREFERENCE = CASE WHEN @p3 = '' THEN '' WHEN PANREFERENCE LIKE 'NOPAN%' THEN PANREFERENCE ELSE @p3 END, " +
                "ADDRESS1 = @p4, ADDRESS2 = @p5, ADDRESS3 = @p6, ADDRESS4 = @p7, CITY = @p8, STATEID = @p9, PINCODE = @p10, REFERENCENO = @p11 WHERE DEDUCTEEID = @p0; " +
                "UPDATE NONEMPLOYEE SET DEDUCTEECODE = @p12, MOBILENO = coalesce(@p13, MOBILENO) WHERE DEDUCTEEID = @p0",
                deducteeID, deductee["Name"], deductee["Pan"], panReference, deductee["Address1"], deductee["Address2"], deductee["Address3"], deductee["Address4"],
                deductee["City"], deductee["StateID"], deductee["PinCode"], deductee["ReferenceNo"], deductee["DeducteeCode"],
                deductee.Table.Columns.Contains("MobileNO") ? deductee["MobileNO"] : null);
        }

        public bool DeleteExistingF005Records(int branchID, int formID, int quarter, int sectionID)
        {
            throw new NotImplementedException("Only for TDS data in a daily import, which the page never sends (Import TDS and Daily Import are one radio group)");
        }

        public bool SaveChallanDetails(List<Challan> challans)
        {
            throw new NotImplementedException("Only for TDS data in a daily import, which the page never sends (Import TDS and Daily Import are one radio group)");
        }

        public DataTable GetDeductionDetailF005(int branchID, int quarter)
        {
            throw new NotImplementedException("Only for TDS data in a daily import, which the page never sends (Import TDS and Daily Import are one radio group)");
        }

        public DataTable GetChallanDetailF005(int branchID, int formID, int quarter, int sectionID)
        {
            throw new NotImplementedException("Only for TDS data in a daily import, which the page never sends (Import TDS and Daily Import are one radio group)");
        }
    }
}
