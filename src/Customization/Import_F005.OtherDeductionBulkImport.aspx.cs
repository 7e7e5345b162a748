/*
 * Imports a batch of parsed deduction rows for form 2 into the database as a fixed sequence of
 * bulk writes, carrying one success flag through every step. Rows are first matched by branch code
 * and PAN against stored deductees. Pairs already stored have their details updated, and pairs
 * seen only in the file become new DEDUCTEE and NONEMPLOYEE rows. When the batch carries TDS data,
 * the raw rows are staged, earlier records for the quarter are deleted and challans are saved.
 * Deduction details are then inserted against re-read deductee IDs, and TDS imports finish by
 * linking each deduction to its challan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessObjects.Customization;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessObjects.Customization.Exceptions;
using System.Data;
using Jalsano.TDS.DataLayer.DataObjects;

public partial class Customization_Import_F005 : BasePage
{
    /// <summary>
    /// Returns true only when every attempted write succeeded. After the first failure the
    /// remaining writes are skipped, but writes already made are not undone here. isTDSData adds
    /// the staging, delete, challan and deduction-to-challan link steps.
    /// </summary>
    private bool BulkImportOther(List<LORVIBEXDeduction> deductionList, Boolean isTDSData)
    {
        // Success flag threaded through every write below; each write runs only while it is still
        // true.
        bool result = true;
        // Quarter comes from a hidden field on the page; Convert.ToInt32 throws FormatException on
        // a non-numeric value.
        int quarter = Convert.ToInt32(hdnQuarter.Value);
        // Distinct branch codes in the file; anonymous types compare by value, so Distinct removes
        // repeated codes.
        var branchCodes = deductionList.Select((LORVIBEXDeduction line) =>
        {
            return new { BranchCode = line.BranchCode };
        }).ToList().Distinct();

        // Comma-joined list, e.g. codes B1 and B2 give "B1,B2,"; every use below strips the
        // trailing comma before passing the list on.
        string Branchcode = "";
        foreach (var item in branchCodes)
        {
            Branchcode = Branchcode + item.BranchCode + ",";
        }

        // Customer IDs are uppercased before Distinct, so "ab1" and "AB1" count once; the joined
        // list is the second filter for the deductee lookups.
        var referenceNos = deductionList.Select(line => new { ReferenceNo = line.CustomerID.ToUpper() }).Distinct().ToList();
        string panRefernce = "";

        foreach (var item in referenceNos)
        {
            panRefernce += item.ReferenceNo + ",";
        }

        referenceNos = null;

        // Session branch record; its Code replaces the file's branch list when the daily-import
        // option is off, and its address fills CompanyAddress.
        var branch = new CompanyFacade().GetCompanyBranch(SessionHelper.Current.SelectedBranchID);

        // Existing deductees for the file's branches and reference numbers, using the true-flag
        // variant. Its PAN and BRANCHCODE columns drive the split below, and its DEDUCTEEID feeds
        // the update rows.
        DataTable dtExistingDeducteesLIST = new DeducteeFacade().GetDeducteeIDBasedonNamePanAndbranch(Branchcode.EndsWith(",") ? Branchcode.Remove(Branchcode.Length - 1) : Branchcode, panRefernce.EndsWith(",") ? panRefernce.Remove(panRefernce.Length - 1) : panRefernce, true);

        // Branch/PAN pairs from the file, deduplicated; Distinct, Except and Intersect compare
        // BranchOther instances through their Equals and GetHashCode.
        var deductedList = deductionList.Select((LORVIBEXDeduction list) =>
        {
            return new BranchOther
            {
                Pan = list.DeducteePAN,
                BranchCode = list.BranchCode
            };
        }).ToList().Distinct();

        // Stored pairs are trimmed and uppercased before comparison, while the file pairs above
        // are used as they are.
        var deductedListDB = dtExistingDeducteesLIST.AsEnumerable().Select((DataRow db) =>
        {
            return new BranchOther
            {
                Pan = db.Field<string>("PAN").Trim().ToUpper(),
                BranchCode = db.Field<string>("BRANCHCODE").Trim().ToUpper()
            };
        }).ToList();

        // Pairs only in the file become new deductees, and pairs in both are updated. Both are
        // deferred queries, evaluated again each time they are enumerated.
        var fileOnlyDeductees = deductedList.Except(deductedListDB);
        var BrnFileAndDB = deductedList.Intersect(deductedListDB);

        // Per-branch PanReference values, joined by BRANCHCODE to give a PAN reference to
        // deductees with a placeholder or blank PAN.
        DataTable gNonEmployee = new F006_ImportFacade().GetNonEmployeeMaxPanReference();

        // Update path runs only when at least one file pair already exists in the database.
        if (BrnFileAndDB.Count() > 0)
        {
            // Copied to a list so the join below enumerates fixed values instead of re-running the
            // Intersect.
            var diffchangeList = BrnFileAndDB.Select(l => new { Pan = l.Pan, BranchCode = l.BranchCode }).ToList();
            // Counter captured by the lambda below; ToList runs it once per row in file order,
            // giving SlNo 1, 2, 3 and so on.
            int existingRowIndex = 0;

            var panExist = deductionList.Select((LORVIBEXDeduction list) =>
            {
                return new
                {
                    SlNo = ++existingRowIndex,
                    BranchCode = list.BranchCode,
                    BranchId = Common.ConvertToInt(list.BranchCode),
                    ReferenceNo = list.CustomerID.ToUpper(),
                    Name = list.DeducteeName,
                    Pan = list.DeducteePAN,
                    PanRef = string.Empty,
                    DeducteeCode = Common.ConvertToInt(list.CustomerID),
                    Address1 = list.Address1,
                    Address2 = list.Address2,
                    Address3 = list.Address3,
                    Address4 = list.Address4,
                    City = list.City,
                    StateID = list.StateID,
                    PinCode = list.PinCode
                };
            }).ToList();

            // Keeps the last file row for each branch/PAN pair. For example, rows with pairs A, B,
            // A get SlNo 1, 2, 3; the groups yield max SlNo 3 for A and 2 for B, and the join
            // below keeps rows 2 and 3.
            var deductee = panExist.GroupBy(list => new { list.BranchCode, list.Pan }).Select(SlList => new { SlList, SlNo = SlList.Max(item => item.SlNo) }).Select(b => new
            {
                BranchCode = b.SlList.Key.BranchCode,
                Pan = b.SlList.Key.Pan,
                DeducteeCode = b.SlList.Max(item => item.DeducteeCode),
                SlNo = b.SlNo
            }).ToList();

            // Joining on SlNo restores the full row of that last occurrence; the group's own
            // DeducteeCode maximum is not carried forward.
            var latestRows = panExist.Join(deductee, distinct => distinct.SlNo, add => add.SlNo, (distinct, add) => new { distinct, add });

            // Inner join on branch code, so a row whose branch has no entry in the PAN reference
            // table is dropped. PanRef is generated through GetPanRefernce only when the PAN is
            // PANAPPLIED, PANINVALID, PANNOTAVBL or blank after trimming; any other PAN gets an
            // empty string.
            var existingDeducteeDetails = latestRows.Join(gNonEmployee.AsEnumerable(),
                b => new { BranchCode = b.distinct.BranchCode },
                PanRef => new { BranchCode = PanRef.Field<string>("BRANCHCODE") },
                (b, PanRef) => new
                {
                    ReferenceNo = b.distinct.ReferenceNo.ToUpper(),
                    Name = b.distinct.Name,
                    Pan = b.distinct.Pan,
                    PanRef = b.distinct.Pan.Trim() == "PANAPPLIED" || b.distinct.Pan.Trim() == "PANINVALID" || b.distinct.Pan.Trim() == "PANNOTAVBL" || b.distinct.Pan.Trim().Length == 0 ? GetPanRefernce(PanRef.Field<string>("PanReference"), Common.ConvertToInt(PanRef.Field<string>("BRANCHCODE"))) : string.Empty,
                    Address1 = b.distinct.Address1,
                    Address2 = b.distinct.Address2,
                    Address3 = b.distinct.Address3,
                    Address4 = b.distinct.Address4,
                    City = b.distinct.City,
                    StateID = b.distinct.StateID,
                    PinCode = b.distinct.PinCode,
                    DeducteeCode = b.distinct.DeducteeCode,
                    BranchCode = b.distinct.BranchCode,
                    BranchId = b.distinct.BranchId
                }).ToList();

            // Same per-branch table read a second time, used for the join below.
            DataTable dtMaxPanReference = new F006_ImportFacade().GetNonEmployeeMaxPanReference();

            //Join Deductee
            var updatedDeductees = (from remain in diffchangeList
                              join ded in dtExistingDeducteesLIST.AsEnumerable()
                              on new { BranchCode = remain.BranchCode.ToUpper(), Pan = remain.Pan.Trim().ToUpper() } equals new { BranchCode = ded.Field<string>("BranchCode").ToUpper(), Pan = ded.Field<string>("PAN").Trim().ToUpper() }
                              join dist in existingDeducteeDetails
                              on new { BranchCode = remain.BranchCode.ToUpper(), Pan = remain.Pan.Trim().ToUpper() } equals new { BranchCode = dist.BranchCode.ToUpper(), Pan = dist.Pan.Trim().ToUpper() }
                              join branchid in branchTable.AsEnumerable()
                              on new { BranchCode = remain.BranchCode } equals new { BranchCode = branchid.Field<string>("BRANCHCODE") }
                              join PanRef in dtMaxPanReference.AsEnumerable()
                              on new { BranchCode = remain.BranchCode } equals new { BranchCode = PanRef.Field<string>("BRANCHCODE") }
                              let invalidPan = dist.Pan.Trim() == "PANNOTAVBL" || dist.Pan.Trim() == "PANAPPLIED" || String.IsNullOrEmpty(ValidatePAN(dist.Pan.Trim()))
                              select new
                              {
                                  // Every join above is an inner join, so a pair missing from the
                                  // stored deductees, the detail rows, branchTable or the PAN
                                  // reference table produces no update row. The PAN reference is
                                  // kept only when invalidPan holds: PANNOTAVBL, PANAPPLIED, or a
                                  // PAN for which ValidatePAN returns null or empty.
                                  DEDUCTEEID = ded.Field<int>("DEDUCTEEID"),
                                  BRANCHID = dist.BranchId,
                                  NAME = dist.Name,
                                  PAN = dist.Pan,
                                  PANREFERENCE = invalidPan ? dist.PanRef : string.Empty,
                                  ADDRESS1 = dist.Address1,
                                  ADDRESS2 = dist.Address2,
                                  ADDRESS3 = dist.Address3,
                                  ADDRESS4 = dist.Address4,
                                  CITY = dist.City,
                                  STATEID = dist.StateID,
                                  PINCODE = dist.PinCode,
                                  REFERENCENO = dist.ReferenceNo,
                                  DEDUCTEECODE = dist.DeducteeCode
                              }).ToList();

            // Resets fields held outside this method to zero or empty values before the remaining
            // steps run; as shared state they would otherwise keep whatever an earlier call left
            // in them.
            spanReference = 0;
            sPanBranchCode = 0;
            serialno = 0;
            dedserialNo = 0;
            dedsNoBranchCode = "0";
            dedformid = 0;
            bsrcode = "";

            // Distinct names and PANs of the update rows, comma-joined, narrow the lookup of
            // existing F011 records that is passed along with the update table.
            string names = string.Join(",", updatedDeductees.Select(item => item.NAME).Distinct().ToArray());
            string pans = string.Join(",", updatedDeductees.Select(item => item.PAN).Distinct().ToArray());
            string selectedBranchCodes = (Branchcode.EndsWith(",") ? Branchcode.Remove(Branchcode.Length - 1) : Branchcode);
            DataTable existingRecords = new F011_ImportFacade().GetExistingDeducteesF011BasedOnNamePan(selectedBranchCodes, names, pans);
            DataTable updatedDeducteeTable = ToNullDataTable(updatedDeductees);

            //DB Updates
            if (result)
            {
                // result has not changed since it was set to true, so the update always runs when
                // this branch is reached; its outcome gates every later write.
                result = new F005_ImportFacade().UpdateExistingDeducteesKB(updatedDeducteeTable, existingRecords);
            }
        }

        // Only the local variable is cleared; fileOnlyDeductees keeps its own reference to this
        // list, so later enumerations of it still see the stored pairs.
        deductedListDB = null;

        // Same last-row-per-pair selection as in the update path, now over every file row, so each
        // branch/PAN pair yields one candidate row.
        int rowIndex = 0;
        var deducteeRows = deductionList.Select((LORVIBEXDeduction list) =>
        {
            return new
            {
                SlNo = ++rowIndex,
                BranchCode = list.BranchCode,
                BranchId = Common.ConvertToInt(list.BranchCode),
                ReferenceNo = list.CustomerID.ToUpper(),
                Name = list.DeducteeName,
                Pan = list.DeducteePAN,
                PanRef = string.Empty,
                DeducteeCode = Common.ConvertToInt(list.CustomerID),
                Address1 = list.Address1,
                Address2 = list.Address2,
                Address3 = list.Address3,
                Address4 = list.Address4,
                City = list.City,
                StateID = list.StateID,
                PinCode = list.PinCode
            };
        }).ToList();

        var notLoadedGroups = deducteeRows.GroupBy(list => new { list.BranchCode, list.Pan }).Select(SlList => new { SlList, SlNo = SlList.Max(item => item.SlNo) }).Select(b => new
        {
            Pan = b.SlList.Key.Pan,
            BranchCode = b.SlList.Key.BranchCode,
            DeducteeCode = b.SlList.Max(item => item.DeducteeCode),
            SlNo = b.SlNo
        }).ToList();

        // One row per pair, taken from the pair's last occurrence in the file; reused for the new
        // deductees and again for deductee codes in the NONEMPLOYEE rows.
        var notLoadedDeductees = deducteeRows.Join(notLoadedGroups, distinct => distinct.SlNo, add => add.SlNo, (distinct, add) => new
        {
            ReferenceNo = distinct.ReferenceNo,
            BranchID = distinct.BranchId,
            BranchCode = distinct.BranchCode,
            Name = distinct.Name,
            Pan = distinct.Pan,
            PanRef = distinct.PanRef,
            Address1 = distinct.Address1,
            Address2 = distinct.Address2,
            Address3 = distinct.Address3,
            Address4 = distinct.Address4,
            City = distinct.City,
            StateID = distinct.StateID,
            PinCode = distinct.PinCode,
            DedcteeCode = distinct.DeducteeCode
        }).ToList();

        notLoadedGroups = null;

        // Only pairs absent from the stored deductees pass the first join, matched on uppercased
        // branch code and trimmed, uppercased PAN. The second join drops rows whose branch has no
        // PAN reference entry. Each row becomes a new DEDUCTEE with DeducteeID 0 and EmployeeType
        // 1, trimmed address and city, and a generated PanReference only for a placeholder or
        // blank PAN.
        var newDeductees = notLoadedDeductees.Join(fileOnlyDeductees,
            dist => new { BranchCode = dist.BranchCode.ToUpper(), Pan = dist.Pan.Trim().ToUpper() },
            remain => new { BranchCode = remain.BranchCode.ToUpper(), Pan = remain.Pan.Trim().ToUpper() },
            (dist, remain) => new
            {
                dist = dist,
                remain = remain
            }).Join(gNonEmployee.AsEnumerable(), b => new { BranchCode = b.remain.BranchCode.ToUpper() }, PanRef => new { BranchCode = PanRef.Field<string>("BRANCHCODE") },
            (b, PanRef) => new
            {
                EmployeeType = 1,
                BranchID = b.dist.BranchID,
                DeducteeID = 0,
                Name = b.dist.Name,
                PAN = b.dist.Pan,
                PanReference = b.dist.Pan.Trim() == "PANAPPLIED" || b.dist.Pan.Trim() == "PANINVALID" || b.dist.Pan.Trim() == "PANNOTAVBL" || b.dist.Pan.Trim().Length == 0 ? GetPanRefernce(PanRef.Field<string>("PanReference"), Common.ConvertToInt(PanRef.Field<string>("BRANCHCODE"))) : String.Empty,
                Address1 = b.dist.Address1.Trim(),
                Address2 = b.dist.Address2.Trim(),
                Address3 = b.dist.Address3.Trim(),
                Address4 = b.dist.Address4.Trim(),
                City = b.dist.City.Trim(),
                StateID = b.dist.StateID,
                PinCode = b.dist.PinCode,
                ReferenceNo = b.dist.ReferenceNo.Trim().ToUpper(),
                ReferenceType = "",
                ReferenceBranchCode = ""
            }).ToList();

        // The TDS steps run in this order: stage the raw rows, delete the quarter's earlier F005
        // records, then save the challans.
        if (isTDSData)
        {
            // Stages nine columns of each file row, including its challan number, paid date and
            // BSR code, into IMPORT_F005; a false return from BulkInsert stops all later writes.
            if (result && !DB.BulkInsert(ToNullDataTable(deductionList.Select((LORVIBEXDeduction data) =>
            {
                return new
                {
                    Field1 = data.DeducteeName,
                    Field2 = data.DeducteePAN,
                    Field3 = data.CustomerID,
                    Field4 = data.Address1,
                    Field5 = data.PaymentMade,
                    Field6 = data.PaymentDate,
                    Field7 = data.challan.BankChallanNumber,
                    Field8 = data.challan.ChallanPaidDate,
                    Field9 = data.challan.BankBSRCode
                };
            })), "IMPORT_F005"))
            {
                result = false;
            }

            if (result)
            {
                // Deletes existing F005 records for the session branch, form 2, this quarter and
                // the section held in a hidden field; this runs after staging and before any
                // challan or deduction is written.
                result = new F005_ImportFacade().DeleteExistingF005Records(SessionHelper.Current.SelectedBranchID, 2, quarter, Convert.ToInt32(hdnSectionID.Value));
            }

            // One Challan per distinct paid date, challan number and BSR code, so file rows
            // sharing all three map to a single challan. The list is built even when result is
            // already false, but it is saved only while result is true.
            var savechln = deductionList.GroupBy(ded => new
            {
                challanPaidDate = ded.challan.ChallanPaidDate
                ,
                BankChallanNumber = ded.challan.BankChallanNumber,
                BankBSRCode = ded.challan.BankBSRCode
            }).Select(ded => new Challan
            {
                ChallanPaidDate = ded.Key.challanPaidDate,
                BankChallanNumber = ded.Key.BankChallanNumber,
                BankBSRCode = ded.Key.BankBSRCode
            }
                ).ToList();

            if (result)
            {
                result = new F005_ImportFacade().SaveChallanDetails(savechln);

            }
        }

        // New deductees are inserted whether or not the batch is TDS data. The insert comes before
        // the lookup that supplies DEDUCTEEIDs for the NONEMPLOYEE rows, so that lookup can see
        // the rows inserted here.
        if ((result) && !DB.BulkInsert(ToNullDataTable(newDeductees), "DEDUCTEE"))
        {
            result = false;
        }

        newDeductees = null;
        // Serial table scope is the file's branch codes when the daily-import option is checked,
        // otherwise only the session branch's code.
        DataTable serialTable = new F006_ImportFacade().SerialNoTable(rdbDailyImport.Checked ? Branchcode.EndsWith(",") ? Branchcode.Remove(Branchcode.Length - 1) : Branchcode : branch.Code);

        // Read after the DEDUCTEE insert with the false flag, so the IDs returned can include
        // deductees just added.
        DataTable dtExistingDeducteesNONLIST = new DeducteeFacade().GetDeducteeIDBasedonNamePanAndbranch(Branchcode.EndsWith(",") ? Branchcode.Remove(Branchcode.Length - 1) : Branchcode, panRefernce.EndsWith(",") ? panRefernce.Remove(panRefernce.Length - 1) : panRefernce, false);

        // Built from file-only pairs. Each pair is matched to its stored DEDUCTEEID, to its
        // branch's serial row and to its candidate row for the deductee code; a pair missing from
        // any of these yields no NONEMPLOYEE row. The candidate match compares uppercased file
        // values with the candidate's values as they are stored in notLoadedDeductees.
        var nonEmployees = (from li in fileOnlyDeductees
                           join dedID in dtExistingDeducteesNONLIST.AsEnumerable()
                           on new { BranchCode = li.BranchCode.Trim().ToUpper(), Pan = li.Pan.Trim().ToUpper() } equals new { BranchCode = dedID.Field<string>("BRANCHCODE").Trim().ToUpper(), Pan = dedID.Field<string>("PAN").Trim().ToUpper() }
                           join srno in serialTable.AsEnumerable()
                           on new { SerialBranchCode = dedID.Field<string>("BRANCHCODE") } equals new { SerialBranchCode = srno.Field<string>("BRANCHCODE") }
                           join dedCode in notLoadedDeductees
                           on new { BranchCode = li.BranchCode.ToUpper(), Pan = li.Pan.Trim().ToUpper() } equals new { BranchCode = dedCode.BranchCode, Pan = dedCode.Pan }
                           select new
                           {
                               // GetSerialNo receives the branch code and that branch's stored
                               // SERIALNO for each row; the fixed values fill the remaining
                               // NONEMPLOYEE columns.
                               SerialNo = GetSerialNo(srno.Field<string>("BRANCHCODE"), srno.Field<int>("SERIALNO")),
                               Empcode = 1,
                               DeducteeID = dedID.Field<int>("DEDUCTEEID"),
                               DeducteeCode = dedCode.DedcteeCode,
                               IsActive = 1,
                               UserId = 1,
                               Isdefer = 0
                           }).ToList();

        // Clearing these locals drops this method's references to tables no longer needed.
        dtExistingDeducteesNONLIST = null;
        serialTable = null;
        //DB Updates
        if (result && !DB.BulkInsert(ToNullDataTable(nonEmployees), "NONEMPLOYEE"))
        {
            result = false;
        }
        nonEmployees = null;
        // Typed null, so the conditionals below that map a missing value to null have string type.
        string nullString = null;

        // Deductees are re-read with the true flag after both inserts, so the IDs used for
        // deduction rows can include deductees inserted above.
        DataTable dtExistingDeducteesLIST1 = new DeducteeFacade().GetDeducteeIDBasedonNamePanAndbranch(Branchcode.EndsWith(",") ? Branchcode.Remove(Branchcode.Length - 1) : Branchcode, panRefernce.EndsWith(",") ? panRefernce.Remove(panRefernce.Length - 1) : panRefernce, true);

        // Same branch scope rule as the serial table: the file's branches for a daily import,
        // otherwise the session branch.
        string branchCodeList = rdbDailyImport.Checked ? Branchcode.EndsWith(",") ? Branchcode.Remove(Branchcode.Length - 1) : Branchcode : branch.Code;

        List<Branch> branches = new List<Branch>();

        // Existing deduction serial numbers for that branch scope and quarter, read both for the
        // starting serial per branch and form and for the IDSerialNo lookups.
        DataTable dtExistingDeductionSerialNo = new DeductionFacade().GetTextFilesDeductionSerialNo(rdbDailyImport.Checked ? Branchcode.EndsWith(",") ? Branchcode.Remove(Branchcode.Length - 1) : Branchcode : branch.Code, quarter);

        int formId;

        foreach (var branchCode in branchCodeList.Split(','))
        {

            // Loop bounds admit only form 2, so each branch code gets exactly one Branch entry
            // with serial 0.
            for (formId = 2; formId <= 2; formId++)
            {

                branches.Add(new Branch { BranchCode = branchCode.ToString(), FormID = formId, SerialNo = 0 });

            }
        }

        // Left join, so a branch and form with no stored serial still appears, with SerialNo 0.
        // For branches B1 and B2 where only B1 has a form 2 serial of 40, B1 gets 40 and B2 gets
        // 0.
        var branchSerialNos = (from r in branches
                           join ui in dtExistingDeductionSerialNo.AsEnumerable()
                           on new { BranchCode = r.BranchCode, FormID = r.FormID } equals new { BranchCode = ui.Field<string>("BRANCHCODE"), FormID = ui.Field<int>("FORMID") } into g
                           from ur in g.DefaultIfEmpty()
                           select new
                           {
                               BranchCode = r.BranchCode,
                               SerialNo = ur == null ? 0 : ur.Field<int>("SERIALNO")
                           }).ToList();

        // Typed null, so the conditionals with a DateTime branch get DateTime? type; a bare null
        // there has no type to unify with DateTime in an anonymous member.
        DateTime? nullDate = null;

        // Each file row is joined to its branch's starting serial and to its DEDUCTEEID by
        // trimmed, uppercased PAN and uppercased branch. FormType is the constant 2 on both sides
        // of the first key, so only the branch code decides that match. A row with no stored
        // deductee yields no deduction detail. The projection runs after the sort by form type, so
        // GetDedSNo is called in that order.
        var deductionDetailList = (from all in deductionList
                                   join dedSrno in branchSerialNos on new { BranchCode = all.BranchCode, FormType = 2 } equals new { BranchCode = dedSrno.BranchCode, FormType = 2 }

                                   join deducteId in dtExistingDeducteesLIST1.AsEnumerable() on new { Pan = all.DeducteePAN.Trim().ToUpper(), BranchCode = all.BranchCode.ToUpper() } equals new { Pan = deducteId.Field<string>("PAN").Trim().ToUpper(), BranchCode = deducteId.Field<string>("BRANCHCODE").ToUpper() }

                                   orderby (int)all.FormType ascending
                                   select new
                                   {
                                       // DeductionDate is the challan's paid date. Nullable source
                                       // values become typed nulls, and fixed zeros and empty
                                       // strings fill the columns this import does not supply.
                                       // IDSerialNo takes the first stored DEDUCFVALUE whose
                                       // BRANCHID equals the branch code and whose
                                       // DEDUCTREFRENCENO equals the customer ID, or 0 when none
                                       // matches. The trailing Distinct runs when the table is
                                       // built and drops rows that are equal in every property.
                                       FormType = (int)all.FormType,

                                       QuarterID = quarter,

                                       DeducteeID = deducteId.Field<int>("DEDUCTEEID"),
                                       DeducteeCode = all.CustomerID.Trim().ToUpper(),

                                       PanReference = 0,

                                       EmployeeID = 0,

                                       FileNumber = all.FileNo == null ? nullString : all.FileNo.ToString(),

                                       TransactionType = (int)all.TranType,

                                       DeductionDate = Convert.ToDateTime(all.challan.ChallanPaidDate),

                                       CompanyCode = string.Empty,

                                       CompanyName = string.Empty,

                                       CompanyPAN = SessionHelper.Current.SelectedBranchCompany.PAN,

                                       CompanyAddress = new AddressLineBuilder(true).Address1(branch.Address1).Address2(branch.Address2).
                                           Address3(branch.Address3).Address4(branch.Address4).City(branch.City).ToString(),

                                       ReceiptDate = all.PaymentAddedm == null ? nullDate : Convert.ToDateTime(all.PaymentAddedm),

                                       RemittanceRefNo = all.CustomerID.Trim().ToUpper(),

                                       RemAreaCode = all.RemitAreaCode,

                                       ChallanIDCount = 1,

                                       ResidentType = all.DeductType,

                                       DeductionType = all.DeducType,

                                       DeducteeCodeCount = 1,

                                       CollectionBranch = all.CollectBranch == null ? nullString : all.CollectBranch.ToString(),

                                       TDSAdviceNo = nullString,

                                       ByBookEntry = 0,
                                       ModeDescription = "",


                                       ReceiptNumber = nullString,

                                       ReceiptAmount = 0,

                                       BankBranch = nullString,

                                       PLA_Serial_Number = nullString,

                                       CashPaid = (double)all.CashPayment,

                                       InclusiveOfTaxIndicator = (int)all.Tax,

                                       PaymentMade = (double)all.PaymentMade,

                                       PaymentHead = string.Empty,

                                       PaymentDate = all.PaymentMadeDate == null ? nullDate : Convert.ToDateTime(all.PaymentMadeDate),

                                       InstitutionDeductionDate = all.ActualDuctDate == null ? nullDate : Convert.ToDateTime(all.ActualDuctDate),

                                       PaymentGrossingUp = (int)all.GrossIndication,

                                       DividendUnitsCount = 0,

                                       TotalInterest = 0,

                                       Amount1 = Convert.ToDouble(all.TaxRateApplicable),

                                       Amount2 = (double)all.TaxAppliableSection,

                                       Amount3 = (double)all.GrossUpAmount,

                                       Amount4 = (double)all.IncomeTax,

                                       Amount5 = (double)all.SurCharge,

                                       Amount6 = (double)all.EduCess,

                                       Amount7 = (double)all.SecHedCess,

                                       Amount8 = (double)all.TotalDuct,

                                       Amount9 = Convert.ToDouble(all.TotalPaid),

                                       Others1 = all.BookSerialNo == null ? nullString : all.BookSerialNo.ToString(),

                                       Others2 = all.PageNo == null ? nullString : all.PageNo.ToString(),

                                       Others3 = all.LineNo == null ? nullString : all.LineNo.ToString(),

                                       Others4 = (int)all.VoucherSerNo,

                                       Others5 = (int)all.ChequeDDNumber,

                                       Others6 = (double)all.DividendPaid,

                                       Others7 = (double)all.AmountCredited,

                                       Others8 = string.Empty,

                                       Others9 = all.CredittedDate == null ? nullDate : (DateTime?)all.CredittedDate,

                                       Others10 = string.Empty,

                                       Others11 = string.Empty,

                                       Others12 = string.Empty,

                                       Others13 = all.AssessYear == null ? nullString : all.AssessYear.ToString(),

                                       Others14 = all.RemittDate == null ? nullDate : all.RemittDate,

                                       Others15 = nullDate,

                                       Others16 = nullDate,

                                       Others17 = nullDate,

                                       Others18 = nullDate,

                                       Others19 = nullDate,

                                       Others20 = nullDate,

                                       SerialNumber = GetDedSNo(dedSrno.SerialNo, all.BranchCode, true, (int)all.FormType),

                                       BranchSerialNo = 0,

                                       IDSerialNo = dtExistingDeductionSerialNo == null ? 0 : dtExistingDeductionSerialNo.AsEnumerable().Where(b => b.Field<string>("BRANCHID") == all.BranchCode && b.Field<string>("DEDUCTREFRENCENO") == all.CustomerID).Select(line => line.Field<int>("DEDUCFVALUE")).FirstOrDefault(),

                                       TANNumberOfDeductee = 0,

                                       TotalDeducteeFee = 0,

                                       AccountTransferred = 0,

                                       DuctDescription = string.Empty

                                   }).ToList().Distinct();

        // Deduction details are inserted after the NONEMPLOYEE rows and before the TDS link step,
        // which reads them back.
        if (result && !Jalsano.TDS.DataLayer.DataObjects.DB.BulkInsert(ToNullDataTable(deductionDetailList), "DEDUCTIONDETAIL"))
        {
            result = false;
        }
        deductionDetailList = null;
        dtExistingDeducteesLIST1 = null;
        dtExistingDeductionSerialNo = null;
        panRefernce = null;

        if (isTDSData)
        {
            // Reads back the session branch's deductions and challans for the quarter, after the
            // DEDUCTIONDETAIL insert and the challan save.
            var deductionDetailListf005 = new F005_ImportFacade().GetDeductionDetailF005(SessionHelper.Current.SelectedBranchID, quarter);
            var challanDetailListf005 = new F005_ImportFacade().GetChallanDetailF005(SessionHelper.Current.SelectedBranchID, 2, quarter, 5);

            // Links each file row to a stored deduction on a five-part key (reference number,
            // payment made, payment date, tax deducted, deducted date), then to a stored challan
            // on BSR code, challan number and paid date. Amounts go through Convert.ToDecimal
            // because anonymous-type keys match only when each property has the same type and
            // value. A row matching several deductions or challans produces one link row per
            // combination.
            var dedChalDetailList = deductionList
                .Join(
                    deductionDetailListf005.AsEnumerable(),
                    deduction => new
                    {
                        REFERENCENO = deduction.CustomerID,
                        PAYMENTMADE = Convert.ToDecimal(deduction.PaymentMade),
                        PAYMENTDATE = deduction.PaymentDate,
                        TOTALDEDUCTED = Convert.ToDecimal(deduction.TaxDeducted),
                        DEDUCTEDDATE = deduction.DeductedDate
                    },
                    dedTable => new
                    {
                        REFERENCENO = dedTable.Field<string>("REFERENCENO"),
                        PAYMENTMADE = dedTable.Field<decimal>("PAYMENTMADE"),
                        PAYMENTDATE = dedTable.Field<DateTime>("PAYMENTDATE"),
                        TOTALDEDUCTED = dedTable.Field<decimal>("TOTALDEDUCTED"),
                        DEDUCTEDDATE = dedTable.Field<DateTime>("DEDUCTEDDATE")
                    },
                    (deduction, dedTable) => new
                    {
                        deduction = deduction,
                        dedTable = dedTable
                    }
                )
                .Join(
                    challanDetailListf005.AsEnumerable(),
                    b => new
                    {
                        BSRCODE = b.deduction.challan.BankBSRCode,
                        BANKCHALLANNO = b.deduction.challan.BankChallanNumber,
                        CHALLANPAIDDATE = b.deduction.challan.ChallanPaidDate
                    },
                    chalTable => new
                    {
                        BSRCODE = chalTable.Field<string>("BSRCODE"),
                        BANKCHALLANNO = chalTable.Field<string>("BANKCHALLANNO"),
                        CHALLANPAIDDATE = chalTable.Field<DateTime>("CHALLANPAIDDATE")
                    },
                    (b, chalTable) => new
                    {
                        QUARTERID = quarter,
                        DEDUCTIONID = b.dedTable.Field<int>("DEDUCTIONID"),
                        CHALLANID = chalTable.Field<int>("CHALLANID"),
                        BRANCHID = SessionHelper.Current.SelectedBranchID
                    }
                );

            // The joins above are deferred: they read these tables only when the link rows are
            // enumerated in the insert below, after these Dispose calls.
            deductionDetailListf005.Dispose();
            challanDetailListf005.Dispose();

            // Distinct removes repeated deduction/challan pairs, such as two file rows that
            // resolve to the same stored deduction and challan.
            if (result && !Jalsano.TDS.DataLayer.DataObjects.DB.BulkInsert(ToNullDataTable(dedChalDetailList.Distinct()),
                "DEDCHALINK"))
            {
                result = false;
            }
        }
        // False once any write failed; every step after the failure was skipped.
        return result;
    }
}
