/*
 * Holds the import page's shared state: error and warning flags, counters, the selected month, the
 * quarter's date range, the branches and the salary details. It also has small helpers that turn a
 * default date into null and a deductee status into a deductee code. The nested
 * DeducteeImportContext numbers each parsed line and rebuilds report rows from PAN checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using LineDetail = DeducteeDetailRecord<string, string, string, string, string, string, string, string, string, string, string, string, string, int, int>;
using ExistingPanRefCheck = PanRefFilter<BranchPanRefPair<BranchRemainMatch<ExistingDetailPair<NamePanRowPair<NamePanBranchRecord<string, string, string>, System.Data.DataRow>, DeducteeDetailRecord<string, string, string, string, string, string, string, string, string, string, string, string, string, int, int>>, System.Data.DataRow>, System.Data.DataRow>, bool>;

/// <summary>
/// The state and helpers that the other parts of the page use.
/// </summary>
public partial class Customization_Import_F005 : BasePage
{
    private bool hasError = false;
    private bool HasWarningError = false;
    private bool HasCriticalError = false;
    private bool warnError = false;
    private bool hasChallan = false;
    private bool hasPanError = false;
    private bool isKB = false;
    private bool isCorp = false;
    private int count = 0;
    private int forCount = 0;
    private int monthId = 0;
    private string nullString = null;
    private int? nullNumber = null;
    private DateTime minQuarterDate;
    private DateTime maxQuarterDate;
    private List<CompanyBranch> branches;
    private DataTable branchTable;
    private List<ImportExportSalary> salaryDetails;
    private Hashtable excelProcesses;

    /// <summary>
    /// Common.DefaultDate marks a missing date, so it becomes null rather than being kept as a real
    /// date.
    /// </summary>
    private DateTime? GetDate(DateTime date)
    {
        return date == Common.DefaultDate ? (DateTime?)null : date;
    }

    /// <summary>
    /// Deductee code of a deductee status: 1 for a company, 2 for any other deductee.
    /// </summary>
    private int GetDeducteeStatusIDType(int deducteeStatus)
    {
        // Status 1 gives 1. Every other status, such as 0, 2 or 5, gives 2.
        return deducteeStatus == 1 ? 1 : 2;
    }

    /// <summary>
    /// Deductee code of the Form 15G/15H declarants of a branch: they are individuals, other than a company.
    /// </summary>
    private int GetDeducteeCode(string branchCode)
    {
        // The result is 2 for every branch code, because the fixed status 2 is passed to
        // GetDeducteeStatusIDType.
        return GetDeducteeStatusIDType(2);
    }

    private sealed partial class ChallanBuilder
    {
        public Customization_Import_F005 Page;
        public CompanyBranch branch;
        public int quarter;
        public string nullString;
        public DateTime? nullDate;
    }

    private sealed partial class DeducteeImportContext
    {
        public DeducteeLineRecord<int, string, string, string, string, string, string, string, string, string, string, string, string, string, int, int> ParseDeducteeLine(string line)
        {
            LineBuilder.LineCounter = LineCounter++;
            return LineBuilder.BuildDeducteeLine(line);
        }

        public LineDetail BuildDeducteeReportRow(ExistingPanRefCheck b)
        {
            LineDetail dist = b.MergeRow.BranchMatch.DetailMatch.dist;
            // Every field of the matched detail is copied unchanged except PAN, which becomes
            // "PANINVALID" when the check found it invalid.
            return new LineDetail(dist.BranchCode, dist.ReferenceNo, dist.Name, b.validPAN ? dist.Pan : "PANINVALID", dist.Address1, dist.Address2, dist.Address3, dist.Address4, dist.City, dist.StateCode, dist.PinCode, dist.EmploymentFrom, dist.EmploymentTo, dist.Gender, dist.IsSeniorCitizen);
        }
    }
}
