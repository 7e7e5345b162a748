/*
 * Turns parsed Form 15G/15H income lines into income rows and bulk-inserts them. Each line's
 * customer reference and branch are resolved to a deductee ID. The deductee's existing detail
 * record for the selected quarter is found, and the line's section name is resolved to a section
 * ID. Form type 1 rows go into FORM15GINCOME and type 2 rows into FORM15HINCOME. Totals and
 * amounts for both types are then recomputed, keyed on CreatedDateToStore, which must already hold
 * the intended value before BulkImportForm15GHIncome runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Jalsano.AppFramework.UI;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.DataLayer.DataObjects;
using Jalsano.TDS.BusinessObjects.EntityClasses;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessObjects.Company;
using Jalsano.TDS.BusinessLayer.Enumerations;
using Excel;
using System.Data.OleDb;
using Jalsano.TDS.BusinessObjects.Form15GH;
using Jalsano.TDS.BusinessLayer.Facade.Form15GH;
using Jalsano.TDS.BusinessObjects.Deductee;

public partial class Customization_Import_F005 : BasePage
{
    #region Protected Field Controls Declaration

    /// <summary>
    /// When checked, the deductee lookup uses the branch codes read from the file rather than the
    /// session branch's code.
    /// </summary>
    protected System.Web.UI.WebControls.RadioButton rdbForm15GHFileImport;
    protected System.Web.UI.WebControls.RadioButton rdbForm15GHQ1;
    protected System.Web.UI.WebControls.RadioButton rdbForm15GHQ2;
    protected System.Web.UI.WebControls.RadioButton rdbForm15GHQ3;
    protected System.Web.UI.WebControls.RadioButton rdbForm15GHQ4;
    /// <summary>
    /// Key passed to the four total and amount updates that run after the inserts.
    /// </summary>
    private DateTime CreatedDateToStore;


    #endregion Protected Field Controls Declaartion

    #region Fill Income and Import
    /// <summary>
    /// Import and set the income for the 15GH
    /// </summary>
    /// <param name="IncomeDetailList">List contains the deductee income from the file</param>
    private bool BulkImportForm15GHIncome(List<Form15HIncome> IncomeDetailList)
    {
        // Set to false if either bulk insert reports failure; the later updates still run
        // regardless.
        bool isSuccess = true;

        #region With the help of file N00001

        // Distinct on an anonymous type compares by value, so branches A, A, B become A and B, and
        // the loop builds "A,B,".
        var distinctBranches = IncomeDetailList.Select(line => new { BranchCode = line.BranchCode }).ToList().Distinct();

        // Reference numbers are upper-cased before being de-duplicated, so "ab1" and "AB1"
        // collapse into one entry.
        var distinctRefs = IncomeDetailList.Select(line => new { ReferenceNo = line.CustomerID.ToUpper() }).Distinct().ToList();

        string branchCodes = "";

        foreach (var item in distinctBranches)
        {
            branchCodes = branchCodes + item.BranchCode + ",";
        }

        string referenceNos = "";
        foreach (var item in distinctRefs)
        {
            referenceNos = referenceNos + item.ReferenceNo + ",";
        }

        distinctRefs = null;
        CompanyFacade CompanyFacade = new CompanyFacade();
        // This branch's Code is used only when the file-import option is not checked.
        CompanyBranch CompanyBranch = CompanyFacade.GetCompanyBranch(SessionHelper.Current.SelectedBranchID);

        DeducteeFacade DeducteeFacade = new DeducteeFacade();
        // The nested conditional picks the file's branch list or the session branch code, and it
        // strips the trailing comma from each list, so "A,B," is sent as "A,B".
        DataTable dtdeducteeidbasedonreference = DeducteeFacade.GetDeducteeIDBasedonReferenceAndBranch(rdbForm15GHFileImport.Checked ? branchCodes.EndsWith(",") ? branchCodes.Remove(branchCodes.Length - 1) : branchCodes : CompanyBranch.Code, referenceNos.EndsWith(",") ? referenceNos.Remove(referenceNos.Length - 1) : referenceNos, true);

        // Inner join on the trimmed, upper-cased database reference and branch against the file
        // line's upper-cased reference and its branch code as given. Income lines with no matching
        // database row produce no Branch entry.
        List<Branch> deducteeBranches =
            dtdeducteeidbasedonreference.AsEnumerable().Join(IncomeDetailList, db => new { ReferenceNo = db.Field<string>("REFERENCENO").Trim().ToUpper(), BranchCode = db.Field<string>("BRANCHCODE").Trim().ToUpper() },
                                                             add => new { ReferenceNo = add.CustomerID.ToString().ToUpper(), BranchCode = add.BranchCode },
                                                             (db, add) => new Branch { DeducteeID = db.Field<int>("DEDUCTEEID"), BranchCode = db.Field<string>("BRANCHCODE").Trim().ToUpper(), ReferenceNo = db.Field<string>("REFERENCENO").Trim().ToUpper() }).Distinct().ToList();
        referenceNos = null;

        string DeducteeIDs = string.Empty;

        foreach (Branch bridge in deducteeBranches)
        {
            // Deductee IDs 12 and 15 build "12,15,", and the trailing comma is then cut by the
            // Substring below.
            DeducteeIDs = DeducteeIDs + bridge.DeducteeID + ',';
        }

        if (!string.IsNullOrEmpty(DeducteeIDs))
            DeducteeIDs = DeducteeIDs.Substring(0, DeducteeIDs.Length - 1);

        string SectionName = string.Empty;

        // Every line's section is appended, duplicates included, so three lines in one section
        // give that name three times.
        foreach (Form15HIncome list in IncomeDetailList)
        {
            SectionName = SectionName + list.SectionName + ',';
        }

        if (!string.IsNullOrEmpty(SectionName))
            SectionName = SectionName.Substring(0, SectionName.Length - 1);

        #endregion
        // Falls back to quarter 1 when no quarter option is checked.
        int Quarter = rdbForm15GHQ1.Checked ? 1 : rdbForm15GHQ2.Checked ? 2 : rdbForm15GHQ3.Checked ? 3 : rdbForm15GHQ4.Checked ? 4 : 1;
        Form15GHImportFacade form15GHImportFacade = new Form15GHImportFacade();
        // The last argument selects the form type: 1 feeds the FORM15GINCOME list and 2 feeds the
        // FORM15HINCOME list.
        DataTable dtForm15G = form15GHImportFacade.GetDetailIDBasedonDeducteeID(DeducteeIDs, Quarter, 1);

        DataTable dtForm15H = form15GHImportFacade.GetDetailIDBasedonDeducteeID(DeducteeIDs, Quarter, 2);

        // A single lookup supplies section IDs and descriptions for both form types.
        DataTable dtSection = form15GHImportFacade.GetSectionIDBasedonSectionName(SectionName);

        // Three inner joins mean an income line is dropped if it has no deductee, no type 1 detail
        // row for the quarter, or no section with exactly the same name. A deductee with several
        // detail rows repeats the line once per row. The income and form IDs are set to 0, and
        // each row carries the detail ID, identification number, section and amount.
        var form15GIncomeList = IncomeDetailList.Join(deducteeBranches,
                                                     list => new { BranchCode = list.BranchCode.ToUpper(), ReferenceNo = list.CustomerID.Trim().ToUpper() },
                                                     add => new { BranchCode = add.BranchCode.ToUpper(), ReferenceNo = add.ReferenceNo.Trim().ToUpper() },
                                                     (list, add) => new { list, add })
                                                 .Join(dtForm15G.AsEnumerable(),
                                                       b => new { DeducteeID = b.add.DeducteeID },
                                                       detail => new { DeducteeID = detail.Field<int>("DEDUCTEEID") },
                                                       (b, detail) => new { b, detail })
                                                 .Join(dtSection.AsEnumerable(),
                                                       b => new { SectionName = b.b.list.SectionName },
                                                       Section => new { SectionName = Section.Field<string>("SECTIONNAME") },
                                                       (b, Section) => new
                                                       {
                                                           FORM15GIncomeID = 0,
                                                           FORM15GID = 0,
                                                           FORM15GDetailID = b.detail.Field<int>("DETAILID"),
                                                           IdentificationNo = b.b.list.IdentificationNo,
                                                           DESCRIPTION = Section.Field<string>("DESCRIPTION"),
                                                           SectionID = Section.Field<int>("SECTIONID"),
                                                           INCOMEAMT = b.b.list.AmtOfInc
                                                       }).ToList();

        // Same chain against the type 2 details. A line whose deductee has detail rows of both
        // types is inserted into both tables.
        var form15HIncomeList = IncomeDetailList.Join(deducteeBranches,
                                                      list => new { BranchCode = list.BranchCode.ToUpper(), ReferenceNo = list.CustomerID.Trim().ToUpper() },
                                                      add => new { BranchCode = add.BranchCode.ToUpper(), ReferenceNo = add.ReferenceNo.Trim().ToUpper() },
                                                      (list, add) => new { list, add })
                                                 .Join(dtForm15H.AsEnumerable(),
                                                       b => new { DeducteeID = b.add.DeducteeID },
                                                       detail => new { DeducteeID = detail.Field<int>("DEDUCTEEID") },
                                                       (b, detail) => new { b, detail })
                                                 .Join(dtSection.AsEnumerable(),
                                                       b => new { SectionName = b.b.list.SectionName },
                                                       Section => new { SectionName = Section.Field<string>("SECTIONNAME") },
                                                       (b, Section) => new
                                                       {
                                                           FORM15GIncomeID = 0,
                                                           FORM15GID = 0,
                                                           FORM15GDetailID = b.detail.Field<int>("DETAILID"),
                                                           IdentificationNo = b.b.list.IdentificationNo,
                                                           DESCRIPTION = Section.Field<string>("DESCRIPTION"),
                                                           SectionID = Section.Field<int>("SECTIONID"),
                                                           INCOMEAMT = b.b.list.AmtOfInc
                                                       }).ToList();

        // Only non-empty lists are sent, so a file that matches nothing of one type makes no
        // insert call for it.
        if (form15GIncomeList.Count() > 0)
        {
            if (!DB.BulkInsert(ToNullDataTable(form15GIncomeList), "FORM15GINCOME"))
                isSuccess = false;
        }

        if (form15HIncomeList.Count() > 0)
        {
            if (!DB.BulkInsert(ToNullDataTable(form15HIncomeList), "FORM15HINCOME"))
                isSuccess = false;
        }

        // These updates run for both types even when an insert failed or nothing was inserted, and
        // they are keyed on the date rather than on the deductees imported here.
        form15GHImportFacade.UpdateTotalNoOfForm(CreatedDateToStore, 1);
        form15GHImportFacade.UpdateTotalNoOfForm(CreatedDateToStore, 2);
        form15GHImportFacade.UpdateAmtToIncomeAmt(CreatedDateToStore, 1);
        form15GHImportFacade.UpdateAmtToIncomeAmt(CreatedDateToStore, 2);

        // True only when every insert that was attempted succeeded, or when none was needed.
        return isSuccess;
    }
    #endregion


}
