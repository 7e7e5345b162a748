/*
 * Imports parsed salary rows for the branches they belong to. Existing salary details for those
 * branches and deductees are deleted first. A single method then runs a fixed chain of steps:
 * update known employees, bulk-insert new deductees and their employee rows, update or insert
 * salary rows, add Chapter VI-A, section 16 and section 10 child rows, and finally renumber
 * serials and refresh TDS amounts. Later steps re-read database tables to pick up identifiers
 * created by earlier inserts, so the steps have to run in this order. Comma-joined branch and
 * deductee id strings built at the start are passed to the deletion, lookup and update calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using System.Security;
using System.Web;
using Ionic.Zip;
using Jalsano.Framework;
using Jalsano.Security;
using Jalsano.TDS.BusinessLayer;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer;
using Jalsano.TDS.DataLayer.DataObjects;
using Jalsano.TDS.DataObjects;
using Excel;
using Jalsano.Framework.Properties;
using Jalsano.Security.Cryptography;
using Jalsano.WebLicense;
using System.Messaging;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using Customization;




public partial class Customization_Import_F005 : BasePage, System.Web.SessionState.IRequiresSessionState
{
    
    /// <summary>
    /// Runs the import steps in order and stops at the first one that reports failure, returning
    /// true in that case. It returns false only when every checked step, including the final serial
    /// renumbering, reports success. Each element carries an employee part (branch, deductee id,
    /// PAN, serial and reference numbers) and a salaryDetails part with amounts and child detail
    /// lists. The code treats DeducteeID -1 as a new deductee to insert and any value above -1 as
    /// an existing one to update; other values take part in neither.
    /// </summary>
    private bool ImportSalaryDetails(List<ImportExportSalary> salaryDetails, bool DeleteAll)
    {
        // Failure flag returned to the caller: true means failure, so each facade or bulk-insert
        // result, which is true on success, is negated before being stored here.
        bool bError = false;
        //STEP 1: Delete Existing Salary Details
        try
        {
            DeleteAll = true;
            // This one variable holds each table the steps read back from the database, so each
            // step has to finish with it before the next lookup replaces it.
            DataTable dtEmployees = null;
            var connBranchs = salaryDetails.Select(sal => new { BranchID = sal.employee.BranchID }).ToList();
            // The list has one entry per salary row, duplicates included, and ends with a trailing
            // comma. For example, rows in branches 3, 3 and 5 give "3,3,5,". The same string is
            // passed to the later lookups and updates, so they all cover the same branches.
            string branchIDPassed = "";
            foreach (var b in connBranchs)
            {
                branchIDPassed += b.BranchID + ",";
            }

            var connDeds = salaryDetails.Select(sal => new { deducteeID = sal.employee.DeducteeID }).ToList();
            // Deductee ids are joined the same way, and new rows contribute -1. For example, a
            // batch with deductee 17 and one new person yields "17,-1,".
            string dedIDPassed = "";
            foreach (var d in connDeds)
            {
                dedIDPassed += d.deducteeID + ",";
            }
            // Salary details for the listed branches and deductees are deleted before anything is
            // written. A false result from the facade becomes a failure and ends the import before
            // any employee row changes.
            bError = !new ImportExportFacade().DeleteExistingSalaryDetailsDeducteeWise(0, DeleteAll, branchIDPassed, dedIDPassed);
            if (bError) return bError;


            //STEP 4: Update Employee Details

            var updateEmps = salaryDetails
                                .Where(sal => sal.employee.DeducteeID > -1)
                                .Select(sal => new
                {
                    DeducteeID = sal.employee.DeducteeID,
                    Designation = sal.employee.Designation,
                    Gender = (int)sal.employee.Gender,
                    SeniorCitizen = sal.employee.SeniorCitizen,
                    EmploymentFrom = sal.employee.EmploymentFrom,
                    EmploymentTo = sal.employee.EmploymentTo, 
                    Address1 = sal.employee.Address1,
                    Address2 = sal.employee.Address2,
                    Address3 = sal.employee.Address3,
                    Address4 = sal.employee.Address4,
                    Address5 = sal.employee.Address5,
                    StateID = sal.employee.StateID,
                    PinCode = sal.employee.PinCode,
                    PhoneNumber = sal.employee.PhoneNumber,
                    EmailAddress = sal.employee.EmailAddress
                }
                ).ToList();

            // Only rows with a deductee id above -1 are sent, carrying designation, gender as its
            // integer value, senior-citizen flag, employment dates and contact fields. The update
            // is skipped when there are no such rows, so a batch of only new people leaves bError
            // false here.
            if (updateEmps.Count > 0)
                bError = !new ImportExportFacade().UpdateEmployeeDetail(ToNullDataTable(updateEmps), 0, false, branchIDPassed);
            // Setting the list to null drops this method's reference to it before the larger
            // steps. The same pattern follows each later bulk step.
            updateEmps = null;
            if (bError) return bError;

            // STEP 5: PANReference generation to follow existing numbering
            panRef = "";
            // The branch-wide PAN reference value is read once, after panRef is cleared just
            // above. It is then passed to GetMaxPanReference for each new deductee that needs a
            // reference.
            var nextPanRef = new DeducteeFacade().GetMaxBranchidsPanReference(branchIDPassed);

            // New deductees are the rows with DeducteeID -1. Only a PAN exactly equal,
            // case-sensitively, to PANAPPLIED, PANINVALID or PANNOTAVBL gets a generated
            // reference; any other PAN gets an empty string. Because ToList runs the projection at
            // once, GetMaxPanReference is called once per such row, in list order. Status,
            // director type, designation position, branch location, appointment date and
            // state-occupied take the same fixed default or null for every inserted deductee.
            var addEmps = salaryDetails
            .Where(sal => sal.employee.DeducteeID == -1)
            .Select(sal => new
                {
                    DeducteeID = -1,
                    BranchID = sal.employee.BranchID,
                    Salutation = sal.employee.Salutation,
                    DeducteeName = sal.employee.DeducteeName,
                    PAN = sal.employee.PAN,
                    PANReference = (sal.employee.PAN == "PANAPPLIED" || sal.employee.PAN == "PANINVALID" || sal.employee.PAN == "PANNOTAVBL" ? GetMaxPanReference(nextPanRef) : ""),
                    Address1 = sal.employee.Address1,
                    Address2 = sal.employee.Address2,
                    Address3 = sal.employee.Address3,
                    Address4 = sal.employee.Address4,
                    Address5 = sal.employee.Address5,
                    StateID = sal.employee.StateID,
                    PinCode = sal.employee.PinCode,
                    SerialNumber = sal.employee.SerialNumber,
                    PhoneNumber = sal.employee.PhoneNumber,
                    EmailAddress = sal.employee.EmailAddress,
                    Status = 0,
                    DesignPosition = "",
                    BranchLocation = GetNullableInt(null),
                    AppointDate = GetNullableDate(null),
                    DirectorType = 0,
                    StateFullyOccupied = GetNullableInt(null)
                }
                ).ToList();

            // The DEDUCTEE bulk insert runs only when there are new rows. With none, bError keeps
            // its false value and the employee-row block below is skipped as well.
            if (addEmps.Count > 0)
                bError = !DB.BulkInsert(ToNullDataTable(addEmps), "DEDUCTEE");
            if (bError) return bError;


            //Insert Employee (Function Check)
            if (addEmps.Count > 0)
            {
                // Deductee rows are read back after the insert because the new DEDUCTEEID values
                // exist only in the database.
                dtEmployees = new ImportFVUFacade().GetDeducteeDetail(0, false, false, branchIDPassed);

                // Import rows are matched to database rows by branch, name, PAN and PAN reference,
                // each trimmed and upper-cased. A null reference on the import side is compared as
                // an empty string. The join is inner, so an import row with no matching database
                // row produces no employee row.
                var addEmployeeRows = salaryDetails
                    .Where(item => item.employee.DeducteeID == -1)
                    .Join(dtEmployees.AsEnumerable(),
                            sal => new { BranchID = sal.employee.BranchID.ToString(), Name = sal.employee.DeducteeName.Trim().ToUpper(), PAN = sal.employee.PAN.Trim().ToUpper(), PANReference = (sal.employee.PANReference == null ? "" : sal.employee.PANReference.Trim().ToUpper()) },
                            emp => new { BranchID = emp.Field<int>("BRANCHID").ToString(), Name = emp.Field<string>("NAME").Trim().ToUpper(), PAN = emp.Field<string>("PAN").Trim().ToUpper(), PANReference = emp.Field<string>("PANREFERENCE").Trim().ToUpper() },
                            (sal, emp) => new
                            {
                                SerialNumber = sal.employee.SerialNumber,
                                DesigPosition = -1,
                                DeducteeID = emp.Field<int>("DEDUCTEEID"),
                                Designation = sal.employee.Designation,
                                EmploymentFrom = sal.employee.EmploymentFrom,
                                EmploymentTo = sal.employee.EmploymentTo,
                                Gender = (int)sal.employee.Gender,
                                SeniorCitizen = sal.employee.SeniorCitizen
                            }
                    ).ToList();

                // When the strict match finds fewer rows than were inserted, the list is rebuilt
                // from a looser match on name and PAN alone, ignoring branch and PAN reference.
                // With this key, a name and PAN present in several branches yields one row per
                // matching deductee. Rows that already matched strictly are matched again, so the
                // rebuilt list replaces the first one rather than adding to it.
                if (addEmployeeRows.Count < addEmps.Count)
                {
                    addEmployeeRows =
                            salaryDetails
                            .Where(item => item.employee.DeducteeID == -1)
                        .Join(dtEmployees.AsEnumerable(),
                                sal => new { Name = sal.employee.DeducteeName.Trim().ToUpper(), PAN = sal.employee.PAN.Trim().ToUpper() },
                                emp => new { Name = emp.Field<string>("NAME").Trim().ToUpper(), PAN = emp.Field<string>("PAN").Trim().ToUpper() },
                                (sal, emp) => new
                                {
                                    SerialNumber = sal.employee.SerialNumber,
                                    DesigPosition = -1,
                                    DeducteeID = emp.Field<int>("DEDUCTEEID"),
                                    Designation = sal.employee.Designation,
                                    EmploymentFrom = sal.employee.EmploymentFrom,
                                    EmploymentTo = sal.employee.EmploymentTo,
                                    Gender = (int)sal.employee.Gender,
                                    SeniorCitizen = sal.employee.SeniorCitizen
                                }
                            ).ToList();
                }

                // Each EMPLOYEE row links a new deductee id to the import's serial number,
                // designation, employment dates, gender and senior-citizen flag, with position
                // fixed at -1. This insert runs whenever new deductees were added, even if the
                // join produced no rows.
                bError = !DB.BulkInsert(ToNullDataTable(addEmployeeRows), "EMPLOYEE");
                addEmps = null; addEmployeeRows = null; dtEmployees = null;
                if (bError) return bError;
            }


            // STEP 6: Update Salary Details
            dtEmployees = new ImportExportFacade().GetSalaryDetailsForImport(0, branchIDPassed);
            // Both sequences are deferred and are enumerated during the joins below, not here.
            // existingReferenceNos is bound through AsEnumerable to the table read just above, so
            // later reassignments of dtEmployees do not change it. On the import side the
            // reference is the serial number as text: for example, serial 12 becomes "12".
            var importReferenceNos = salaryDetails.Select(sal => new ImportSalary { SerialNo = sal.employee.SerialNumber, ReferenceNo = sal.employee.SerialNumber.ToString() });
            var existingReferenceNos = dtEmployees.AsEnumerable().Select(tbl => new ImportSalary { ReferenceNo = tbl.Field<string>("REFERENCENO") });
            // Intersect and Except split the imports into those whose reference already exists and
            // those that do not. New ImportSalary objects are created on every enumeration, so
            // which ones count as equal is decided by ImportSalary's Equals and GetHashCode.
            var refsToUpdate = importReferenceNos.Intersect(existingReferenceNos);
            var refsToInsert = importReferenceNos.Except(existingReferenceNos);

            // An existing salary row is updated when its REFERENCENO equals the import serial
            // number text and its BRANCHID equals the import branch. The first join filters the
            // imports to refsToUpdate; the second fetches SALARYDETAILID and DEDUCTEEID from the
            // table. Each property here becomes part of the data handed through ToNullDataTable to
            // UpdateSalaryDetail, so adding, removing or reordering properties changes what the
            // update receives.
            var updateSalaries = salaryDetails.Join(refsToUpdate,
                sal => new { LinkSerialNo = sal.employee.SerialNumber.ToString() },
                corr => new { LinkSerialNo = corr.ReferenceNo.ToString() },
                (sal, corr) => new { sal, corr })
            .Join(dtEmployees.AsEnumerable(),
                b => new { LinkSerialNo = b.sal.employee.SerialNumber.ToString(), BranchID = b.sal.employee.BranchID },
                ded => new { LinkSerialNo = ded.Field<string>("REFERENCENO"), BranchID = ded.Field<int>("BRANCHID") },
                (b, ded) => new {
                    SalaryDetailID = ded.Field<int>("SALARYDETAILID"), DeducteeID = ded.Field<int>("DEDUCTEEID"), BranchID = b.sal.employee.BranchID,
                    BasicSalary = b.sal.salaryDetails.BasicSalary,TaxableAllowance = b.sal.salaryDetails.TaxableAllowance,PerkWhereAccIsUnfurnished = b.sal.salaryDetails.PerkWhereAccIsUnfurnished,PerkFurnishedValue = b.sal.salaryDetails.PerkFurnishedValue,CostOfFurniture = b.sal.salaryDetails.CostOfFurniture,FurnitureRentals = b.sal.salaryDetails.FurnitureRentals,PerquisiteValueOfFurniture = b.sal.salaryDetails.PerquisiteValueOfFurniture,PerkFurnishedTotal = b.sal.salaryDetails.PerkFurnishedTotal,RentPaidByEmployee = b.sal.salaryDetails.RentPaidByEmployee,ValueOfPerquisites = b.sal.salaryDetails.ValueOfPerquisites,Conveyance = b.sal.salaryDetails.Conveyance,Remuneration = b.sal.salaryDetails.Remuneration,TaxableLTC = b.sal.salaryDetails.TaxableLTC,OtherBenefits = b.sal.salaryDetails.OtherBenefits,PFInExcessOf12Perc = b.sal.salaryDetails.PFInExcessOf12Perc,ExcessInterestCredited = b.sal.salaryDetails.ExcessInterestCredited,TaxablePerquisites = b.sal.salaryDetails.TaxablePerquisites,TaxablePerquisites2 = b.sal.salaryDetails.TaxablePerquisites,ExemptedAllowances = b.sal.salaryDetails.ExemptedAllowances,GrossSalary = b.sal.salaryDetails.GrossSalary,DeductionUnderSection16 = b.sal.salaryDetails.DeductionUnderSection16,IncomeFromSalaries = b.sal.salaryDetails.IncomeFromSalaries,IsOtherIncomeDetailsOpted = b.sal.salaryDetails.IsOtherIncomeDetailsOpted,SalaryFromPrevEmployment = b.sal.salaryDetails.SalaryFromPrevEmployment,IncomeFromHouseProperty = b.sal.salaryDetails.IncomeFromHouseProperty,IncomeFromBusiness = b.sal.salaryDetails.IncomeFromBusiness,CapitalGains = b.sal.salaryDetails.CapitalGains,IncomeFormOtherSources = b.sal.salaryDetails.IncomeFormOtherSources,OtherIncome = b.sal.salaryDetails.OtherIncome,GrossTotalIncome = b.sal.salaryDetails.GrossTotalIncome,TotalDedUnderChapter6A = b.sal.salaryDetails.TotalDedUnderChapter6A,TotalTaxableIncome = b.sal.salaryDetails.TotalTaxableIncome,TaxOnTotalIncome = b.sal.salaryDetails.TaxOnTotalIncome,Surcharge = b.sal.salaryDetails.Surcharge,EducationCess = b.sal.salaryDetails.EducationCess,TotalITPayable = b.sal.salaryDetails.TotalITPayable,ReliefUnderSection89 = b.sal.salaryDetails.ReliefUnderSection89,NetTaxPayable = b.sal.salaryDetails.NetTaxPayable,IncomeTaxDeducted = b.sal.salaryDetails.IncomeTaxDeducted,SurchargeDeducted = b.sal.salaryDetails.SurchargeDeducted,EducationCessDeducted = b.sal.salaryDetails.EducationCessDeducted,PrevEmpIncomeTax = b.sal.salaryDetails.PrevEmpIncomeTax,PrevEmpSurcharge = b.sal.salaryDetails.PrevEmpSurcharge,PrevEmpCess = b.sal.salaryDetails.PrevEmpCess,ManualIncomeTax = b.sal.salaryDetails.ManualIncomeTax,ManualSurcharge = b.sal.salaryDetails.ManualSurcharge,ManualCess = b.sal.salaryDetails.ManualCess,TotalTDS = b.sal.salaryDetails.TotalTDS,TaxPayable = b.sal.salaryDetails.TaxPayable,AssessmentYearID = GetNullableInt(null),CreditUS87A = b.sal.salaryDetails.CreditUS87A,Remittanceck5Add = GetNullableInt(null),Exempted10Allow = GetNullableInt(null),PANLL1 = b.sal.salaryDetails.PANLL1,NameLL1 = b.sal.salaryDetails.NameLL1,PANLL2 = b.sal.salaryDetails.PANLL2,NameLL2 = b.sal.salaryDetails.NameLL2,PANLL3 = b.sal.salaryDetails.PANLL3,NameLL3 = b.sal.salaryDetails.NameLL3,PANLL4 = b.sal.salaryDetails.PANLL4,NameLL4 = b.sal.salaryDetails.NameLL4,Remittances = GetNullableInt(null),TotalLL = GetNullableInt(null),PANLend1 = b.sal.salaryDetails.PANLend1,NameLend1 = b.sal.salaryDetails.NameLend1,PANLend2 = b.sal.salaryDetails.PANLend2,NameLend2 = b.sal.salaryDetails.NameLend2,PANLend3 = b.sal.salaryDetails.PANLend3,NameLend3 = b.sal.salaryDetails.NameLend3,PANLend4 = b.sal.salaryDetails.PANLend4,NameLend4 = b.sal.salaryDetails.NameLend4,Total80G = GetNullableInt(null),SAFName = b.sal.salaryDetails.SAFName,SAFFromDate = (Common.ConvertToDateTime(b.sal.salaryDetails.SAFFromDate) == Common.DefaultDate ? (GetNullableDate(null)) : GetNullableDate(Convert.ToDateTime(b.sal.salaryDetails.SAFFromDate))),SAFToDate = (Common.ConvertToDateTime(b.sal.salaryDetails.SAFToDate) == Common.DefaultDate ? (GetNullableDate(null)) : GetNullableDate(Convert.ToDateTime(b.sal.salaryDetails.SAFToDate))),AmtRePaid = (b.sal.salaryDetails.AmtRePaid == 0 ? GetNullableDouble(null) : b.sal.salaryDetails.AmtRePaid),SAFTaxRate = (b.sal.salaryDetails.SAFTaxRate == 0 ? GetNullableDouble(null) : b.sal.salaryDetails.SAFTaxRate),SAFTaxDeducted = (b.sal.salaryDetails.SAFTaxDeducted == 0 ? GetNullableDouble(null) : b.sal.salaryDetails.SAFTaxDeducted)
                }
                ).ToList();


                // In the projection above, TaxablePerquisites fills both TaxablePerquisites and
                // TaxablePerquisites2, and several totals and ids are always null. SAF dates equal
                // to Common.DefaultDate become null dates, and a zero repaid amount, rate or
                // deducted tax becomes a null double: an AmtRePaid of 0 is sent as null, while
                // 1500 stays 1500. The update call runs only when at least one row matched.
                if(updateSalaries.Count > 0)
                    bError = !new ImportExportFacade().UpdateSalaryDetail(ToNullDataTable(updateSalaries), 0, branchIDPassed);
                updateSalaries = null;
                dtEmployees = null;
                refsToUpdate = null;
                // A failed update ends the import before any new salary row is inserted.
                if (bError) return bError;

            //Insert Salary dtaa
            dtEmployees = new ImportFVUFacade().GetDeducteeDetail(0, false, true, branchIDPassed);

            // New salary rows are the refsToInsert imports whose serial number text and branch
            // match a deductee row. SalaryDetailID is -1 for every row. The remaining fields
            // follow the update projection's sequence and null rules, including the repeated
            // TaxablePerquisites and the SAF conversions, so both projections stay in step only if
            // edited together.
            var addSalaries = salaryDetails.Join(refsToInsert,
                sal => new { LinkSerialNo = sal.employee.SerialNumber.ToString() }, 
                corr => new { LinkSerialNo = corr.ReferenceNo.ToString() },
                (sal, corr) => new { sal, corr })
            .Join(dtEmployees.AsEnumerable(),
                    b => new { LinkSerialNo = b.sal.employee.SerialNumber.ToString(), BranchID = b.sal.employee.BranchID },
                    ded => new { LinkSerialNo = ded.Field<string>("REFERENCENO"), BranchID = ded.Field<int>("BRANCHID") },
                        (b, ded) => new
                        {
                            SalaryDetailID = -1, deducteeID = ded.Field<int>("DEDUCTEEID"), b.sal.employee.BranchID, b.sal.salaryDetails.BasicSalary, b.sal.salaryDetails.TaxableAllowance,
                            b.sal.salaryDetails.PerkWhereAccIsUnfurnished,b.sal.salaryDetails.PerkFurnishedValue,b.sal.salaryDetails.CostOfFurniture,b.sal.salaryDetails.FurnitureRentals,b.sal.salaryDetails.PerquisiteValueOfFurniture,b.sal.salaryDetails.PerkFurnishedTotal,b.sal.salaryDetails.RentPaidByEmployee,b.sal.salaryDetails.ValueOfPerquisites,b.sal.salaryDetails.Conveyance,b.sal.salaryDetails.Remuneration,b.sal.salaryDetails.TaxableLTC,b.sal.salaryDetails.OtherBenefits,b.sal.salaryDetails.PFInExcessOf12Perc,b.sal.salaryDetails.ExcessInterestCredited,b.sal.salaryDetails.TaxablePerquisites,TaxablePerquisites2 = b.sal.salaryDetails.TaxablePerquisites,b.sal.salaryDetails.ExemptedAllowances,b.sal.salaryDetails.GrossSalary,b.sal.salaryDetails.DeductionUnderSection16,b.sal.salaryDetails.IncomeFromSalaries,b.sal.salaryDetails.IsOtherIncomeDetailsOpted,b.sal.salaryDetails.SalaryFromPrevEmployment,b.sal.salaryDetails.IncomeFromHouseProperty,b.sal.salaryDetails.IncomeFromBusiness,b.sal.salaryDetails.CapitalGains,b.sal.salaryDetails.IncomeFormOtherSources,b.sal.salaryDetails.OtherIncome,b.sal.salaryDetails.GrossTotalIncome,b.sal.salaryDetails.TotalDedUnderChapter6A,b.sal.salaryDetails.TotalTaxableIncome,b.sal.salaryDetails.TaxOnTotalIncome,b.sal.salaryDetails.Surcharge,b.sal.salaryDetails.EducationCess,b.sal.salaryDetails.TotalITPayable,b.sal.salaryDetails.ReliefUnderSection89,b.sal.salaryDetails.NetTaxPayable,b.sal.salaryDetails.IncomeTaxDeducted,b.sal.salaryDetails.SurchargeDeducted,b.sal.salaryDetails.EducationCessDeducted,b.sal.salaryDetails.PrevEmpIncomeTax,b.sal.salaryDetails.PrevEmpSurcharge,b.sal.salaryDetails.PrevEmpCess,b.sal.salaryDetails.ManualIncomeTax,b.sal.salaryDetails.ManualSurcharge,b.sal.salaryDetails.ManualCess,b.sal.salaryDetails.TotalTDS,b.sal.salaryDetails.TaxPayable,AssessmentYearID = GetNullableInt(null),b.sal.salaryDetails.CreditUS87A,Remittanceck5Add = GetNullableInt(null),Exempted10Allow = GetNullableInt(null),b.sal.salaryDetails.PANLL1,b.sal.salaryDetails.NameLL1,b.sal.salaryDetails.PANLL2,b.sal.salaryDetails.NameLL2,b.sal.salaryDetails.PANLL3,b.sal.salaryDetails.NameLL3,b.sal.salaryDetails.PANLL4,b.sal.salaryDetails.NameLL4,Remittances = GetNullableInt(null),TotalLL = GetNullableInt(null),b.sal.salaryDetails.PANLend1,b.sal.salaryDetails.NameLend1,b.sal.salaryDetails.PANLend2,b.sal.salaryDetails.NameLend2,b.sal.salaryDetails.PANLend3,b.sal.salaryDetails.NameLend3,b.sal.salaryDetails.PANLend4,b.sal.salaryDetails.NameLend4,Total80G = GetNullableInt(null),b.sal.salaryDetails.SAFName, SAFFromDate = (Common.ConvertToDateTime(b.sal.salaryDetails.SAFFromDate) == Common.DefaultDate ? (GetNullableDate(null)) : GetNullableDate(Convert.ToDateTime(b.sal.salaryDetails.SAFFromDate))),SAFToDate = (Common.ConvertToDateTime(b.sal.salaryDetails.SAFToDate) == Common.DefaultDate ? (GetNullableDate(null)) : GetNullableDate(Convert.ToDateTime(b.sal.salaryDetails.SAFToDate))),AmtRePaid = (b.sal.salaryDetails.AmtRePaid == 0 ? GetNullableDouble(null) : b.sal.salaryDetails.AmtRePaid),SAFTaxRate = (b.sal.salaryDetails.SAFTaxRate == 0 ? GetNullableDouble(null) : b.sal.salaryDetails.SAFTaxRate),SAFTaxDeducted= (b.sal.salaryDetails.SAFTaxDeducted == 0 ? GetNullableDouble(null) : b.sal.salaryDetails.SAFTaxDeducted)
                        })
                .ToList();

                // The SALARYDETAIL insert runs even when addSalaries is empty, and its result is
                // negated into bError like the others.
                bError = !DB.BulkInsert(ToNullDataTable(addSalaries), "SALARYDETAIL");
                addSalaries = null;
                dtEmployees = null;
                refsToInsert = null;
                if (bError) return bError;


            // STEP 7: Insert Chapter VIA Details
            dtEmployees = new ImportExportFacade().GetSalaryDetailsForImport(0, branchIDPassed);

            // Salary rows are read again just above so that rows inserted a moment ago have their
            // SALARYDETAILID. That same table serves the Chapter VI-A, section 16 and section 10
            // steps.
            List<ImportChapterVIA> dataToAdd = new List<ImportChapterVIA>();
            // Each Chapter VI-A entry of each import becomes a flat record tagged with the
            // employee's serial number, reference number and branch.
            foreach (var sal in salaryDetails)
            {
                foreach (var cha in sal.salaryDetails.ChapterVIADetails)
                {
                    dataToAdd.Add(new ImportChapterVIA
                    {
                        SerialNo = sal.employee.SerialNumber,
                        ReferenceNo = sal.employee.ReferenceNumber,
                        BranchID = sal.employee.BranchID,
                        SalarySectionID = cha.SalarySectionID,
                        GrossAmount = cha.GrossAmount,
                        QualifyingAmount = cha.QualifyingAmount,
                        DeductibleAmount = cha.DeductibleAmount
                    });
                }
            }

            // Entries with a GrossAmount of zero or less are dropped. Matching uses the employee's
            // ReferenceNumber as text, not SerialNumber, together with the branch. An entry whose
            // salary row is not found is left out by the inner join. SalaryDetailID is written as
            // -1 and the matched id goes in SalaryDetailID2.
            var addVIADetails = dataToAdd
                .Where(item => item.GrossAmount > 0)
                .Join(dtEmployees.AsEnumerable(),
                        via => new { SerialNo = via.ReferenceNo.ToString(), BranchID = via.BranchID },
                        tbl => new { SerialNo = tbl.Field<string>("REFERENCENO"), BranchID = tbl.Field<int>("BranchID") },
                    (via, tbl) => new { SalaryDetailID = -1, SalaryDetailID2 = tbl.Field<int>("SALARYDETAILID"), via.SalarySectionID, via.GrossAmount, via.QualifyingAmount, via.DeductibleAmount }
                )
                .ToList();

            // The bulk insert is called even for an empty list. A failure here ends the import
            // before any section 16 rows are added.
            bError = !DB.BulkInsert(ToNullDataTable(addVIADetails), "CHAPTERVIADETAIL"); 
            addVIADetails = null;
            dataToAdd = null;
            if (bError) return bError;


            // STEP 8: Insert Section 16 Deductions
            List<ImportSection16> dataToAdd16 = new List<ImportSection16>();
            // Section 16 entries are flattened per employee in the same way as the Chapter VI-A
            // ones, carrying only the section id and amount.
            foreach (var sal in salaryDetails)
            {                
                foreach (var sec16 in sal.salaryDetails.Section16Details)
                {
                    dataToAdd16.Add(new ImportSection16
                    {
                       BranchID = sal.employee.BranchID,
                       SalarySectionID = sec16.SalarySectionID,
                       SerialNo = sal.employee.SerialNumber,
                       ReferenceNumber = sal.employee.ReferenceNumber,
                       Amount = sec16.Amount
                    });
                }
            }

            // Only amounts above zero are kept. Each is joined to its salary row through reference
            // number text and branch, using the table read before the Chapter VI-A step.
            var addSec16Details = dataToAdd16
                .Where(item => item.Amount > 0)
                .Join(dtEmployees.AsEnumerable(),
                        sec16 => new { SerialNo = sec16.ReferenceNumber.ToString(), BranchID = sec16.BranchID },
                        tbl => new { SerialNo = tbl.Field<string>("REFERENCENO"), BranchID = tbl.Field<int>("BranchID") },
                    (sec16, tbl) => new { SalaryDetailID = -1, SalaryDetailID2 = tbl.Field<int>("SALARYDETAILID"), sec16.SalarySectionID, sec16.Amount }
                )
                .ToList();

            // The section 16 insert runs even for an empty list. Its failure ends the import
            // before section 10 rows are written.
            bError = !DB.BulkInsert(ToNullDataTable(addSec16Details), "SECTION16DETAIL");
            if (bError) return bError;



            // STEP 9: Insert Section 10 Deductions
            List<ImportSection10> dataToAdd10 = new List<ImportSection10>();
            // Section 10 entries follow the same flattening, and also carry the entry's Remarks
            // text.
            foreach (var sal in salaryDetails)
            {
                foreach (var sec10 in sal.salaryDetails.Section10Details)
                {
                    dataToAdd10.Add(new ImportSection10 {
                        BranchID = sal.employee.BranchID,
                        SalarySectionID = sec10.SalarySectionID,
                        SerialNo = sal.employee.SerialNumber,
                        ReferenceNumber = sal.employee.ReferenceNumber,
                        Amount = sec10.Amount,
                        Remarks = sec10.Remarks
                    });
                }
            }

            // As with section 16, only positive amounts are kept, and rows whose reference and
            // branch find no salary row are dropped by the inner join.
            var addSec10Details = dataToAdd10
                .Where(item => item.Amount > 0)
                .Join(dtEmployees.AsEnumerable(),
                        sec10 => new { SerialNo = sec10.ReferenceNumber.ToString(), BranchID = sec10.BranchID },
                        tbl => new { SerialNo = tbl.Field<string>("REFERENCENO"), BranchID = tbl.Field<int>("BranchID") },
                    (sec10, tbl) => new { SalaryDetailID = -1, SalaryDetailID2 = tbl.Field<int>("SALARYDETAILID"), sec10.SalarySectionID, sec10.Amount, sec10.Remarks }
                )
                .ToList();

            // A failure here returns before serial renumbering and the TDS update run.
            bError = !DB.BulkInsert(ToNullDataTable(addSec10Details), "SECTION10DETAIL");
            if (bError) return bError;


            // STEP 10: Update Serial no from 1 to n according to BranchID
            string ERROR = new ImportExportFacade().UpdateEmpSerialNoBranchwise();


            //CALL FUNCTION TO UPDATE TDS AMOUNT
            new F007_ImportFacade().UpdateTDSAmount();

            // Serial renumbering runs first, and UpdateTDSAmount runs after it whatever that
            // returned. Only the renumbering result, a string converted by
            // Common.ConvertToBoolean, decides the flag; no result from UpdateTDSAmount is
            // checked.
            bError = Common.ConvertToBoolean(ERROR);


            // References to the remaining lists and the table are dropped before returning.
            addSec16Details = null; dataToAdd16 = null; addSec10Details = null; dataToAdd10 = null; dtEmployees = null;

            // If renumbering reported failure, true is returned here; otherwise control falls
            // through and false is returned below.
            if (bError) return bError;
        }
        catch (Exception ex)
        {
            // Any exception from any step lands here. Its stack trace is shown through
            // ShowAlertMessage and the import reports failure. This handler does not undo writes
            // completed by earlier steps.
            ShowAlertMessage(ex.StackTrace.ToString());
            bError = true;
        }
        // Reached with false when every checked step succeeded, or with true after the catch
        // block.
        return bError;
    }
}
