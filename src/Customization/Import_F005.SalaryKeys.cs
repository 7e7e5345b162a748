/*
 * Four value types hold imported salary rows, and each has a field-wise Equals overload plus a
 * GetHashCode that XORs some of its fields. Every hashed field is also compared in Equals, so
 * values that are equal always get equal hashes. These Equals methods overload rather than
 * override Equals(object), so boxed or generic comparisons still use the default struct equality.
 */
using System;

public struct ImportSalary
{
    public int SerialNo { get; set; }
    public int SalarySectionID { get; set; }
    public string ReferenceNo { get; set; }

    /// <summary>
    /// The == on strings compares them by value, so two null ReferenceNo values match.
    /// </summary>
    public bool Equals(ImportSalary salary)
    {
        // Return true if the fields match.
        return SerialNo == salary.SerialNo && ReferenceNo == salary.ReferenceNo && SalarySectionID == salary.SalarySectionID;
    }
    public override int GetHashCode()
    {
        int hashSerialNumber = SerialNo.GetHashCode();
        int hashSalarySectionID = SalarySectionID.GetHashCode();
        // The int hash is the value itself, so SerialNo 3 with SalarySectionID 3 gives 3 ^ 3 = 0,
        // the same as any pair of equal numbers; ReferenceNo is left out of the hash.
        return hashSerialNumber ^ hashSalarySectionID;
    }
}

public struct ImportChapterVIA
{
    public int SerialNo { get; set; }
    public int SalarySectionID { get; set; }
    public int BranchID { get; set; }
    public double GrossAmount { get; set; }
    public double QualifyingAmount { get; set; }
    public double DeductibleAmount { get; set; }
    public string ReferenceNo { get; set; }

    /// <summary>
    /// double.Equals is used instead of ==, so two NaN amounts count as equal here.
    /// </summary>
    public bool Equals(ImportChapterVIA salary)
    {
        // Return true if the fields match.
        return SerialNo == salary.SerialNo && ReferenceNo == salary.ReferenceNo && BranchID == salary.BranchID && SalarySectionID == salary.SalarySectionID &&
               GrossAmount.Equals(salary.GrossAmount) && QualifyingAmount.Equals(salary.QualifyingAmount) && DeductibleAmount.Equals(salary.DeductibleAmount);
    }
    public override int GetHashCode()
    {
        int hashSerialNumber = SerialNo.GetHashCode();
        int hashSalarySectionID = SalarySectionID.GetHashCode();
        int hashGrossAmount = GrossAmount.GetHashCode();
        int hashQualifyingAmount = QualifyingAmount.GetHashCode();
        int hashDeductibleAmount = DeductibleAmount.GetHashCode();
        // BranchID and ReferenceNo are compared in Equals but not hashed, which only makes
        // collisions more likely.
        return hashSerialNumber ^ hashSalarySectionID ^ hashGrossAmount ^ hashQualifyingAmount ^ hashDeductibleAmount;
    }
}

public struct ImportSection16
{
    public int SerialNo { get; set; }
    public int BranchID { get; set; }
    public int SalarySectionID { get; set; }
    public double Amount { get; set; }
    public string ReferenceNumber { get; set; }

    public bool Equals(ImportSection16 salary)
    {
        // Return true if the fields match.
        return SerialNo == salary.SerialNo && ReferenceNumber == salary.ReferenceNumber && BranchID == salary.BranchID && SalarySectionID == salary.SalarySectionID &&
               Amount.Equals(salary.Amount);
    }
    public override int GetHashCode()
    {
        int hashSerialNumber = SerialNo.GetHashCode();
        int hashSalarySectionID = SalarySectionID.GetHashCode();
        int hashAmount = Amount.GetHashCode();
        // BranchID and ReferenceNumber are not hashed, so rows that differ only in those fields
        // share a hash.
        return hashSerialNumber ^ hashSalarySectionID ^ hashAmount;
    }
}

public struct ImportSection10
{
    public int SerialNo { get; set; }
    public int BranchID { get; set; }
    public int SalarySectionID { get; set; }
    public double Amount { get; set; }
    public string Remarks { get; set; }
    public string ReferenceNumber { get; set; }

    public bool Equals(ImportSection10 salary)
    {
        // Return true if the fields match.
        return SerialNo == salary.SerialNo && ReferenceNumber == salary.ReferenceNumber && BranchID == salary.BranchID && SalarySectionID == salary.SalarySectionID &&
               Amount.Equals(salary.Amount) && Remarks == salary.Remarks;
    }
    public override int GetHashCode()
    {
        int hashSerialNumber = SerialNo.GetHashCode();
        int hashSalarySectionID = SalarySectionID.GetHashCode();
        int hashAmount = Amount.GetHashCode();
        return hashSerialNumber ^ hashSalarySectionID ^ hashAmount;
    }
}
