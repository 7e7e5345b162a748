/*
 * A plain data holder for one tax challan, with no logic of its own: identifiers, quarter, form
 * and payment mode, bank references, paid dates and amounts, several of them beside a
 * Last-prefixed counterpart.
 */
using System;

namespace Jalsano.Framework
{
    /// <summary>
    /// A challan through which deducted tax is paid to the bank.
    /// </summary>
    public class Challan
    {
        public int ChallanID { get; set; }
        public int BranchID { get; set; }
        public int BankID { get; set; }
        public Quarter Quarter { get; set; }
        public FormType FormType { get; set; }
        public int EReturnID { get; set; }
        public int LinkDeductionCount { get; set; }
        /// <summary>
        /// The two flags differ in type, string and int, and nothing here limits their values.
        /// </summary>
        public string IsNillChallan { get; set; }
        public int IsUpdateChallan { get; set; }
        public ModeOfPayment ModeOfPayment { get; set; }
        public string BankChallanNumber { get; set; }
        public string LastBankChallanNumber { get; set; }
        public string TransferVoucherNumber { get; set; }
        public string LastTransferVoucherNumber { get; set; }
        public string BankBSRCode { get; set; }
        /// <summary>
        /// Dates are non-nullable, so an unset one reads as DateTime.MinValue, not
        /// Common.DefaultDate.
        /// </summary>
        public DateTime ChallanPaidDate { get; set; }
        public DateTime LastChallanPaidDate { get; set; }
        public int SectionID { get; set; }
        public double IncomeTax { get; set; }
        public double Surcharge { get; set; }
        public double EducationCess { get; set; }
        /// <summary>
        /// Nothing here sums IncomeTax, Surcharge and EducationCess into this total; it is set on
        /// its own.
        /// </summary>
        public double TotalChallanAmount { get; set; }
        public double LastTotalChallanAmount { get; set; }
        public string TVReceiptNo { get; set; }
        public string TransactionReferenceNumber { get; set; }
    }
}
