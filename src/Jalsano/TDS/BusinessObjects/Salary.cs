/*
 * Data carriers for the salary bulk workbook. ImportExportSalary pairs one employee with that
 * employee's salary figures. ImportEmployee keeps typed values, but also offers text views of the
 * salutation, gender and senior-citizen code that turn them into workbook words and back; unknown
 * text falls back to a default rather than failing. SalaryDetails holds the computed salary and
 * tax figures, the landlord, lender and superannuation entries, and lists of section 10, section
 * 16 and Chapter VI-A rows. SalaryDetailBulkColumnList builds the ordered workbook header once,
 * when the type is first used.
 */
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
        /// <summary>
        /// The properties are lower-case, and either can be null until assigned.
        /// </summary>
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
        public string DeducteeName { get; set; }
        public string PAN { get; set; }
        public string PANReference { get; set; }
        public string Designation { get; set; }
        public Gender Gender { get; set; }
        public int SeniorCitizen { get; set; }
        /// <summary>
        /// Nullable, so an employment period without a start or end date stays null rather than
        /// becoming DateTime.MinValue.
        /// </summary>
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

        // The same values as the workbook writes them: the salutation ("Mr."), the gender ("Female") and whether a
        // senior citizen ("Senior Citizen", "Very Senior Citizen"; anything else is not one).
        public string TitleExport
        {
            // Salutation.None writes an empty cell. Any other value writes its enum name followed
            // by a dot, so Mr becomes "Mr.".
            get { return Salutation == Salutation.None ? string.Empty : Salutation + "."; }
            // Null becomes empty, then surrounding spaces and all trailing dots are removed, and
            // the name is parsed ignoring case; for example " mr. " gives Mr. Enum.TryParse also
            // accepts numeric text, so IsDefined rejects numbers that name no member. Anything
            // unparsed or undefined becomes None.
            set { Salutation salutation; Salutation = Enum.TryParse((value ?? string.Empty).Trim().TrimEnd('.'), true, out salutation) && Enum.IsDefined(typeof(Salutation), salutation) ? salutation : Salutation.None; }
        }

        public string GenderExport
        {
            // An enum value that names no member is written as its number.
            get { return Gender.ToString(); }
            // Parsing ignores case and surrounding spaces. Empty, unknown or undefined text
            // becomes Gender.Male, not an error.
            set { Gender gender; Gender = Enum.TryParse((value ?? string.Empty).Trim(), true, out gender) && Enum.IsDefined(typeof(Gender), gender) ? gender : Gender.Male; }
        }

        public string SeniorCitizenExport
        {
            // Only 1 and 2 have names; 0 and any other number are written as "No".
            get { return SeniorCitizen == 2 ? "Very Senior Citizen" : SeniorCitizen == 1 ? "Senior Citizen" : "No"; }
            // The match is exact and case-sensitive with no trimming, so "senior citizen" or
            // "Senior Citizen " becomes 0. "No" also reads back as 0, so the getter's three words
            // round-trip.
            set { SeniorCitizen = value == "Very Senior Citizen" ? 2 : value == "Senior Citizen" ? 1 : 0; }
        }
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
        /// <summary>
        /// Four landlord pairs and four lender pairs, matching the four "Landlord PAN/Name" and
        /// four "Lender PAN/Name" column pairs of the workbook.
        /// </summary>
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
        /// <summary>
        /// The superannuation contribution dates are kept as text, not as DateTime.
        /// </summary>
        public string SAFFromDate { get; set; }
        public string SAFToDate { get; set; }
        public double AmtRePaid { get; set; }
        public double SAFTaxRate { get; set; }
        public double SAFTaxDeducted { get; set; }
        /// <summary>
        /// These lists are not created by any constructor, so they stay null until a caller assigns
        /// them.
        /// </summary>
        public List<ChapterVIADetails> ChapterVIADetails { get; set; }
        public List<Section16Details> Section16Details { get; set; }
        public List<Section10Details> Section10Details { get; set; }
    }

    /// <summary>
    /// Column names of the salary bulk import workbook, in column order, by the column numbers that the checks of
    /// ImportSalaryDetails give them: the five other incomes of section 89(1) (88 to 92) and "Others" (93) are the
    /// two forms of the other income, one of which a workbook has.
    /// </summary>
    public static class SalaryDetailBulkColumnList
    {
        /// <summary>
        /// Built once during type initialisation and shared by every reader.
        /// </summary>
        public static readonly string[] ColumnNames = GetColumnNames();

        private static string[] GetColumnNames()
        {
            // Indexes 0 to 21: employee fields, then basic salary, taxable allowance and taxable
            // perquisites.
            List<string> names = new List<string> { "Branch Code", "Ref.No.", "Salutation", "Employee Name", "PAN No", "Designation", "Gender", "Senior Citizen",
                "Employment From", "Employment To", "Flat/Door No.", "Name of Building", "Street/Road No.", "Area", "City/Town", "State", "PIN Code", "Phone Number",
                "Email ID", "Basic Salary", "Taxable Allowance", "Taxable Perquisites" };
            // Twenty triples at indexes 22 to 81; item i, field f (0 to 2) sits at 22 + (i - 1) *
            // 3 + f, so "Section 10 Amount 3" is at 29.
            for (int i = 1; i <= 20; i++)
            {
                names.AddRange(new[] { "Section 10 Section " + i, "Section 10 Amount " + i, "Section 10 Remarks " + i });
            }
            // Indexes 82 to 94: section 16 items, the section 89(1) incomes and "Others", then
            // gross total income.
            names.AddRange(new[] { "Gross Income", "Standard Deduction", "Entertainment Allowance", "Tax on Employment", "Deduction under Section 16", "Income from Salary",
                "Salary Income Section 89(1)", "Income from House Property Section 89(1)", "Income from Business or Fees Section 89(1)", "Capital Gains Section 89(1)",
                "Income from Other Sources Section 89(1)", "Others", "Gross Total Income" });
            for (int i = 1; i <= 6; i++)
            {
                // Six triples at indexes 95 to 112. There is no column for
                // ChapterVIADetails.QualifyingAmount.
                names.AddRange(new[] { "Chapter VI-A Section " + i, "Chapter VI-A Gross Amount " + i, "Chapter VI-A Deductible Amount " + i });
            }
            // Indexes 113 to 139: tax totals followed by the perquisite breakdown.
            names.AddRange(new[] { "Total Deduction under Chapter VI-A", "Total Taxable Income", "Tax on Total Income", "Surcharge", "Education Cess", "Total Tax Payable",
                "Relief under Section 89", "Previous Employment Income Tax", "Previous Employment Income Cess", "Manual Income Tax", "Manual Cess", "Net Tax Payable",
                "Tax Payable based on Tax Deducted", "Perquisites Unfurnished Accomodation (Rent not recovered)", "Perk-Furnished Value", "Cost of Furniture",
                "Total Furniture Rentals, if any", "Furniture Perquisites", "Perk-Furnished Total", "Rent Paid by Employee", "Value of Perquisites", "Conveyance",
                "Remuneration for Official Purpose", "Taxable Monetised Value of LTC, Leave Encashment", "Other Fringe Benefits", "PF in excess of 12% credited",
                "Excess Interest credited" });
            // Landlord pairs at indexes 140 to 147; "Landlord Name 2" is at 140 + 2 + 1 = 143.
            for (int i = 1; i <= 4; i++)
            {
                names.AddRange(new[] { "Landlord PAN " + i, "Landlord Name " + i });
            }
            // Lender pairs at indexes 148 to 155.
            for (int i = 1; i <= 4; i++)
            {
                names.AddRange(new[] { "Lender PAN " + i, "Lender Name " + i });
            }
            // The superannuation fund takes the last six columns, 156 to 161, giving 162 in all.
            names.AddRange(new[] { "Name of Superannuation Fund", "Contribution From", "Contribution To", "Contribution Repaid", "I.T. Rate", "Tax Deducted" });
            return names.ToArray();
        }
    }
}
