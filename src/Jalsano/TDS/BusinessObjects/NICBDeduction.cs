using System;
using Jalsano.Framework;

namespace Jalsano.TDS.BusinessObjects
{
    /// <summary>
    /// A deduction made for a deductee of a branch: who was paid, how much and when.
    /// </summary>
    public class NICBDeduction
    {
        public int DeductionID { get; set; }
        public int DeducteeID { get; set; }
        public int BranchId { get; set; }
        public string BranchCode { get; set; }
        public string CustomerID { get; set; }
        public string DeducteeName { get; set; }
        public string DeducteePAN { get; set; }
        public string DeducteePANReference { get; set; }
        public string Address1 { get; set; }
        public FormType FormType { get; set; }
        public Quarter Quarter { get; set; }
        public double PaymentMade { get; set; }
        public DateTime PaymentDate { get; set; }
        public string URN { get; set; }
    }
}
