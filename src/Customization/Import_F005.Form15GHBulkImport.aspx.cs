/*
 * Imports a list of Form 15G/15H records into the database for one or more branches. It first
 * compares the file's branch and reference pairs with existing deductees, updating pairs that
 * already exist and bulk-inserting DEDUCTEE and NONEMPLOYEE rows for new ones. It then looks the
 * deductees up again and writes each record to FORM15HBASIC or FORM15GBASIC, depending on the
 * first letter of its Forn15GH value. The inserts must run in this order because the NONEMPLOYEE
 * rows and the form rows need deductee ids that exist only after the DEDUCTEE insert. The page
 * fields spanReference, sPanBranchCode, serialno, dedserialNo, dedsNoBranchCode, dedformid and
 * bsrcode are reset before PAN references are generated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Jalsano.Framework;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessObjects.Form15GH;
using excel = Microsoft.Office.Interop.Excel;
using Jalsano.TDS.BusinessLayer.Manager;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessObjects.F005;
using Ionic.Zip;
using System.Messaging;
using Jalsano.TDS.BusinessObjects.F006;
using System.Data;
using Jalsano.TDS.DataLayer.DataObjects;
using BusinessObjects = Jalsano.TDS.BusinessObjects.Form15GH.Form15HBasic;


public partial class Customization_Import_F005 : BasePage
{
    #region ImportForm15GH

    /// <summary>
    /// isSuccess gates every write, so after one failed update or insert the later inserts are
    /// skipped and the method returns false. The read queries still run whatever isSuccess holds.
    /// </summary>
    private bool BulkImportForm15GH(List<Form15HBasic> BasicDetailList)
    {
        bool isSuccess = true;
        // Anonymous types compare by value, so Distinct keeps one entry per branch code string.
        var distinctBr = BasicDetailList.Select(line => new { line.BranchCode }).ToList().Distinct();
        // Reference numbers are upper-cased before Distinct, so "ab1" and "AB1" count as one
        // reference.
        var distinctRef = BasicDetailList.Select(line => new { ReferenceNo = line.CustomerID.ToUpper() }).Distinct().ToList();

        // Builds comma-joined lists with a trailing comma. For example, branches "001" and "002"
        // give "001,002,", and the call sites strip the last comma.
        string branchCodes = "";
        foreach (var l in distinctBr)
        {
            branchCodes = branchCodes + l.BranchCode + ",";
        }
        string referenceNos = "";
        foreach (var l in distinctRef)
        {
            referenceNos = referenceNos + l.ReferenceNo + ",";
        }
        distinctRef = null;
        // When rdbForm15GHFileImport is not checked, this session branch's code is used in place
        // of the file's branch codes in every lookup below.
        CompanyBranch branch = new CompanyFacade().GetCompanyBranch(SessionHelper.Current.SelectedBranchID);


        // The nested ternary picks the branch filter: the file's branch codes without the trailing
        // comma, or the session branch code.
        var DeducteeDatatable = new DeducteeFacade().GetDeducteeIDBasedonReferenceAndBranch(rdbForm15GHFileImport.Checked ? branchCodes.EndsWith(",") ? branchCodes.Remove(branchCodes.Length - 1) : branchCodes : branch.Code, referenceNos.EndsWith(",") ? referenceNos.Remove(referenceNos.Length - 1) : referenceNos, true);

        // Except and Intersect below compare Branch objects with the default equality comparer for
        // Branch. The file's reference is upper-cased here, but its branch code is left as it is.
        var fileBranches = BasicDetailList.OrderBy(c => c.BranchCode).Select(list => new Branch { BranchCode = list.BranchCode, ReferenceNo = list.CustomerID.ToUpper() }).ToList().Distinct();

        // Database values are trimmed and upper-cased so they match the upper-cased file
        // references.
        var ExistBranch = DeducteeDatatable.AsEnumerable().Select(db => new Branch
        {
            BranchCode = db.Field<string>("BRANCHCODE").Trim().ToUpper(),
            ReferenceNo = db.Field<string>("REFERENCENO").Trim().ToUpper()
        }).ToList();

        // newBranches holds pairs found in the file but not in the database, and existingBranches
        // holds pairs found in both. Both are deferred queries, evaluated when they are
        // enumerated.
        var newBranches = fileBranches.Except(ExistBranch);//New Tagged
        var existingBranches = fileBranches.Intersect(ExistBranch);//To be updated

        string updateRef = string.Empty;
        // Holds each branch's current PAN reference, keyed by branch code text, for the PAN
        // reference generation in both the update and the insert paths.
        DataTable panRefTable = new F006_ImportFacade().GetNonEmployeeMaxPanReference();
        if (existingBranches.Count() > 0)
        {
            // j is incremented inside the Select lambda, and ToList runs it once, so the rows get
            // SlNo 1 to n in list order.
            int j = 0;
            var fixdedlist = BasicDetailList.Select(list => new
            {
                SlNo = ++j,
                BranchCode = list.BranchCode,
                DeducteeCode = GetDeducteeCode(list.BranchCode),
                Name = list.NameofDeductee,
                Pan = list.PANofDeductee.ToUpper(),
                PanRef = string.Empty,
                ReferenceNo = list.CustomerID.ToString(),
                BranchId = Common.ConvertToInt(list.BranchCode),
                Address1 = list.Address1,
                Address2 = list.Address2,
                Address3 = list.Address3,
                Address4 = list.Address4,
                City = list.City,
                StateID = list.StateID,
                PinCode = list.Pincode,
                EmailID = list.EmailID,
                MobileNo = list.MobileNo
            }).ToList();

            // For each branch and reference pair, keeps the highest SlNo, which is the last row
            // for that pair in the file. If rows 1 and 3 share branch 001 and reference AB, SlNo 3
            // is kept.
            var slnoList = (from list in fixdedlist
                            group list by new { list.BranchCode, list.ReferenceNo } into SlList
                            let SlNo = SlList.Max(item => item.SlNo)
                            select new
                            {
                                BranchCode = SlList.Key.BranchCode,
                                ReferenceNo = SlList.Key.ReferenceNo,
                                DedcteeCode = SlList.Max(item => item.DeducteeCode),
                                SlNo
                            }).ToList();

            // Joining on SlNo keeps only those last rows. The PanRef join drops any row whose
            // branch has no entry in panRefTable. ConvertToInt followed by ToString turns "001"
            // into "1" so it matches the table's branch code.
            var fixdedlist1 = (from distinct in fixdedlist
                               join add in slnoList on distinct.SlNo equals add.SlNo
                               join PanRef in panRefTable.AsEnumerable()
                                   on new { BranchCode = Common.ConvertToInt(distinct.BranchCode).ToString() }
                                   equals new { BranchCode = PanRef.Field<string>("BRANCHCODE") }
                               select new
                               {
                                   // These rows come from the whole file, not only from
                                   // existingBranches, so updateRef below lists every deduplicated
                                   // reference.
                                   ReferenceNo = distinct.ReferenceNo.ToUpper(),
                                   Name = distinct.Name,
                                   Pan = distinct.Pan,
                                   PanRef = distinct.Pan.Trim() == "PANAPPLIED" || distinct.Pan.Trim() == "PANINVALID" || distinct.Pan.Trim() == "PANNOTAVBL" || distinct.Pan.Trim().Length == 0
                                       ? GetPanRefernce(PanRef.Field<string>("PanReference"), Common.ConvertToInt(PanRef.Field<string>("BRANCHCODE")))
                                       : string.Empty,
                                   Address1 = distinct.Address1,
                                   Address2 = distinct.Address2,
                                   Address3 = distinct.Address3,
                                   Address4 = distinct.Address4,
                                   City = distinct.City,
                                   StateID = distinct.StateID,
                                   PinCode = distinct.PinCode,
                                   DeducteeCode = distinct.DeducteeCode,
                                   BranchId = distinct.BranchId,
                                   EmailID = distinct.EmailID,
                                   MobileNO = distinct.MobileNo
                               }).ToList();

            // Clears the counters before the PAN references for the update rows are generated.
            spanReference = 0;
            sPanBranchCode = 0;
            serialno = 0;
            dedserialNo = 0;
            dedsNoBranchCode = "0";
            dedformid = 0;
            bsrcode = "";

            foreach (var c in fixdedlist1)
            {
                updateRef = updateRef + c.ReferenceNo + ",";
            }
            // The guard avoids calling Substring with length -1 when no rows survived the joins.
            if (!String.IsNullOrEmpty(updateRef))
            {
                updateRef = updateRef.Substring(0, updateRef.Length - 1);
            }

            // Fetches the database deductees for those references, which are passed to
            // UpdateExistingDeductees together with the new values.
            DataTable duplicateDeductee = new Form15GHImportFacade().GetExistingDeductees(rdbForm15GHFileImport.Checked ? branchCodes.EndsWith(",") ? branchCodes.Remove(branchCodes.Length - 1) : branchCodes : branch.Code, updateRef);
            DataTable ExistdedTable = ToNullDataTable(fixdedlist1);
            // isSuccess is always still true at this point, so the update always runs when this
            // block is entered.
            if (isSuccess)
            {
                isSuccess = new Form15GHImportFacade().UpdateExistingDeductees(ExistdedTable, duplicateDeductee);
            }
            // Cleared so that the same variable can be rebuilt for the form lookup further down.
            updateRef = string.Empty;
            existingBranches = null;
        }
        ExistBranch = null;

        // Numbers and deduplicates the file again for the insert path, using the same
        // last-row-wins rule as the update path.
        int i = 0;
        var newDeducteeList = BasicDetailList.Select(list => new
        {
            SlNo = ++i,
            BranchCode = list.BranchCode,
            DeducteeCode = GetDeducteeCode(list.BranchCode),
            Name = list.NameofDeductee,
            Pan = list.PANofDeductee.ToUpper(),
            PanRef = string.Empty,
            ReferenceNo = list.CustomerID.ToString(),
            BranchId = Common.ConvertToInt(list.BranchCode),
            Address1 = list.Address1,
            Address2 = list.Address2,
            Address3 = list.Address3,
            Address4 = list.Address4,
            City = list.City,
            StateID = list.StateID,
            PinCode = list.Pincode,
            EmailID = list.EmailID,
            MobileNO = list.MobileNo
        }).ToList();

        var newSlnoList = (from list in newDeducteeList
                           group list by new { list.BranchCode, list.ReferenceNo } into SlList
                           let SlNo = SlList.Max(item => item.SlNo)
                           select new
                           {
                               BranchCode = SlList.Key.BranchCode,
                               ReferenceNo = SlList.Key.ReferenceNo,
                               DedcteeCode = SlList.Max(item => item.DeducteeCode),
                               SlNo
                           }).ToList();

        // Holds the last row for each pair. It is reused below to supply deductee codes and mobile
        // numbers for the NONEMPLOYEE rows.
        var DuplicateDedCode = (from distinct in newDeducteeList
                                join add in newSlnoList on distinct.SlNo equals add.SlNo
                                select new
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
                                    DedcteeCode = distinct.DeducteeCode,
                                    EmailID = distinct.EmailID,
                                    MobileNO = distinct.MobileNO
                                }).ToList();
        // Released once the deduplicated rows have been built.
        newSlnoList = null;

        // The join with newBranches keeps only pairs that are absent from the database. The file
        // reference is upper-cased to match newBranches, and branch codes are compared as they
        // are.
        var DeducteeList = (from dist in DuplicateDedCode
                            join refe in newBranches
                                on new { ReferenceNo = dist.ReferenceNo.ToString().ToUpper(), dist.BranchCode }
                                equals new { ReferenceNo = refe.ReferenceNo.ToString(), refe.BranchCode }
                            join PanRef in panRefTable.AsEnumerable()
                                on new { BranchCode = Common.ConvertToInt(dist.BranchCode).ToString() }
                                equals new { BranchCode = PanRef.Field<string>("BRANCHCODE") }
                            select new
                            {
                                // Every new deductee gets FormID 1 and DeducteeID 0. The Trim
                                // calls need the address and city fields to be non-null, otherwise
                                // a NullReferenceException is thrown.
                                FormID = 1,
                                BranchID = dist.BranchID,
                                DeducteeID = 0,
                                Name = dist.Name,
                                Pan = dist.Pan,
                                PanRef = dist.Pan.Trim() == "PANAPPLIED" || dist.Pan.Trim() == "PANINVALID" || dist.Pan.Trim() == "PANNOTAVBL" || dist.Pan.Trim().Length == 0
                                    ? GetPanRefernce(PanRef.Field<string>("PanReference"), Common.ConvertToInt(PanRef.Field<string>("BRANCHCODE")))
                                    : string.Empty,
                                Address1 = dist.Address1.Trim(),
                                Address2 = dist.Address2.Trim(),
                                Address3 = dist.Address3.Trim(),
                                Address4 = dist.Address4.Trim(),
                                City = dist.City.Trim(),
                                StateID = dist.StateID,
                                PinCode = dist.PinCode,
                                ReferenceNo = dist.ReferenceNo.ToString().Trim().ToUpper(),
                                Remarks = "",
                                EmailID = dist.EmailID
                            }).ToList();

        // Thanks to the short-circuit, BulkInsert is not called once isSuccess is false.
        if (isSuccess && !DB.BulkInsert(ToNullDataTable(DeducteeList), "DEDUCTEE"))
        {
            isSuccess = false;
        }
        DeducteeList = null;

        // Runs after the DEDUCTEE insert, so the rows just written can be looked up with their
        // database ids.
        DataTable DeducteeIDTable = new DeducteeFacade().GetDeducteeIDBasedonReferenceAndBranch(rdbForm15GHFileImport.Checked ? branchCodes.EndsWith(",") ? branchCodes.Remove(branchCodes.Length - 1) : branchCodes : branch.Code, referenceNos.EndsWith(",") ? referenceNos.Remove(referenceNos.Length - 1) : referenceNos, false);
        // Holds the stored serial number for each branch, used to number the NONEMPLOYEE rows.
        DataTable SerNoTable = new F006_ImportFacade().SerialNoTable(rdbForm15GHFileImport.Checked ? branchCodes.EndsWith(",") ? branchCodes.Remove(branchCodes.Length - 1) : branchCodes : branch.Code);

        // Links each new pair to its database deductee id, to its branch's serial number row, and
        // to its deduplicated row for the deductee code. A pair that is missing from any of these
        // sources produces no NONEMPLOYEE row.
        var NonEmpList = (from li in newBranches
                          join dedID in DeducteeIDTable.AsEnumerable()
                              on new { BranchCode = li.BranchCode.ToUpper(), ReferenceNo = li.ReferenceNo.Trim().ToUpper() }
                              equals new { BranchCode = dedID.Field<string>("BRANCHCODE").ToUpper(), ReferenceNo = dedID.Field<string>("ReferenceNo").Trim().ToUpper() }
                          join srno in SerNoTable.AsEnumerable()
                              on new { BranchCode = dedID.Field<string>("BRANCHCODE") }
                              equals new { BranchCode = srno.Field<string>("BRANCHCODE") }
                          join dedCode in DuplicateDedCode
                              on new { BranchCode = li.BranchCode.ToUpper(), ReferenceNo = li.ReferenceNo.Trim().ToUpper() }
                              equals new { BranchCode = dedCode.BranchCode, ReferenceNo = dedCode.ReferenceNo.ToString().ToUpper() }
                          select new
                          {
                              // GetSerialNo derives each serial from the branch code and the
                              // stored serial. Apart from the ids, deductee code and mobile
                              // number, every column is a fixed default of zero or an empty
                              // string.
                              SerialNo = GetSerialNo(srno.Field<string>("BRANCHCODE"), srno.Field<int>("SERIALNO")),
                              FormID = 1,
                              DeducteeID = dedID.Field<int>("DEDUCTEEID"),
                              DeducteeCode = dedCode.DedcteeCode,
                              FORMTYPEID = 1,
                              FormType = 1,
                              Month = 0,
                              AckNo = string.Empty,
                              BSRCode = string.Empty,
                              ChallanNo = 0,
                              ChallanDate = 0,
                              ChallanAmount = 0,
                              ChallanID = 0,
                              BankName = string.Empty,
                              DueDate = string.Empty,
                              Amount = 0,
                              RemovalDate = string.Empty,
                              QuaterYear = string.Empty,
                              PeroidFrom = string.Empty,
                              PeroidTo = string.Empty,
                              MobileNO = dedCode.MobileNO
                          }).ToList();
        // Releases the lookup tables and the reference list, which are not used after this point.
        DeducteeIDTable = null;
        SerNoTable = null;
        referenceNos = null;

        // Skipped when an earlier step has already failed, like the DEDUCTEE insert.
        if (isSuccess && !DB.BulkInsert(ToNullDataTable(NonEmpList), "NONEMPLOYEE"))
        {
            isSuccess = false;
        }

        // The quarter comes from the checked radio button. It defaults to 1 when none of the four
        // buttons is checked.
        int QuarterValue = rdbForm15GHQ1.Checked ? 1 : rdbForm15GHQ2.Checked ? 2 : rdbForm15GHQ3.Checked ? 3 : rdbForm15GHQ4.Checked ? 4 : 1;

        // Rebuilds the reference list from every record in the file, both new and existing,
        // because each record gets a form row.
        var NonEmpBranch = BasicDetailList.Select(list => new Branch { ReferenceNo = list.CustomerID.ToString().ToUpper() }).ToList().Distinct();
        foreach (var l in NonEmpBranch)
        {
            updateRef = updateRef + l.ReferenceNo + ",";
        }
        if (!String.IsNullOrEmpty(updateRef))
        {
            updateRef = updateRef.Substring(0, updateRef.Length - 1);
        }
        // Queried after both inserts, so the deductees just created are included in the result.
        DataTable Form15GHExistDeductee = new F005_ImportFacade().GetExistingDeductees(rdbForm15GHFileImport.Checked ? branchCodes.EndsWith(",") ? branchCodes.Remove(branchCodes.Length - 1) : branchCodes : branch.Code, updateRef);
        // Joins database rows to every file record, not to the deduplicated ones. The database
        // reference is trimmed but not upper-cased. StartsWith is case-sensitive, so only values
        // beginning with an upper-case "H" go to the 15H list. Convert.ToDateTime throws if a date
        // string cannot be parsed.
        var Form15Hlist = Form15GHExistDeductee.AsEnumerable().Join(BasicDetailList,
          list => new { BRANCHCODE = list.Field<string>("BRANCHCODE"), ReferenceNo = list.Field<string>("REFERENCENO").Trim() },
          add => new { BRANCHCODE = add.BranchCode, ReferenceNo = add.CustomerID.ToString().ToUpper() },
          (list, add) => new { list, add }).Where(pair => pair.add.Forn15GH.StartsWith("H")).Select(pair => new
          {
              BranchId = pair.list.Field<int>("DEDUCTEEID"),
              DeducteeId = 0,
              FormID = 1,
              STATUSID = 0,
              PREVYEARAMNTTAX = pair.add.PrevYearAmntIncmTax,
              PREVYEARINTONDEPST = pair.add.PrevYearInterestOnDeposit,
              TAXAMOUNTFOREGNINCME = pair.add.TaxAmnt,
              ESTTOTALINCOME = pair.add.EstIncomeTax,
              MATCHINGYEAR = pair.add.MtchYrForTaxLiability,
              NATUREOFINCOMPAYMENT = pair.add.NatureOfIncTaxPayHead,
              NATUREOFINTONDEPST = pair.add.NatureOfIncInterestPayHead,
              REMOVALDATE = Convert.ToDateTime(pair.add.RemovalDate),
              SAVESTATUS = pair.add.SaveStatus,
              MODIFYDATE = Convert.ToDateTime(pair.add.ModifyDate),
              PeriodFrom = QuarterValue,
              PeriodTo = QuarterValue,
              REMARKS = string.Empty
          }).ToList();

        // Uses the same join for records whose Forn15GH starts with "G". These rows leave out the
        // two nature-of-income columns that the 15H rows carry.
        var Form15Glist = Form15GHExistDeductee.AsEnumerable().Join(BasicDetailList,
          list => new { BRANCHCODE = list.Field<string>("BRANCHCODE"), ReferenceNo = list.Field<string>("REFERENCENO").Trim() },
          add => new { BRANCHCODE = add.BranchCode, ReferenceNo = add.CustomerID.ToString().ToUpper() },
          (list, add) => new { list, add }).Where(pair => pair.add.Forn15GH.StartsWith("G")).Select(pair => new
          {
              BranchId = pair.list.Field<int>("DEDUCTEEID"),
              DeducteeId = 0,
              FormID = 1,
              STATUSID = 0,
              PREVYEARAMNTTAX = pair.add.PrevYearAmntIncmTax,
              PREVYEARINTONDEPST = pair.add.PrevYearInterestOnDeposit,
              TAXAMOUNTFOREGNINCME = pair.add.TaxAmnt,
              ESTTOTALINCOME = pair.add.EstIncomeTax,
              MATCHINGYEAR = pair.add.MtchYrForTaxLiability,
              REMOVALDATE = Convert.ToDateTime(pair.add.RemovalDate),
              SAVESTATUS = pair.add.SaveStatus,
              MODIFYDATE = Convert.ToDateTime(pair.add.ModifyDate),
              PeriodFrom = QuarterValue,
              PeriodTo = QuarterValue,
              REMARKS = string.Empty
          }).ToList();

        // Each form table is written only when it has rows and nothing has failed yet, with the
        // 15H table written before the 15G table.
        if (isSuccess && Form15Hlist.Count() > 0)
        {
            if (!DB.BulkInsert(ToNullDataTable(Form15Hlist), "FORM15HBASIC"))
            {
                isSuccess = false;
            }
        }
        if (isSuccess && Form15Glist.Count() > 0)
        {
            if (!DB.BulkInsert(ToNullDataTable(Form15Glist), "FORM15GBASIC"))
            {
                isSuccess = false;
            }
        }

        // Earlier writes are not undone here when a later one fails; the caller only receives
        // false.
        return isSuccess;
    }

    #endregion
}
