/*
 * Holds one Form 15G or 15H declaration and the incomes declared with it, as plain data with no
 * checks. The constructor stamps ModifyDate with the local time of creation. It also sets
 * RemovalDate to the application's default date as text. The deductee-named properties at the end
 * have no storage of their own: each reads and writes one of the earlier properties, so setting
 * either name changes both. Form15HIncome carries the same BranchCode, BranchID and CustomerID
 * fields as the declaration, plus an identification number, a section name and a whole-number
 * amount.
 */
using System;
using Jalsano.Framework;

namespace Jalsano.TDS.BusinessObjects.Form15GH
{
    /// <summary>
    /// A customer's Form 15G or 15H declaration, as basic.txt gives it.
    /// </summary>
    public class Form15HBasic
    {
        /// <summary>
        /// ModifyDate is the time this object was built, not the time it is saved; it changes only
        /// if a caller sets it again.
        /// </summary>
        public Form15HBasic()
        {
            ModifyDate = DateTime.Now;
            // Not removed: the bulk import reads it as a date, the "no date" of the application.
            RemovalDate = Common.DefaultDate.ToString();
        }

        public string BranchCode { get; set; }
        public int BranchID { get; set; }
        public string CustomerID { get; set; }
        public string AssesseeName { get; set; }
        public string AssesseePAN { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so a declaration read without a date of birth holds
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime AssesseeDOB { get; set; }
        public int Status { get; set; }
        public string ResStatus { get; set; }
        public string FlatDoorNo { get; set; }
        public string PremisesName { get; set; }
        public string RoadOrStreet { get; set; }
        public string LocalityOrArea { get; set; }
        public string CityOrTownOrDistrict { get; set; }
        public int StateCode { get; set; }
        public string PinCode { get; set; }
        public string EmailID { get; set; }
        public string STDCode { get; set; }
        public string PhoneNo { get; set; }
        public string MobileNo { get; set; }
        public string TaxAssessedFlag { get; set; }
        public int LatestAsstYR { get; set; }
        public double EstimatedINC { get; set; }
        public double EstimatedTotalIncPY { get; set; }
        public int TotalNoOfForm15H { get; set; }
        public double AggregateAMTForm15H { get; set; }
        public string UniqueIDNumber { get; set; }
        public DateTime DeclarationDate { get; set; }
        public double AmtToIncPaid { get; set; }
        public DateTime DateIncPaid { get; set; }
        public string Forn15GH { get; set; }
        public double PrevYearAmntIncmTax { get; set; }
        public double PrevYearInterestOnDeposit { get; set; }
        public double TaxAmnt { get; set; }
        public double EstIncomeTax { get; set; }
        public int MtchYrForTaxLiability { get; set; }
        public string NatureOfIncTaxPayHead { get; set; }
        public string NatureOfIncInterestPayHead { get; set; }
        /// <summary>
        /// Kept as a string rather than a DateTime, so any code comparing or sorting on it has to
        /// parse the text first.
        /// </summary>
        public string RemovalDate { get; set; }
        public int SaveStatus { get; set; }
        public DateTime ModifyDate { get; set; }

        // The same values under the names of the deductee that the bulk import reads them by.
        public string NameofDeductee { get { return AssesseeName; } set { AssesseeName = value; } }
        /// <summary>
        /// Each alias below forwards to one property above, so its value is always the same as that
        /// property's. For example, setting PANofDeductee replaces AssesseePAN.
        /// </summary>
        public string PANofDeductee { get { return AssesseePAN; } set { AssesseePAN = value; } }
        /// <summary>
        /// Address1 to Address4 map in order to flat or door, premises, road or street, and
        /// locality; there is no fifth address alias.
        /// </summary>
        public string Address1 { get { return FlatDoorNo; } set { FlatDoorNo = value; } }
        public string Address2 { get { return PremisesName; } set { PremisesName = value; } }
        public string Address3 { get { return RoadOrStreet; } set { RoadOrStreet = value; } }
        public string Address4 { get { return LocalityOrArea; } set { LocalityOrArea = value; } }
        public string City { get { return CityOrTownOrDistrict; } set { CityOrTownOrDistrict = value; } }
        /// <summary>
        /// StateID is the same integer as StateCode, not a separate lookup key.
        /// </summary>
        public int StateID { get { return StateCode; } set { StateCode = value; } }
        public string Pincode { get { return PinCode; } set { PinCode = value; } }
    }

    /// <summary>
    /// An income of a customer declared in Form 15G or 15H, as income.txt gives it.
    /// </summary>
    public class Form15HIncome
    {
        public string BranchCode { get; set; }
        public int BranchID { get; set; }
        public string CustomerID { get; set; }
        public int DetailID { get; set; }
        public int DeducteeID { get; set; }
        public string IdentificationNo { get; set; }
        public string SectionName { get; set; }
        /// <summary>
        /// An int, so unlike the double amounts of Form15HBasic it holds only whole amounts.
        /// </summary>
        public int AmtOfInc { get; set; }
    }
}
