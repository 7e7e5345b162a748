using System;
using System.Collections.Generic;
using Jalsano.Framework;

namespace Jalsano.TDS.BusinessObjects
{
    /// <summary>
    /// An employee's row of the salary workbook: the employee and the salary details.
    /// </summary>
    public class ImportExportSalary
    {
        public ImportEmployee employee { get; set; }
        public SalaryDetails salaryDetails { get; set; }
    }

    public class ImportEmployee
    {
        public int RowNo { get; set; }
        public int DeducteeID { get; set; }
        public int BranchID { get; set; }
        public int SerialNumber { get; set; }
        public string ReferenceNumber { get; set; }
        public Salutation Salutation { get; set; }
        public string TitleExport { get; set; }
        public string DeducteeName { get; set; }
        public string PAN { get; set; }
        public string PANReference { get; set; }
        public string Designation { get; set; }
        public Gender Gender { get; set; }
        public string GenderExport { get; set; }
        public int SeniorCitizen { get; set; }
        public string SeniorCitizenExport { get; set; }
        public DateTime? EmploymentFrom { get; set; }
        public DateTime? EmploymentTo { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Address4 { get; set; }
        public string Address5 { get; set; }
        public string StateName { get; set; }
        public int StateID { get; set; }
        public string PinCode { get; set; }
        public string PhoneNumber { get; set; }
        public string EmailAddress { get; set; }
    }

    /// <summary>
    /// An employee already in the master.
    /// </summary>
    public class Employee
    {
        public int DeducteeID { get; set; }
        public int BranchID { get; set; }
        public int SerialNumber { get; set; }
        public string ReferenceNumber { get; set; }
        public string DeducteeName { get; set; }
        public string PAN { get; set; }
    }

    public class Deduction
    {
        public double TaxDeducted { get; set; }
    }

    public class State
    {
        public int StateID { get; set; }
        public string StateName { get; set; }
    }

    public class SalarySection
    {
        public int SectionID { get; set; }
        public string SectionName { get; set; }
    }

    public class ChapterVIADetails
    {
        public int SalarySectionID { get; set; }
        public string SalarySectionName { get; set; }
        public double GrossAmount { get; set; }
        public double QualifyingAmount { get; set; }
        public double DeductibleAmount { get; set; }
    }

    public class Section16Details
    {
        public int SalarySectionID { get; set; }
        public double Amount { get; set; }
    }

    public class Section10Details
    {
        public int SalarySectionID { get; set; }
        public string SalarySectionName { get; set; }
        public double Amount { get; set; }
        public string Remarks { get; set; }
    }

    public class SalaryDetails
    {
        public int SalaryDetailID { get; set; }
        public int BranchID { get; set; }
        public double BasicSalary { get; set; }
        public double TaxableAllowance { get; set; }
        public double PerkWhereAccIsUnfurnished { get; set; }
        public double PerkFurnishedValue { get; set; }
        public double CostOfFurniture { get; set; }
        public double FurnitureRentals { get; set; }
        public double PerquisiteValueOfFurniture { get; set; }
        public double PerkFurnishedTotal { get; set; }
        public double RentPaidByEmployee { get; set; }
        public double ValueOfPerquisites { get; set; }
        public double Conveyance { get; set; }
        public double Remuneration { get; set; }
        public double TaxableLTC { get; set; }
        public double OtherBenefits { get; set; }
        public double PFInExcessOf12Perc { get; set; }
        public double ExcessInterestCredited { get; set; }
        public double TotalValueOfPerquisite { get; set; }
        public double TaxablePerquisites { get; set; }
        public double ExemptedAllowances { get; set; }
        public double GrossSalary { get; set; }
        public double DeductionUnderSection16 { get; set; }
        public double IncomeFromSalaries { get; set; }
        public bool IsOtherIncomeDetailsOpted { get; set; }
        public double SalaryFromPrevEmployment { get; set; }
        public double IncomeFromHouseProperty { get; set; }
        public double IncomeFromBusiness { get; set; }
        public double CapitalGains { get; set; }
        public double IncomeFormOtherSources { get; set; }
        public double OtherIncome { get; set; }
        public double GrossTotalIncome { get; set; }
        public double TotalDedUnderChapter6A { get; set; }
        public double TotalTaxableIncome { get; set; }
        public double TaxOnTotalIncome { get; set; }
        public double CreditUS87A { get; set; }
        public double Surcharge { get; set; }
        public double EducationCess { get; set; }
        public double TotalITPayable { get; set; }
        public double ReliefUnderSection89 { get; set; }
        public double NetTaxPayable { get; set; }
        public double IncomeTaxDeducted { get; set; }
        public double SurchargeDeducted { get; set; }
        public double EducationCessDeducted { get; set; }
        public double PrevEmpIncomeTax { get; set; }
        public double PrevEmpSurcharge { get; set; }
        public double PrevEmpCess { get; set; }
        public double ManualIncomeTax { get; set; }
        public double ManualSurcharge { get; set; }
        public double ManualCess { get; set; }
        public double TotalTDS { get; set; }
        public double TaxPayable { get; set; }
        public string PANLL1 { get; set; }
        public string NameLL1 { get; set; }
        public string PANLL2 { get; set; }
        public string NameLL2 { get; set; }
        public string PANLL3 { get; set; }
        public string NameLL3 { get; set; }
        public string PANLL4 { get; set; }
        public string NameLL4 { get; set; }
        public string PANLend1 { get; set; }
        public string NameLend1 { get; set; }
        public string PANLend2 { get; set; }
        public string NameLend2 { get; set; }
        public string PANLend3 { get; set; }
        public string NameLend3 { get; set; }
        public string PANLend4 { get; set; }
        public string NameLend4 { get; set; }
        public string SAFName { get; set; }
        public string SAFFromDate { get; set; }
        public string SAFToDate { get; set; }
        public double AmtRePaid { get; set; }
        public double SAFTaxRate { get; set; }
        public double SAFTaxDeducted { get; set; }
        public List<ChapterVIADetails> ChapterVIADetails { get; set; }
        public List<Section16Details> Section16Details { get; set; }
        public List<Section10Details> Section10Details { get; set; }
    }

    /// <summary>
    /// Column names of the salary bulk import workbook, in column order.
    /// </summary>
    public static class SalaryDetailBulkColumnList
    {
        public static readonly string[] ColumnNames = new string[0];
    }
}
