/*
 * Imports a list of deduction rows into the deductee, non-employee, deduction and challan-link
 * tables, using set joins against the database instead of row-by-row saves. Rows already known by
 * branch code and reference number get their deductee details updated. Unknown pairs are
 * bulk-inserted as deductees and then as non-employee records. Every row then becomes a deduction
 * detail row, keyed by the deductee IDs read back after those inserts. For TDS data it also stages
 * the raw rows, replaces the quarter's F005 records, saves distinct challans and links deductions
 * to challans. A single flag chains the steps: once any step reports failure, the later writes are
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalsano.Framework;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessObjects.BusinessLayerServices.ActiveDirectory;
using Jalsano.TDS.DataObjects;
using Jalsano.TDS.BusinessObjects.Customization;
using Jalsano.TDS.BusinessLayer.Facade.Customization;
using Jalsano.TDS.BusinessObjects.Customization.TORRELIA;
using Jalsano.Security;
using System.Web.UI.WebControls;
using Jalsano.WebLicense.Facade;
using System.Data.SqlClient;
using Jalsano.TDS.BusinessObjects.DataObjects;
using Excel;
using System.Xml.Linq;
using Ionic.Zip;
using System.Web;

public partial class Customization_Import_F005 : BasePage
{
    #region Bulk Import

    /// <summary>
    /// Returns true only if every database step it attempted reported success. Steps are not undone
    /// here when a later one fails, so a false result can leave earlier inserts or updates in
    /// place. isTDSData adds the staging, challan and deduction-challan link steps.
    /// </summary>
    private bool BulkImport(List<LORVIBEXDeduction> deductionList, bool isTDSData)
    {
        // Each write below runs only while flag is still true, so the first failing step stops all
        // later writes.
        bool flag = true;
        /// Bulk Import codes starts from here...
        int quarter = Convert.ToInt32(hdnQuarter.Value);
        
        // Anonymous types compare by value, so Distinct removes repeated branch codes; codes are
        // taken as they appear, without trimming or case change.
        var branchCodes = deductionList.Select(line => new { BranchCode = line.BranchCode }).ToList().Distinct();
        // Reference numbers are upper-cased before Distinct, so "ab1" and "AB1" collapse into one
        // entry.
        var refNo = deductionList.Select(line => new { ReferenceNo = line.CustomerID.ToUpper() }).Distinct().ToList();

        // Builds a comma list with a trailing comma, e.g. codes 101 and 102 give "101,102,". Each
        // use below strips the last comma only when present, so an empty list stays "".
        string getBranchCode = "";
        foreach (var list in branchCodes)
            getBranchCode += list.BranchCode + ",";


        // Same comma-list pattern for the reference numbers, passed with the branch list to the
        // deductee ID lookups.
        string getReferenceNo = "";
        foreach (var list in refNo)
            getReferenceNo += list.ReferenceNo + ",";

        refNo = null;


        // When daily import is not selected, every lookup below uses this session branch's code
        // instead of the branch codes from the file.
        var _branch = new CompanyFacade().GetCompanyBranch(SessionHelper.Current.SelectedBranchID);

        //ACTUAL REFERENCE IDs
        DataTable existingDeducteeReferences = new DeducteeFacade().GetDeducteeIDBasedonReferenceAndBranch(rdbDailyImport.Checked == true ? getBranchCode.EndsWith(",") ? getBranchCode.Remove(getBranchCode.Length - 1) : getBranchCode : _branch.Code, getReferenceNo.EndsWith(",") ? getReferenceNo.Remove(getReferenceNo.Length - 1) : getReferenceNo, true);
        // Distinct is deferred here, so this query is re-run each time fileReferences is
        // enumerated by the Except and Intersect below.
        var fileReferences = deductionList.Select(list => new Branch { BranchCode = list.BranchCode, ReferenceNo = list.CustomerID.ToUpper() }).ToList().Distinct();

        var existingReferences = (from db in existingDeducteeReferences.AsEnumerable()
                              select new Branch
                              {
                                  // Database values are trimmed and upper-cased so they can match
                                  // the upper-cased file references; the file's branch codes are
                                  // left as they are.
                                  BranchCode = db.Field<string>("BRANCHCODE").Trim().ToUpper(),
                                  ReferenceNo = db.Field<string>("REFERENCENO").Trim().ToUpper(),
                              }).ToList();

        // Pairs from the file with no deductee in the database. Except and Intersect use whatever
        // equality Branch defines and are deferred. They hold the list object passed here, so
        // setting existingReferences to null later does not change their result.
        var newReferences = fileReferences.Except(existingReferences);
        // Pairs present in both the file and the database; only their count is used, to decide
        // whether the update block runs.
        var matchedReferences = fileReferences.Intersect(existingReferences);
        // Filled inside the update block and passed to GetExistingDeductees as a comma list.
        var duplicateSrcNumbers = "";

        //Existing deductee details update block
        var getMaxPAN = new F006_ImportFacade().GetNonEmployeeMaxPanReference();

        // The update block is skipped entirely when no file reference already exists.
        if (matchedReferences.Count() > 0)
        {
            // Incremented inside the Select; ToList forces one pass, so rows get SlNo 1..n in file
            // order.
            int existingRowIndex = 0;
            var previousList = deductionList.Select(l => new
            {
                SlNo = ++existingRowIndex,
                BranchCode = l.BranchCode,
                BranchId = l.WorkLocation,
                ReferenceNo = l.CustomerID,
                Name = l.DeducteeName,
                Pan = l.DeducteePAN,
                PanRef = GetPanRefernce(l.PanReference, Common.ConvertToInt(l.BranchCode)),
                DeducteeCode = GetDeducteeStatusIDType(Convert.ToInt32(l.DeducteeStatus)),
                Address1 = l.Address1,
                Address2 = l.Address2,
                Address3 = l.Address3,
                Address4 = l.Address4,
                City = l.City,
                StateID = l.StateID,
                PinCode = l.PinCode
            }).ToList();

            // Groups rows by branch code and raw reference number and keeps the highest SlNo, i.e.
            // the last occurrence. For rows 1 (101,A), 2 (101,B) and 3 (101,A), group A keeps 3
            // and group B keeps 2. References differing only in case form separate groups here.
            var divisionWiseDistinct = previousList.GroupBy(lists => new { BranchCode = lists.BranchCode, ReferenceNo = lists.ReferenceNo })
                .Select(SlList => new { SlList = SlList, SlNo = SlList.Max(item => item.SlNo) })
                .Select(b => new { BranchCode = b.SlList.Key.BranchCode, ReferenceNo = b.SlList.Key.ReferenceNo, DeducteeCode = b.SlList.Max(item => item.DeducteeCode), SlNo = b.SlNo })
                .ToList();

            // Joining on SlNo keeps only the row whose number won its group, so each
            // branch/reference pair contributes the details from its last line in the file.
            var latestRows = previousList.Join(divisionWiseDistinct, distinct => distinct.SlNo, add => add.SlNo, (distinct, add) => new { distinct, add });

            // Pairs each latest row with the max-PAN row for its branch. A branch with no such row
            // drops its deductees, and several rows for one branch repeat them. Every latest row
            // enters this join, not only the matched references.
            var existingDeductees = latestRows.Join(getMaxPAN.AsEnumerable(),
                b => new { BranchCode = rdbDailyImport.Checked ? b.distinct.BranchCode : _branch.Code },
                PanRef => new { BranchCode = PanRef.Field<string>("BRANCHCODE") },
                (b, PanRef) => new
                {
                    ReferenceNo = b.distinct.ReferenceNo.ToUpper(),
                    b.distinct.Name,
                    b.distinct.Pan,
                    PanRef = b.distinct.Pan.Trim() == "PANAPPLIED" || b.distinct.Pan.Trim() == "PANINVALID" || b.distinct.Pan.Trim() == "PANNOTAVBL" || b.distinct.Pan.Trim().Length == 0 ? GetPanRefernce(PanRef.Field<string>("PanReference"), Common.ConvertToInt(PanRef.Field<string>("BRANCHCODE"))) : string.Empty,
                    b.distinct.Address1,
                    b.distinct.Address2,
                    b.distinct.Address3,
                    b.distinct.Address4,
                    b.distinct.City,
                    b.distinct.StateID,
                    b.distinct.PinCode,
                    b.distinct.DeducteeCode,
                    b.distinct.BranchId
                }).ToList();

            // These page-level values are reset to zero or empty here, after previousList and
            // existingDeductees have already been built.
            spanReference = 0;
            sPanBranchCode = 0;
            serialno = 0;
            dedserialNo = 0;
            dedsNoBranchCode = "0";
            dedformid = 0;
            bsrcode = "";

            // Appends each reference with a comma separator, e.g. A and B give "A,B,"; the next
            // step trims the final comma.
            foreach (var existing in existingDeductees)
                duplicateSrcNumbers += existing.ReferenceNo + ',';

            // Guarding on empty avoids Substring with a length of -1 when no deductees came out of
            // the join.
            if (!string.IsNullOrEmpty(duplicateSrcNumbers))
                duplicateSrcNumbers = duplicateSrcNumbers.Substring(0, duplicateSrcNumbers.Length - 1);

            // Rows already stored for the session branch and these references, passed alongside
            // the new values so the facade can update them.
            DataTable alreadyExistRecord = new F005_ImportFacade().GetExistingDeductees(SessionHelper.Current.SelectedBranchID, duplicateSrcNumbers);
            // Converts the anonymous list into a DataTable, the form the update and bulk-insert
            // calls take.
            DataTable existingDeducteeTable = ToNullDataTable(existingDeductees);

            // The update is attempted only if flag is still true.
            if (flag)
                flag = new F005_ImportFacade().UpdateExistingDeductees(existingDeducteeTable, alreadyExistRecord);

        }
        // Existing deductee details update block ends here

        existingReferences = null;

        //Inserting the new deductees
        int rowCounter = 0;
        // Rebuilds the numbered projection over all rows for the insert path, with its own counter
        // starting again at 1.
        var deducteeList = deductionList.Select(l => new
        {
            SlNo = ++rowCounter,
            BranchCode = l.BranchCode,
            BranchId = l.WorkLocation,
            ReferenceNo = l.CustomerID,
            Name = l.DeducteeName,
            Pan = l.DeducteePAN,
            PanRef = GetPanRefernce(l.PanReference, Common.ConvertToInt(l.BranchCode)),
            DeducteeCode = GetDeducteeStatusIDType(Convert.ToInt32(l.DeducteeStatus)),
            Address1 = l.Address1,
            Address2 = l.Address2,
            Address3 = l.Address3,
            Address4 = l.Address4,
            City = l.City,
            StateID = l.StateID,
            PinCode = l.PinCode
        }).ToList();

        // Same last-occurrence rule as the update block: one row per branch code and raw reference
        // number, the one with the highest SlNo.
        var branchWiseDistinct = deducteeList.GroupBy(lists => new { BranchCode = lists.BranchCode, ReferenceNo = lists.ReferenceNo })
            .Select(SlList => new { SlList = SlList, SlNo = SlList.Max(item => item.SlNo) })
            .Select(b => new { BranchCode = b.SlList.Key.BranchCode, ReferenceNo = b.SlList.Key.ReferenceNo, DeducteeCode = b.SlList.Max(item => item.DeducteeCode), SlNo = b.SlNo })
            .ToList();

        // The join on SlNo keeps only the winning rows; DedcteeCode carries each winner's own
        // status code, and later joins match on that exact spelling.
        var deducteeDetails = deducteeList.Join(branchWiseDistinct, distinct => distinct.SlNo, add => add.SlNo, (distinct, add) => new
        {
            distinct.ReferenceNo,
            BranchID = distinct.BranchId,
            distinct.BranchCode,
            distinct.Name,
            distinct.Pan,
            distinct.PanRef,
            distinct.Address1,
            distinct.Address2,
            distinct.Address3,
            distinct.Address4,
            distinct.City,
            distinct.StateID,
            distinct.PinCode,
            DedcteeCode = distinct.DeducteeCode
        }).ToList();

        // Only deducteeDetails is needed from here on.
        branchWiseDistinct = null;

        // The first join keeps only pairs absent from the database, matching upper-cased
        // references. The second join attaches the branch's max-PAN row to derive PANREFERENCE.
        // Trim on the address and city fields requires them to be non-null, or the projection
        // throws.
        var newDeductees = deducteeDetails.Join(newReferences, dist => new { dist.BranchCode, ReferenceNo = dist.ReferenceNo.ToUpper() }, refe => new { refe.BranchCode, ReferenceNo = refe.ReferenceNo.ToUpper() }, (dist, refe) => new { dist, refe })
            .Join(getMaxPAN.AsEnumerable(),
                b => new { BranchCode = rdbDailyImport.Checked ? b.dist.BranchCode : _branch.Code },
                PanRef => new { BranchCode = PanRef.Field<string>("BRANCHCODE") },
                (b, PanRef) => new
                {
                    DEDUCTEEID = 1,
                    BRANCHID = b.dist.BranchID,
                    DEDUCTEEVALIDATINGAUTHORITY = 0,
                    DEDUCTEENAME = b.dist.Name,
                    DEDUCTEEPAN = b.dist.Pan,
                    PANREFERENCE = b.dist.Pan.Trim() == "PANAPPLIED" || b.dist.Pan.Trim() == "PANINVALID" || b.dist.Pan.Trim() == "PANNOTAVBL" || b.dist.Pan.Trim().Length == 0 ? GetPanRefernce(PanRef.Field<string>("PanReference"), Common.ConvertToInt(PanRef.Field<string>("BRANCHCODE"))) : string.Empty,
                    ADDRESS1 = b.dist.Address1.Trim(),
                    ADDRESS2 = b.dist.Address2.Trim(),
                    ADDRESS3 = b.dist.Address3.Trim(),
                    ADDRESS4 = b.dist.Address4.Trim(),
                    CITY = b.dist.City.Trim(),
                    STATEID = b.dist.StateID,
                    PINCODE = b.dist.PinCode,
                    REFERENCENO = b.dist.ReferenceNo.Trim().ToUpper(),
                    PARTB = "",
                    PARTC = ""
                }).ToList();

        // Staging, replacing the quarter's F005 records and saving challans happen only for TDS
        // data, and before the deductee insert.
        if (isTDSData)
        {
            // Reads each row's challan fields, so every row must carry a non-null challan here.
            var importRecords = deductionList.Select(data => new
            {
                data.DeducteeName,
                data.DeducteePAN,
                data.CustomerID,
                data.Address1,
                data.PaymentMade,
                data.PaymentDate,
                data.challan.BankChallanNumber,
                data.challan.ChallanPaidDate,
                data.challan.BankBSRCode
            });

            // Stages the raw file values in IMPORT_F005.
            if (flag)
                flag = Jalsano.TDS.DataLayer.DataObjects.DB.BulkInsert(ToNullDataTable(importRecords), "IMPORT_F005");

            // Removes the session branch's existing F005 records for this quarter and section
            // before new rows are written.
            if (flag)
                flag = new F005_ImportFacade().DeleteExistingF005Records(SessionHelper.Current.SelectedBranchID, 2, quarter, Convert.ToInt32(hdnSectionID.Value));

            // Grouping by paid date, challan number and BSR code yields one Challan per distinct
            // combination, however many rows share it.
            var challans = deductionList.GroupBy(ded => new { ded.challan.ChallanPaidDate, ded.challan.BankChallanNumber, ded.challan.BankBSRCode })
                .Select(chal => new Challan
                {
                    BankBSRCode = chal.Key.BankBSRCode,
                    BankChallanNumber = chal.Key.BankChallanNumber,
                    ChallanPaidDate = chal.Key.ChallanPaidDate
                }).ToList();

            // Saves the distinct challans; the challan link step at the end reads them back by the
            // same three values.
            if (flag)
                flag = new F005_ImportFacade().SaveChallanDetails(challans);
        }

        // Inserts only the new deductees, so existing ones are not duplicated.
        if (flag)
            flag = Jalsano.TDS.DataLayer.DataObjects.DB.BulkInsert(ToNullDataTable(newDeductees), "DEDUCTEE");

        newDeductees = null;

        //Inserting the new records to the NonEmployee

        DataTable getNewNonEmployee = new DeducteeFacade().GetDeducteeIDBasedonReferenceAndBranch(rdbDailyImport.Checked == true ? getBranchCode.EndsWith(",") ? getBranchCode.Remove(getBranchCode.Length - 1) : getBranchCode : _branch.Code, getReferenceNo.EndsWith(",") ? getReferenceNo.Remove(getReferenceNo.Length - 1) : getReferenceNo, false);


        // Serial number rows per branch code, used to number the non-employee records.
        var serialTable = new F006_ImportFacade().SerialNoTable(rdbDailyImport.Checked == true ? getBranchCode.EndsWith(",") ? getBranchCode.Remove(getBranchCode.Length - 1) : getBranchCode : _branch.Code);

        // Reads deductee IDs after the insert, so new deductees now have IDs. The join takes
        // branch serial rows by code and the deductee code from deducteeDetails. On that side the
        // branch code is not upper-cased, so it must already match the upper-cased file value.
        var newNonEmployee = (from li in newReferences
                              join dedID in getNewNonEmployee.AsEnumerable() on new { BranchCode = li.BranchCode.ToUpper(), ReferenceNo = li.ReferenceNo.Trim().ToUpper() } equals new { BranchCode = dedID.Field<string>("BRANCHCODE").ToUpper(), ReferenceNo = dedID.Field<string>("ReferenceNo").Trim().ToUpper() }
                              join srno in serialTable.AsEnumerable() on dedID.Field<string>("BRANCHCODE") equals srno.Field<string>("BRANCHCODE")
                              join dedCode in deducteeDetails on new { BranchCode = li.BranchCode.ToUpper(), ReferenceNo = li.ReferenceNo.Trim().ToUpper() } equals new { BranchCode = dedCode.BranchCode, ReferenceNo = dedCode.ReferenceNo.ToUpper() }
                              select new
                              {
                                  // SMCID is derived by GetSerialNo from the branch code and its
                                  // current serial.
                                  SMCID = GetSerialNo(srno.Field<string>("BRANCHCODE"), srno.Field<int>("SERIALNO")),
                                  FINANCIALPERIOD = 1,
                                  COMPANYID = dedID.Field<int>("DEDUCTEEID"),
                                  DEDUCTEECODE = dedCode.DedcteeCode,
                                  TRANSACTIONTYPE = 1,
                                  METHODOFPROCESSING = 1,
                                  CREATEDBY = 0
                              }).ToList();

        // These tables are no longer read once the non-employee list is built.
        getNewNonEmployee = null;
        serialTable = null;
        // Inserts one non-employee row per newly created deductee that matched all three joins.
        if (flag)
            flag = Jalsano.TDS.DataLayer.DataObjects.DB.BulkInsert(ToNullDataTable(newNonEmployee), "NONEMPLOYEE");

        // The null string gives a typed null for the nullable text columns below.
        newNonEmployee = null;
        string nullString = null;

        // Read again after both inserts, so both old and new deductees supply DEDUCTEEID for the
        // deduction rows.
        DataTable deducteeIds = new DeducteeFacade().GetDeducteeIDBasedonReferenceAndBranch(rdbDailyImport.Checked == true ? getBranchCode.EndsWith(",") ? getBranchCode.Remove(getBranchCode.Length - 1) : getBranchCode : _branch.Code, getReferenceNo.EndsWith(",") ? getReferenceNo.Remove(getReferenceNo.Length - 1) : getReferenceNo, true);

        // Same branch list as the lookups; when daily import is off it holds a single code.
        string branchCodeList = rdbDailyImport.Checked == true ? getBranchCode.EndsWith(",") ? getBranchCode.Remove(getBranchCode.Length - 1) : getBranchCode : _branch.Code;

        List<Branch> branches = new List<Branch>();

        // Current deduction serial numbers per branch and form for this quarter.
        var deductionSerialNos = new DeductionFacade().GetTextFilesDeductionSerialNo(rdbDailyImport.Checked == true ? getBranchCode.EndsWith(",") ? getBranchCode.Remove(getBranchCode.Length - 1) : getBranchCode : _branch.Code, quarter);

        // Builds one entry per branch code and form ID; "101,102" gives four entries, forms 2 and
        // 3 for each.
        foreach (var branchCode in branchCodeList.Split(','))
        {

            // Only forms 2 and 3 get entries, so rows with any other FormType find no serial in
            // the join below and are not inserted.
            for (var formId = 2; formId <= 3; formId++)
            {
                // SerialNo 0 is a placeholder that the left join below replaces.
                branches.Add(new Branch
                {
                    BranchCode = branchCode.ToString(),
                    FormID = formId,
                    SerialNo = 0
                });
            }

        }

        // Left join: a branch/form pair with no stored serial gets SerialNo 0 instead of being
        // dropped.
        var getCurrentserial = (from r in branches
                                join ui in deductionSerialNos.AsEnumerable() on new { BranchCode = r.BranchCode, FormID = r.FormID } equals new { BranchCode = ui.Field<string>("BRANCHCODE"), FormID = ui.Field<Int32>("FORMID") } into g
                                from b in g.DefaultIfEmpty()
                                select new { BranchCode = r.BranchCode, SerialNo = (b == null ? 0 : b.Field<Int32>("SERIALNO")), FormId = r.FormID }).ToList();

        // A typed null for the nullable date columns in the projection.
        DateTime? nullDate = null;

        // A row is kept only if its branch and form have a serial entry and its reference has a
        // deductee ID. Rows are ordered by FormType, and Distinct removes rows identical in every
        // column.
        var deductionRecords = (from all in deductionList
                                join dedSrno in getCurrentserial on new { BranchCode = all.BranchCode, FormId = (int)all.FormType } equals new { BranchCode = dedSrno.BranchCode, FormId = dedSrno.FormId }
                                join deducteId in deducteeIds.AsEnumerable() on new
                                {
                                    // References are trimmed and upper-cased on both sides, so
                                    // case and padding in the file don't prevent a match.
                                    ReferenceNo = all.CustomerID.Trim().ToUpper(),
                                    Branchcode = all.BranchCode.ToUpper()
                                } equals new
                                {
                                    ReferenceNo = deducteId.Field<string>("REFERENCENO").Trim().ToUpper(),
                                    Branchcode = deducteId.Field<string>("BRANCHCODE").ToUpper()
                                }
                                orderby all.FormType
                                select new
                                {
                                    // When DeducteeCode is 19, the row gets FORMTYPE 1, IDTYPE 7
                                    // and the trimmed, upper-cased customer ID as IDDETAILS;
                                    // otherwise FORMTYPE is the row's FormType and IDTYPE is 0.
                                    // SERIALNO comes from GetDedSNo, starting from the stored
                                    // serial for the row's branch and form.
                                    DEDUCTEECODE = deducteId.Field<Int32>("DEDUCTEEID"),
                                    ASSESSMENTYEAR = 1,
                                    FINANCIALPERIOD = 1,
                                    SERIALNO = GetDedSNo(dedSrno.SerialNo, dedSrno.BranchCode, true, dedSrno.FormId),
                                    FORMTYPE = Convert.ToInt32(all.DeducteeCode).Equals(19) ? Convert.ToInt32(1) : Convert.ToInt32(all.FormType),
                                    QUARTER = quarter,
                                    NATUREOFPAYMENT = 0,
                                    PAYMENTDATE = GetDate(all.PaymentDate),
                                    PAYMENTMADE = Common.ConvertToDouble(all.PaymentMade),
                                    PAYMENTMADEFORECS = Common.ConvertToDouble(all.PaymentMade),
                                    TAXDEDUCTED = Common.ConvertToDouble(all.TaxDeducted),
                                    TAXDEDUCTEDFORECS = Common.ConvertToDouble(all.TaxDeducted),
                                    TAXDEPOSITED = 0,
                                    DEDUCTEDDATE = GetDate(all.DeductedDate),
                                    IDTYPE = Convert.ToInt32(all.DeducteeCode).Equals(19) ? 7 : 0,
                                    IDDETAILS = Convert.ToInt32(all.DeducteeCode).Equals(19) ? all.CustomerID.Trim().ToUpper() : nullString,
                                    ISBELOWRATE = Common.ConvertToInt((all.RateFlag == "Y" ? 1 : 0)),
                                    RATE = 0,
                                    REMARK = all.Remarks,
                                    OLDCHALLANSERIALNO = nullNumber,
                                    CERTIFICATENO = Convert.ToInt32(all.Certificate),
                                    DEDUCTIONSTATUS = 0,
                                    BSRERRORSTATUS = 0,
                                    CHALLANERRORSTATUS = 0,
                                    LOWERDEDLIABILITY = nullNumber,
                                    LOWERRATEVALDATEFROM = nullNumber,
                                    LOWERRATEVALDATETO = nullNumber,
                                    NOPANREMARKS = nullString,
                                    APPLICABLETAXRATE = nullNumber,
                                    APPLICABLETAXAMOUNT = nullNumber,
                                    BSRERRORREMARKS = nullNumber,
                                    CHALLANRECEIVEDATE = nullDate,
                                    CHALLANPRESENTED_DATE = nullDate,
                                    CHALLANPRESENTED_BY = 0,
                                    BILLPASSEDBY = 0,
                                    CHALLANPOSTEDBY = 0,
                                    CHALLANPOSTING_DATE = nullDate,
                                    CREATEDBY = 0,
                                    CREATEDDATE = nullDate,
                                    MODIFIEDBY = 0,
                                    MODIFIEDDATE = nullDate,
                                    VALIDATEDBY = 0,
                                    VALIDATEDDATE = nullDate,
                                    RECORDSTATUS = 0,
                                    AUTHORIZEDFLAG = 0,
                                    APPROVEDBY = 0,
                                    APPROVEDDATE = nullDate,
                                    ISDELETE = 0,
                                    DIVISIONID = 0,
                                    BRANCHID = all.BranchCode.ToUpper(),
                                    PARTB = "",
                                    PARTC = "",
                                    PARTD = "",
                                    PARTE = ""
                                }).ToList().Distinct();

        // Writes every joined deduction row in one bulk insert.
        if (flag)
            flag = Jalsano.TDS.DataLayer.DataObjects.DB.BulkInsert(ToNullDataTable(deductionRecords), "DEDUCTIONDETAIL");

        // These lists and tables are not read after the deduction insert.
        deductionRecords = null;
        deducteeIds = null;
        deductionSerialNos = null;
        getReferenceNo = null;

        // For TDS data, deductions just inserted are linked to their challans through DEDCHALINK.
        if (isTDSData)
        {
            // Deductions and challans for the session branch and quarter, read back after the
            // inserts so their IDs are available.
            DataTable deductionDetails = new F005_ImportFacade().GetDeductionDetailF005(SessionHelper.Current.SelectedBranchID, quarter);
            DataTable challanDetails = new F005_ImportFacade().GetChallanDetailF005(SessionHelper.Current.SelectedBranchID, 2, quarter, 5);

            // A file row is matched to a stored deduction only on exact equality of reference,
            // payment amount and date, tax and deduction date. The reference here is not trimmed
            // or upper-cased. Field<DateTime> and Field<decimal> throw on null values.
            var result = from deduction in deductionList
                         join dedTable in deductionDetails.AsEnumerable()
                         on new
                         {
                             // Amounts are converted to decimal so they compare by value with the
                             // decimal columns.
                             CustomerID = deduction.CustomerID,
                             PaymentMade = Convert.ToDecimal(deduction.PaymentMade),
                             PaymentDate = deduction.PaymentDate,
                             TotalTaxDeducted = Convert.ToDecimal(deduction.TaxDeducted),
                             DeductedDate = deduction.DeductedDate
                         }
                         equals new
                          {
                              // Field<string> on REFERENCENO must equal the file's CustomerID
                              // exactly, including case.
                              CustomerID = dedTable.Field<string>("REFERENCENO"),
                              PaymentMade = dedTable.Field<decimal>("PAYMENTMADE"),
                              PaymentDate = dedTable.Field<DateTime>("PAYMENTDATE"),
                              TotalTaxDeducted = dedTable.Field<decimal>("TOTALDEDUCTED"),
                              DeductedDate = dedTable.Field<DateTime>("DEDUCTEDDATE")
                          }

                          join chalTable in challanDetails.AsEnumerable()
                          on new { BankBSRCode = deduction.challan.BankBSRCode, 
                          BankChallanNo = deduction.challan.BankChallanNumber, ChallanPaidDate = deduction.challan.ChallanPaidDate }
                          equals new
                          {
                              // A challan matches on the same BSR code, challan number and paid
                              // date that grouped it before saving.
                              BankBSRCode = chalTable.Field<string>("BSRCODE"),
                              BankChallanNo = chalTable.Field<string>("BANKCHALLANNO"),
                              ChallanPaidDate = chalTable.Field<DateTime>("CHALLANPAIDDATE")
                          }

                         select new
                         {
                             // Each link carries the deduction ID, challan ID and session branch
                             // ID.
                             FinancialPeriod = 1,
                             DeductionId = dedTable.Field<int>("DEDUCTIONID"),
                             ChallanId = chalTable.Field<int>("CHALLANID"),
                             BranchId = SessionHelper.Current.SelectedBranchID
                         };

            // The join is deferred; it runs only when Distinct is enumerated in the bulk insert
            // below.
            deductionDetails.Dispose();
            challanDetails.Dispose();

            // Distinct removes link rows that the joins produced more than once.
            if(flag)
                flag = Jalsano.TDS.DataLayer.DataObjects.DB.BulkInsert(ToNullDataTable(result.Distinct()), "DEDCHALINK");

        }

        // False if any step reported failure; the caller cannot tell which step stopped the chain.
        return flag;
    }
    #endregion
}
