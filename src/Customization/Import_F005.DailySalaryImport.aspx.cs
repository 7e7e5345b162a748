/*
 * Imports delimited lines into the database in three stages. The lines' branch codes pick out
 * stored deductees. Lines whose name, PAN and branch record is found among them are sent to a
 * batch update, and the rest are bulk inserted as DEDUCTEE rows and then EMPLOYEE rows. Each line
 * is then matched to its deductee and a form serial record and written as a DEDUCTIONDETAIL row.
 * An ImportContext and a DeducteeLineBuilder parse and shape the rows, and page-level counters are
 * reset between stages.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Jalsano.TDS.BusinessObjects.MasterBE;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessLayer.Factory;
using System.Collections.Generic;
using Jalsano.TDS.DataLayer.DataObjects;
using Excel;
using Jalsano.TDS.BusinessObjects.OperationalBE;
using NamePanRecord = NamePanBranchRecord<string, string, string>;
using LineDetail = DeducteeDetailRecord<string, string, string, string, string, string, string, string, string, string, string, string, string, int, int>;
using LineGroupSerial = GroupMaxSerial<System.Linq.IGrouping<BranchPanKey<string, string>, DeducteeLineRecord<int, string, string, string, string, string, string, string, string, string, string, string, string, string, int, int>>, int>;
using ExistingRowMatch = NamePanRowPair<NamePanBranchRecord<string, string, string>, System.Data.DataRow>;
using ExistingDetailMatch = ExistingDetailPair<NamePanRowPair<NamePanBranchRecord<string, string, string>, System.Data.DataRow>, DeducteeDetailRecord<string, string, string, string, string, string, string, string, string, string, string, string, string, int, int>>;
using ExistingBranchRowMatch = BranchRemainMatch<ExistingDetailPair<NamePanRowPair<NamePanBranchRecord<string, string, string>, System.Data.DataRow>, DeducteeDetailRecord<string, string, string, string, string, string, string, string, string, string, string, string, string, int, int>>, System.Data.DataRow>;
using ExistingPanRefRow = BranchPanRefPair<BranchRemainMatch<ExistingDetailPair<NamePanRowPair<NamePanBranchRecord<string, string, string>, System.Data.DataRow>, DeducteeDetailRecord<string, string, string, string, string, string, string, string, string, string, string, string, string, int, int>>, System.Data.DataRow>, System.Data.DataRow>;
using ExistingPanRefCheck = PanRefFilter<BranchPanRefPair<BranchRemainMatch<ExistingDetailPair<NamePanRowPair<NamePanBranchRecord<string, string, string>, System.Data.DataRow>, DeducteeDetailRecord<string, string, string, string, string, string, string, string, string, string, string, string, string, int, int>>, System.Data.DataRow>, System.Data.DataRow>, bool>;
using NewDetailMatch = NamePanDetailPair<NamePanBranchRecord<string, string, string>, DeducteeDetailRecord<string, string, string, string, string, string, string, string, string, string, string, string, string, int, int>>;
using NewBranchRowMatch = BranchMatch<NamePanDetailPair<NamePanBranchRecord<string, string, string>, DeducteeDetailRecord<string, string, string, string, string, string, string, string, string, string, string, string, string, int, int>>, System.Data.DataRow>;
using NewPanRefRow = BranchDedMatch<BranchMatch<NamePanDetailPair<NamePanBranchRecord<string, string, string>, DeducteeDetailRecord<string, string, string, string, string, string, string, string, string, string, string, string, string, int, int>>, System.Data.DataRow>, System.Data.DataRow>;
using NewPanRefCheck = BranchDedFilter<BranchDedMatch<BranchMatch<NamePanDetailPair<NamePanBranchRecord<string, string, string>, DeducteeDetailRecord<string, string, string, string, string, string, string, string, string, string, string, string, string, int, int>>, System.Data.DataRow>, System.Data.DataRow>, bool>;

public partial class Customization_Import_F005 : BasePage
{
    #region Method

    /// <summary>
    /// Import data into database.
    /// </summary>
    private bool ImportData(string[] allLines)
    {
        // Stays true unless a bulk insert fails or an exception is caught. A failed update of
        // existing deductees returns false directly instead.
        bool isSuccess = true;

        var context = new ImportContext();
        context.Page = this;

        // An empty input returns success before any facade or database call is made.
        if (allLines.Length == 0)
            return true;

        // The context carries the double-pipe field separator used while the lines below are
        // parsed.
        context.seperator = new string[] { "||" };

        new F007_ImportFacade().GetAllBankCountryCode();

        try
        {
            var lineBuilder = new DeducteeLineBuilder();
            lineBuilder.RowParser = context;

            // branchTable is a page field filled here, and each stage joins it by branch code.
            branchTable = new F006_ImportFacade().BranchTable();

            var branchCodes = allLines.Select(l => context.ToBranchCodeKey(l)).ToList().Distinct();

            // The distinct branch codes are joined into one comma list, and that list scopes every
            // later query. For example, codes B1 and B2 give "B1,B2," and the trailing comma is
            // trimmed to "B1,B2".
            var dbBranchCodes = "";
            foreach (var br in branchCodes)
            {
                dbBranchCodes = dbBranchCodes + br.BranchCode + ",";
            }

            var dbc = dbBranchCodes.EndsWith(",") ? dbBranchCodes.Remove(dbBranchCodes.Length - 1) : dbBranchCodes;

            // Stored deductees for those branches, read with NAME, PAN and BRANCHCODE columns.
            // Comparing lines against them decides which lines update and which insert.
            var dedctUNamePan = new DeducteeFacade().GetDeducteeIDBasedonNamePanF005(dbc, true);
            var branches = allLines.Select(l => context.ToBranch(l)).ToList().Distinct();
            var existingDeductee = dedctUNamePan.AsEnumerable().Select(db => new Branch { Name = db.Field<string>("NAME"), Pan = db.Field<string>("PAN"), BranchCode = db.Field<string>("BRANCHCODE") }).ToList();
            // Except and Intersect use the Branch type's equality on the name, PAN and branch code
            // records. Each distinct line record therefore falls into one of the two sets.
            var newDeductee = branches.Except(existingDeductee);
            var alreadyExist = branches.Intersect(existingDeductee);
            existingDeductee = null;

            // The update stage runs only when at least one line matches a stored deductee.
            if (alreadyExist.Count() > 0)
            {
                #region Update Existing Deducteess

                var importContext = new DeducteeImportContext();
                importContext.LineBuilder = lineBuilder;
                importContext.Importer = context;

                var existingNamePans = alreadyExist.Select(l => new NamePanRecord(l.Name, l.Pan, l.BranchCode)).ToList().OrderBy(item => item.BranchCode);

                // The counter is zeroed before this parse of allLines. The SlNo on the parsed
                // lines is what later picks the latest line for each branch and PAN.
                importContext.LineCounter = 0;
                var deducteeLines = allLines.Select(l => importContext.ParseDeducteeLine(l)).Distinct().ToList().OrderBy(item => item.BranchCode);

                // Groups lines by branch and PAN and keeps the highest SlNo in each group. For
                // example, two lines for branch B1 and one PAN with SlNo 3 and 7 give one record
                // with SlNo 7.
                var latestLines = deducteeLines
                    .GroupBy(list => new BranchPanKey<string, string>(list.BranchCode, list.Pan))
                    .Select(SlList => new LineGroupSerial(SlList, SlList.Max(item => item.SlNo)))
                    .Select(b => new EmploymentSerialRecord<string, string, string, string, int, int, int>(b.SlList.Key.BranchCode, b.SlList.Key.Pan, b.SlList.Max(item => item.EmploymentFrom), b.SlList.Max(item => item.EmploymentTo), b.SlList.Max(item => item.Gender), b.SlList.Max(item => item.IsSeniorCitizen), b.SlNo))
                    .ToList()
                    .OrderBy(item => item.BranchCode);

                // Joining on SlNo keeps only the line carrying its group's highest serial, and
                // each detail is built from that line's own fields. An empty PAN becomes
                // PANNOTAVBL here, so it passes the placeholder test below.
                var deducteeLineDetails = deducteeLines
                    .Join(latestLines, distinct => distinct.SlNo, add => add.SlNo, (distinct, add) => new LineDetail(distinct.BranchCode, distinct.ReferenceNo, distinct.Name, distinct.Pan == string.Empty ? "PANNOTAVBL" : distinct.Pan, distinct.Address1, distinct.Address2, distinct.Address3, distinct.Address4, distinct.City, distinct.StateCode, distinct.PinCode, distinct.EmploymentFrom, distinct.EmploymentTo, distinct.Gender, distinct.IsSeniorCitizen))
                    .OrderBy(item => item.BranchCode)
                    .ToList();
                latestLines = null;

                var maxPanRef = new DeducteeFacade().GetEmployeeMaxPanRef();

                // Inner joins link each existing name/PAN record to its stored row and its parsed
                // detail, by upper-cased, trimmed branch and PAN. They then add its branch row and
                // max PAN reference row by branch code. A record missing any match is dropped, and
                // several matches repeat it.
                var dedEmplExist = existingNamePans
                    .Join(dedctUNamePan.AsEnumerable(),
                        remain => new BranchPanKey<string, string>(remain.BranchCode.ToUpper(), remain.Pan.Trim().ToUpper()),
                        ded => new BranchPanKey<string, string>(ded.Field<string>("BranchCode").ToUpper(), ded.Field<string>("PAN").Trim().ToUpper()),
                        (remain, ded) => new ExistingRowMatch(remain, ded))
                    .Join(deducteeLineDetails,
                        b => new BranchPanKey<string, string>(b.remain.BranchCode.ToUpper(), b.remain.Pan.Trim().ToUpper()),
                        dist => new BranchPanKey<string, string>(dist.BranchCode.ToUpper(), dist.Pan.Trim().ToUpper()),
                        (b, dist) => new ExistingDetailMatch(b, dist))
                    .Join(branchTable.AsEnumerable(),
                        b => new BranchKey<string>(b.ExistingMatch.remain.BranchCode),
                        branchid => new BranchKey<string>(branchid.Field<string>("BRANCHCODE")),
                        (b, branchid) => new ExistingBranchRowMatch(b, branchid))
                    .Join(maxPanRef.AsEnumerable(),
                        b => new BranchKey<string>(b.DetailMatch.ExistingMatch.remain.BranchCode),
                        PanRef => new BranchKey<string>(PanRef.Field<string>("BRANCHCODE")),
                        (b, PanRef) => new ExistingPanRefRow(b, PanRef));

                // The flag is true when the PAN is the placeholder PANNOTAVBL or PANAPPLIED, or
                // when ValidatePAN returns an empty result for it.
                var PanReferenceList = dedEmplExist
                    .Select(b => new ExistingPanRefCheck(b, b.BranchMatch.DetailMatch.dist.Pan.Trim() == "PANNOTAVBL" || b.BranchMatch.DetailMatch.dist.Pan.Trim() == "PANAPPLIED" || string.IsNullOrEmpty(ValidatePAN(b.BranchMatch.DetailMatch.dist.Pan.Trim()))))
                    .Select(b => importContext.BuildDeducteeReportRow(b))
                    .ToList();

                // These page fields are set back to their start values once the update rows are
                // built, and again after the deductee insert below.
                spanReference = 0; sPanBranchCode = 0; serialno = 0; dedserialNo = 0; dedsNoBranchCode = "0"; dedformid = 0; bsrcode = "";

                // Distinct reference numbers are joined into a comma list so the existing F011
                // records for these branches can be fetched for the update call.
                string referenceNos = string.Join(",", PanReferenceList.Select(item => item.ReferenceNo).Distinct().ToArray());

                var exList = new F011_ImportFacade().GetExistingDeducteesF011(dbc, referenceNos);
                var batch = ToNullDataTable(PanReferenceList);
                // A failed update ends the import with false before any insert runs.
                if (!(new F011_ImportFacade().UpdateExistingDeducteesF011(batch, exList, true)))
                    return false;

                #endregion
            }

            #region Insert Deductee

            var newNamePans = newDeductee.Select(l => new NamePanRecord(l.Name, l.Pan, l.BranchCode)).ToList().OrderBy(item => item.BranchCode);

            lineBuilder.LineCounter = 0;
            // The insert stage reparses every line with the builder, its counter zeroed, and
            // applies the same latest-SlNo selection. Unlike the update stage, empty PANs are left
            // as they are.
            var newLines = allLines.Select(l => lineBuilder.BuildDeducteeLine(l)).Distinct().ToList().OrderBy(item => item.BranchCode);

            var newLatestLines = newLines
                .GroupBy(list => new BranchPanKey<string, string>(list.BranchCode, list.Pan))
                .Select(SlList => new LineGroupSerial(SlList, SlList.Max(item => item.SlNo)))
                .Select(b => new EmploymentSerialRecord<string, string, string, string, int, int, int>(b.SlList.Key.BranchCode, b.SlList.Key.Pan, b.SlList.Max(item => item.EmploymentFrom), b.SlList.Max(item => item.EmploymentTo), b.SlList.Max(item => item.Gender), b.SlList.Max(item => item.IsSeniorCitizen), b.SlNo))
                .ToList()
                .OrderBy(item => item.BranchCode);

            var empl = newLines
                .Join(newLatestLines, distinct => distinct.SlNo, add => add.SlNo, (distinct, add) => new LineDetail(distinct.BranchCode, distinct.ReferenceNo, distinct.Name, distinct.Pan, distinct.Address1, distinct.Address2, distinct.Address3, distinct.Address4, distinct.City, distinct.StateCode, distinct.PinCode, distinct.EmploymentFrom, distinct.EmploymentTo, distinct.Gender, distinct.IsSeniorCitizen))
                .OrderBy(item => item.BranchCode)
                .ToList();
            newLatestLines = null;

            var nonEmployeePanRef = new F006_ImportFacade().GetNonEmployeeMaxPanReference();

            // New deductees are matched to details on branch, name and PAN together, not on branch
            // and PAN alone. They are then joined to branch rows and to the non-employee max PAN
            // reference rows by branch code.
            var dedEmpl = newNamePans
                .Join(empl,
                    remain => new BranchNamePanKey<string, string, string>(remain.BranchCode.ToUpper(), remain.Name.Trim().ToUpper(), remain.Pan.Trim().ToUpper()),
                    dist => new BranchNamePanKey<string, string, string>(dist.BranchCode.ToUpper(), dist.Name.Trim().ToUpper(), dist.Pan.Trim().ToUpper()),
                    (remain, dist) => new NewDetailMatch(remain, dist))
                .Join(branchTable.AsEnumerable(),
                    b => new BranchKey<string>(b.remain.BranchCode),
                    branchid => new BranchKey<string>(branchid.Field<string>("BRANCHCODE")),
                    (b, branchid) => new NewBranchRowMatch(b, branchid))
                .Join(nonEmployeePanRef.AsEnumerable(),
                    b => new BranchKey<string>(b.DetailMatch.remain.BranchCode),
                    PanRef => new BranchKey<string>(PanRef.Field<string>("BRANCHCODE")),
                    (b, PanRef) => new NewPanRefRow(b, PanRef));

            var deductees = dedEmpl
                .Select(b => new NewPanRefCheck(b, b.BranchMatch.DetailMatch.dist.Pan.Trim() == "PANNOTAVBL" || b.BranchMatch.DetailMatch.dist.Pan.Trim() == "PANAPPLIED" || string.IsNullOrEmpty(ValidatePAN(b.BranchMatch.DetailMatch.dist.Pan.Trim()))))
                .Select(b => lineBuilder.BuildDeductorRow(b))
                .ToList();
            newNamePans = null;
            nonEmployeePanRef = null;

            // A failed bulk insert marks the result false, but the later stages still run.
            if (!(DB.BulkInsert(ToNullDataTable(deductees), "DEDUCTEE")))
                isSuccess = false;
            deductees = null;

            spanReference = 0; sPanBranchCode = 0; serialno = 0; dedserialNo = 0; dedsNoBranchCode = "0"; dedformid = 0; bsrcode = "";

            // Read after the DEDUCTEE insert, so employee rows take their DEDUCTEEID from stored
            // rows matched by branch, name and PAN. Serial numbers are read per branch.
            var newDeducteeIds = new DeducteeFacade().GetDeducteeIDBasedonNamePanF005(dbc, false);
            var serialnumber = new DeducteeFacade().GetEmployeeSerialNo(dbc);

            var deducteeSerials = newDeductee.OrderBy(item => item.BranchCode)
                .Join(newDeducteeIds.AsEnumerable(),
                    li => new BranchNamePanKey<string, string, string>(li.BranchCode.ToUpper(), li.Name.Trim().ToUpper(), li.Pan.Trim().ToUpper()),
                    dedID => new BranchNamePanKey<string, string, string>(dedID.Field<string>("BRANCHCODE").ToUpper(), dedID.Field<string>("NAME").Trim().ToUpper(), dedID.Field<string>("PAN").Trim().ToUpper()),
                    (li, dedID) => new BranchDataRowPair<Branch, DataRow>(li, dedID))
                .Join(serialnumber.AsEnumerable(),
                    b => new BranchCodeKey<string>(b.dedID.Field<string>("BRANCHCODE")),
                    srno => new BranchCodeKey<string>(srno.Field<string>("BRANCHCODE")),
                    (b, srno) => new DeducteeSerialPair<BranchDataRowPair<Branch, DataRow>, DataRow>(b, srno));

            // Each employee row takes its serial from GetSerialNo with the branch code and that
            // branch's stored SERIALNO. It also gets the fixed value 1, the DEDUCTEEID, an empty
            // string and the employment fields of the latest line.
            var employees = deducteeSerials
                .Join(empl,
                    b => new BranchNamePanKey<string, string, string>(b.DeducteeMatch.li.BranchCode.ToUpper(), b.DeducteeMatch.li.Name.Trim().ToUpper(), b.DeducteeMatch.li.Pan.Trim().ToUpper()),
                    dedCode => new BranchNamePanKey<string, string, string>(dedCode.BranchCode.ToUpper(), dedCode.Name.Trim().ToUpper(), dedCode.Pan.Trim().ToUpper()),
                    (b, dedCode) => new EmployeeSerialRow<int, int, int, string, string, string, int, int>(GetSerialNo(b.srno.Field<string>("BRANCHCODE"), b.srno.Field<int>("SERIALNO")), 1, b.DeducteeMatch.dedID.Field<int>("DEDUCTEEID"), string.Empty, dedCode.EmploymentFrom, dedCode.EmploymentTo, dedCode.Gender, dedCode.IsSeniorCitizen))
                .ToList();
            newDeducteeIds = null;
            serialnumber = null;

            if (!(DB.BulkInsert(ToNullDataTable(employees), "EMPLOYEE")))
                isSuccess = false;
            employees = null;
            lineBuilder.nullString = null;

            #endregion

            #region Insert Deduction Detail

            // One entry per branch code in the comma list, with FormID 1 and serial 0. The form
            // loop runs only once.
            var formWithMaxSerials = new List<Branch>();
            var existingDeducteesSrnos = new F011_ImportFacade().GetTextFilesDeductionSerialNo(dbc, _quarter);

            foreach (var branchCode in dbc.Split(','))
            {
                for (int formId = 1; formId <= 1; formId++)
                {
                    formWithMaxSerials.Add(new Branch { BranchCode = branchCode.ToString(), FormID = formId, SerialNo = 0 });
                }
            }

            // A left join against stored serials for branch, form and _quarter. A branch with no
            // stored row keeps serial 0, and one with several rows yields one record per row.
            var maxSerialNoDeducteeBaseFormId = formWithMaxSerials
                .GroupJoin(existingDeducteesSrnos.AsEnumerable(),
                    r => new BranchFormKey<string, int>(r.BranchCode, r.FormID),
                    ui => new BranchFormKey<string, int>(ui.Field<string>("BRANCHCODE"), ui.Field<int>("FORMID")),
                    (r, g) => new BranchGroup<Branch, IEnumerable<DataRow>>(r, g))
                .SelectMany(b => b.g.DefaultIfEmpty(),
                    (b, ur) => new BranchOtherRecord<string, int, int>(b.r.BranchCode, b.r.FormID, ur == null ? 0 : ur.Field<int>("SERIALNO")))
                .ToList();

            // Fetched again after the inserts rather than reusing the first result, so lines are
            // matched against the current stored deductees.
            var existingDeductees = new DeducteeFacade().GetDeducteeIDBasedonNamePanF005(dbc, true);

            var allLinesOrdered = allLines.OrderBy(l => context.ExtractBranchCode(l));

            // Each line is paired with the serial record for its branch and form key, then with
            // its deductee row by upper-cased, trimmed name, PAN and branch. A line without both
            // matches produces no detail row.
            var deducteesWithMaxSerialNo = allLinesOrdered.Join(maxSerialNoDeducteeBaseFormId,
                all => context.ToBranchFormKey(all),
                dedSrno => new BranchFormKey<string, int>(dedSrno.BranchCode, dedSrno.FormID),
                (all, dedSrno) => new DeductionSerialPair<string, BranchOtherRecord<string, int, int>>(all, dedSrno));

            var linesWithDeductee = deducteesWithMaxSerialNo.Join(existingDeductees.AsEnumerable(),
                b => context.BuildBranchInfo(b),
                deducteId => new BranchInfo<string, string, string>(deducteId.Field<string>("NAME").Trim().ToUpper(), deducteId.Field<string>("PAN").Trim().ToUpper(), deducteId.Field<string>("BRANCHCODE").ToUpper()),
                (b, deducteId) => new CodeRowRecord<DeductionSerialPair<string, BranchOtherRecord<string, int, int>>, DataRow>(b, deducteId));

            // Each matched line passes through the context's amount, tax and PAN-check steps in
            // that order before the builder shapes the final detail row.
            var deductionDetail = linesWithDeductee
                .Select(b => context.BuildAmountRow(b))
                .Select(b => context.BuildTaxRow(b))
                .Select(b => context.BuildPanCheckRow(b))
                .Select(b => lineBuilder.BuildDeductionDetail(b))
                .ToList();

            if (!(DB.BulkInsert(ToNullDataTable(deductionDetail), "DEDUCTIONDETAIL")))
                isSuccess = false;

            deductionDetail = null;
            existingDeductees = null;
            existingDeducteesSrnos = null;
            allLines = null;

            #endregion
        }
        catch (Exception ex)
        {
            // Any exception ends the import with false and shows its message. Rows already bulk
            // inserted by earlier stages are not removed by this method.
            isSuccess = false;
            ShowAlertMessage("Failed During Importing. " + ex.Message);
        }
        return isSuccess;
    }

    #endregion
}
