/*
 * Holds one imported deduction line on top of what NICBDeduction carries: the deductee's details,
 * the tax amounts and rates, the dates, and the LORVIBEXChallan that paid it. A second group holds
 * payment details. A third group only renames existing values: each reads and writes a backing
 * property, so setting either name changes both. LORVIBEXChallan is a plain holder of a challan's
 * identity, bank details and the last values recorded for it.
 */
using System;
using Jalsano.Framework;

namespace Jalsano.TDS.BusinessObjects.Customization
{
    /// <summary>
    /// A deduction line of the F005 import files, with its deductee, its tax and its challan.
    /// </summary>
    public class LORVIBEXDeduction : NICBDeduction
    {
        public int NonEmployeeID { get; set; }
        public int EmployeeID { get; set; }
        public int EReturnID { get; set; }
        public int PartPaymentID { get; set; }
        public int IsOriginalEntry { get; set; }
        public int DeducteeCode { get; set; }
        public int SectionID { get; set; }
        public int StateID { get; set; }
        public int CountryID { get; set; }
        public int Gender { get; set; }
        public Salutation Salutation { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Address4 { get; set; }
        public string City { get; set; }
        public string Pincode { get; set; }
        public string PhoneNumber { get; set; }
        public string EmailAddress { get; set; }
        public string Mode { get; set; }
        public string UTN { get; set; }
        public string CertNo { get; set; }
        public string AdditionalField1 { get; set; }
        public string RateFlag { get; set; }
        public string Remarks { get; set; }
        public string Certificate { get; set; }
        public bool IsTransporter { get; set; }
        public bool IsExcluded { get; set; }
        public bool IsTaxInfoEditable { get; set; }
        public bool IsApplicable26 { get; set; }
        public bool IsApplicable27 { get; set; }
        public bool BookEntry { get; set; }
        public bool GrossingUp { get; set; }
        public bool IsPANValidatedByITD { get; set; }
        public bool NonDeductionEntry { get; set; }
        public int NonDeductionReason { get; set; }
        public double OriginalPaymentMade { get; set; }
        public double IncomeTax { get; set; }
        public double Surcharge { get; set; }
        public double EducationCess { get; set; }
        public double TaxDeducted { get; set; }
        public double IncomeTaxRate { get; set; }
        public double SurchargeRate { get; set; }
        public double EducationCessRate { get; set; }
        public double TaxDeductedRate { get; set; }
        /// <summary>
        /// Not nullable, so an unset date reads as DateTime.MinValue.
        /// </summary>
        public DateTime DeductedDate { get; set; }
        /// <summary>
        /// A reference type, so it stays null until a challan is assigned.
        /// </summary>
        public LORVIBEXChallan challan { get; set; }
        public Form16A Form16A { get; set; }

        // Payment details of the other-than-term-deposit layout that the import files don't carry.
        public string FileNo { get; set; }
        public int TranType { get; set; }
        /// <summary>
        /// Nullable, unlike DeductedDate, so an absent date stays null rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? PaymentAddedm { get; set; }
        public string RemitAreaCode { get; set; }
        public int DeductType { get; set; }
        /// <summary>
        /// DeductType and DeducType are two separate properties; neither reads or writes the other.
        /// </summary>
        public int DeducType { get; set; }
        public string CollectBranch { get; set; }
        public double CashPayment { get; set; }
        public int Tax { get; set; }
        public int GrossIndication { get; set; }
        public double TaxAppliableSection { get; set; }
        public double GrossUpAmount { get; set; }
        public double SecHedCess { get; set; }
        public string BookSerialNo { get; set; }
        public string PageNo { get; set; }
        public string LineNo { get; set; }
        public int VoucherSerNo { get; set; }
        public int ChequeDDNumber { get; set; }
        public double DividendPaid { get; set; }
        public double AmountCredited { get; set; }
        public string AssessYear { get; set; }
        public DateTime? RemittDate { get; set; }

        // The same values under the names that the bulk imports read them by.
        public int WorkLocation { get { return BranchId; } set { BranchId = value; } }
        /// <summary>
        /// DeducteeStatus is DeducteeCode under another name, so setting status 2 leaves
        /// DeducteeCode at 2.
        /// </summary>
        public int DeducteeStatus { get { return DeducteeCode; } set { DeducteeCode = value; } }
        /// <summary>
        /// Backed by DeducteePANReference, which this class inherits rather than declares.
        /// </summary>
        public string PanReference { get { return DeducteePANReference; } set { DeducteePANReference = value; } }
        /// <summary>
        /// Differs from Pincode only in letter case; both names reach the same value.
        /// </summary>
        public string PinCode { get { return Pincode; } set { Pincode = value; } }
        public double SurCharge { get { return Surcharge; } set { Surcharge = value; } }
        public double EduCess { get { return EducationCess; } set { EducationCess = value; } }
        /// <summary>
        /// TotalDuct returns TaxDeducted as stored; it is not computed from IncomeTax, Surcharge
        /// and EducationCess.
        /// </summary>
        public double TotalDuct { get { return TaxDeducted; } set { TaxDeducted = value; } }
        /// <summary>
        /// Backed by the inherited PaymentMade, not by OriginalPaymentMade.
        /// </summary>
        public double TotalPaid { get { return PaymentMade; } set { PaymentMade = value; } }
        public double TaxRateApplicable { get { return TaxDeductedRate; } set { TaxDeductedRate = value; } }
        /// <summary>
        /// PaymentMadeDate and CredittedDate both write PaymentDate, so the last one set wins:
        /// setting PaymentMadeDate to 15 March and then CredittedDate to 31 March leaves both
        /// reading 31 March.
        /// </summary>
        public DateTime PaymentMadeDate { get { return PaymentDate; } set { PaymentDate = value; } }
        public DateTime CredittedDate { get { return PaymentDate; } set { PaymentDate = value; } }
        /// <summary>
        /// Backed by DeductedDate, so it is DateTime.MinValue until one of the two is set.
        /// </summary>
        public DateTime ActualDuctDate { get { return DeductedDate; } set { DeductedDate = value; } }
    }

    /// <summary>
    /// The challan through which the tax of an imported deduction was paid.
    /// </summary>
    public class LORVIBEXChallan
    {
        public int ChallanID { get; set; }
        public int BranchID { get; set; }
        public int SectionID { get; set; }
        public FormType FormType { get; set; }
        public Quarter Quarter { get; set; }
        public ModeOfPayment ModeOfPayment { get; set; }
        public bool IsCompany { get; set; }
        public string IsNillChallan { get; set; }
        public string BankBSRCode { get; set; }
        public string BankChallanNumber { get; set; }
        /// <summary>
        /// The Last* properties hold a previous value beside the current one; nothing in this class
        /// keeps the two in step.
        /// </summary>
        public string LastBankChallanNumber { get; set; }
        public DateTime ChallanPaidDate { get; set; }
        public DateTime LastChallanPaidDate { get; set; }
        public string TransferVoucherNumber { get; set; }
        public string LastTransferVoucherNumber { get; set; }
        public string TVReceiptNo { get; set; }
        public string TransactionReferenceNumber { get; set; }
    }
}
