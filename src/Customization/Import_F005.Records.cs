// Immutable records that the page's parts build in their LINQ queries: each compares by value, as the
// anonymous types they stand for did, and ToNullDataTable turns their properties, in order, into columns.
using System;
using System.Linq;

/// <summary>
/// Base of every record in this file. It keeps the constructor arguments in one array and bases
/// equality and hashing on that array alone, so a record can serve as a Dictionary key, as a
/// GroupBy or Join key, or as an element for Distinct, Union and Except, and two records built from
/// equal values count as one. The typed properties of the derived classes are only read; they play
/// no part in comparing.
/// </summary>
public abstract class ValueRecord
{
    /// <summary>
    /// Holds the constructor arguments in the order the derived constructor passed them. That
    /// position, not the property name, decides which elements Equals and GetHashCode pair up. The
    /// field is read-only and set once, and every derived class assigns its properties from the
    /// same arguments, so the array and the properties cannot drift apart after construction.
    /// </summary>
    private readonly object[] values;

    /// <summary>
    /// Each derived constructor calls this in expanded params form with one argument per type
    /// parameter, so the array length always equals the record's arity, e.g. three for ChallanKey.
    /// A derived class that leaves a value out of this call also leaves it out of equality, and
    /// records that differ only in that value would merge.
    /// </summary>
    protected ValueRecord(params object[] values)
    {
        this.values = values;
    }

    /// <summary>
    /// Two records are equal only when they have exactly the same runtime type and their values
    /// match position by position; a null or non-record argument gives false rather than throwing.
    /// </summary>
    public override bool Equals(object obj)
    {
        ValueRecord other = obj as ValueRecord;
        // Checking GetType() first means classes with the same shape never match, e.g. a BranchKey
        // and a BranchCodeKey holding the same code, and neither do two closings of one generic
        // class, e.g. BranchKey<int>(5) and BranchKey<long>(5). Once the types match, the arrays
        // have the same length and SequenceEqual uses the default comparer: two nulls are equal,
        // boxed value types compare by value, strings compare ordinally and case-sensitively, and
        // an element that is itself a ValueRecord recurses into this method.
        return other != null && other.GetType() == GetType() && values.SequenceEqual(other.values);
    }

    /// <summary>
    /// Combines the element hashes so that records equal under Equals always hash alike, which
    /// Dictionary and the LINQ set and grouping operators rely on. The type is not mixed in, so
    /// same-valued records of different classes may collide, but Equals still tells them apart.
    /// </summary>
    public override int GetHashCode()
    {
        // Starts at 17 and folds each element in as hash * 31 + elementHash, with a null element
        // adding 0. For two int elements 1 and 2, whose hashes are the values themselves: 17 * 31
        // + 1 = 528, then 528 * 31 + 2 = 16370. Order matters: (2, 1) gives 529, then 16400. With
        // many elements the product passes int.MaxValue, and in C#'s default unchecked context it
        // wraps around instead of throwing.
        return values.Aggregate(17, (hash, value) => hash * 31 + (value == null ? 0 : value.GetHashCode()));
    }
}

/// <summary>
/// One-value key on BranchCode. It has the same shape as BranchCodeKey, but Equals checks the
/// runtime type, so the two never compare equal and a key of one kind cannot find an entry stored
/// under the other.
/// </summary>
public sealed class BranchKey<T1> : ValueRecord
{
    /// <summary>
    /// Passes the code to the base for equality and hashing and also keeps it typed in BranchCode
    /// for reading. Like every constructor here, it does no validation, so a null code is stored
    /// and equals any other null code of the same key type.
    /// </summary>
    public BranchKey(T1 value1)
        : base(value1)
    {
        BranchCode = value1;
    }

    public T1 BranchCode { get; private set; }
}

/// <summary>
/// A separate class from BranchKey with an identical single BranchCode property. Replacing one with
/// the other at a call site changes which records compare equal.
/// </summary>
public sealed class BranchCodeKey<T1> : ValueRecord
{
    public BranchCodeKey(T1 value1)
        : base(value1)
    {
        BranchCode = value1;
    }

    public T1 BranchCode { get; private set; }
}

/// <summary>
/// Key on CustomerID alone. Records with the same CustomerID compare equal whatever else their
/// source rows held, so grouping by this key yields one group per identifier.
/// </summary>
public sealed class CustomerKey<T1> : ValueRecord
{
    public CustomerKey(T1 value1)
        : base(value1)
    {
        CustomerID = value1;
    }

    public T1 CustomerID { get; private set; }
}

/// <summary>
/// Single-value key on ChallanID. With one element the hash is 17 * 31 + h, where h is the
/// element's own hash, or 527 when the element is null.
/// </summary>
public sealed class ChallanIDKey<T1> : ValueRecord
{
    public ChallanIDKey(T1 value1)
        : base(value1)
    {
        ChallanID = value1;
    }

    public T1 ChallanID { get; private set; }
}

/// <summary>
/// Two-part key: records are equal only when both BranchCode and Pan match. Where Pan is a string
/// the match is case-sensitive, so the same Pan in different letter case gives two keys.
/// </summary>
public sealed class BranchPanKey<T1, T2> : ValueRecord
{
    public BranchPanKey(T1 value1, T2 value2)
        : base(value1, value2)
    {
        BranchCode = value1;
        Pan = value2;
    }

    public T1 BranchCode { get; private set; }
    public T2 Pan { get; private set; }
}

/// <summary>
/// Pairs BranchCode with FormID. A record equals another only when the first slot and the second
/// slot both match.
/// </summary>
public sealed class BranchFormKey<T1, T2> : ValueRecord
{
    public BranchFormKey(T1 value1, T2 value2)
        : base(value1, value2)
    {
        BranchCode = value1;
        FormID = value2;
    }

    public T1 BranchCode { get; private set; }
    public T2 FormID { get; private set; }
}

/// <summary>
/// Puts CustomerID first and BranchCode second. Swapping the constructor arguments would silently
/// build keys that no longer match keys built the usual way, because comparison is positional.
/// </summary>
public sealed class CustomerBranchKey<T1, T2> : ValueRecord
{
    public CustomerBranchKey(T1 value1, T2 value2)
        : base(value1, value2)
    {
        CustomerID = value1;
        BranchCode = value2;
    }

    public T1 CustomerID { get; private set; }
    public T2 BranchCode { get; private set; }
}

/// <summary>
/// Three-part key made of ChallanPaidDate, BankChallanNumber and BankBSRCode. All three must match
/// for two keys to be equal, so the same BankChallanNumber under another date or code stays a
/// separate key.
/// </summary>
public sealed class ChallanKey<T1, T2, T3> : ValueRecord
{
    public ChallanKey(T1 value1, T2 value2, T3 value3)
        : base(value1, value2, value3)
    {
        ChallanPaidDate = value1;
        BankChallanNumber = value2;
        BankBSRCode = value3;
    }

    public T1 ChallanPaidDate { get; private set; }
    public T2 BankChallanNumber { get; private set; }
    public T3 BankBSRCode { get; private set; }
}

/// <summary>
/// Holds BranchCode, Name and Pan in that order. BranchInfo and NamePanBranchRecord carry the same
/// three properties in another order and under other types, so neither compares equal to this one,
/// even with the same data.
/// </summary>
public sealed class BranchNamePanKey<T1, T2, T3> : ValueRecord
{
    public BranchNamePanKey(T1 value1, T2 value2, T3 value3)
        : base(value1, value2, value3)
    {
        BranchCode = value1;
        Name = value2;
        Pan = value3;
    }

    public T1 BranchCode { get; private set; }
    public T2 Name { get; private set; }
    public T3 Pan { get; private set; }
}

/// <summary>
/// Name, Pan, BranchCode in that order. It is shaped exactly like NamePanBranchRecord, but the
/// runtime type check in Equals keeps instances of the two classes apart.
/// </summary>
public sealed class BranchInfo<T1, T2, T3> : ValueRecord
{
    public BranchInfo(T1 value1, T2 value2, T3 value3)
        : base(value1, value2, value3)
    {
        Name = value1;
        Pan = value2;
        BranchCode = value3;
    }

    public T1 Name { get; private set; }
    public T2 Pan { get; private set; }
    public T3 BranchCode { get; private set; }
}

/// <summary>
/// Same properties and order as BranchInfo. Equality holds only between instances of this class
/// whose three values match position by position.
/// </summary>
public sealed class NamePanBranchRecord<T1, T2, T3> : ValueRecord
{
    public NamePanBranchRecord(T1 value1, T2 value2, T3 value3)
        : base(value1, value2, value3)
    {
        Name = value1;
        Pan = value2;
        BranchCode = value3;
    }

    public T1 Name { get; private set; }
    public T2 Pan { get; private set; }
    public T3 BranchCode { get; private set; }
}

/// <summary>
/// Keyed on BranchCode, FormID and SerialNo together. Two records that differ only in SerialNo are
/// separate, so grouping on this record keeps each serial apart.
/// </summary>
public sealed class BranchOtherRecord<T1, T2, T3> : ValueRecord
{
    public BranchOtherRecord(T1 value1, T2 value2, T3 value3)
        : base(value1, value2, value3)
    {
        BranchCode = value1;
        FormID = value2;
        SerialNo = value3;
    }

    public T1 BranchCode { get; private set; }
    public T2 FormID { get; private set; }
    public T3 SerialNo { get; private set; }
}

/// <summary>
/// Holds BranchCode, SerialNo and FormId, with FormId last. Compared with BranchOtherRecord the
/// form and serial swap places, and the two classes never compare equal.
/// </summary>
public sealed class DeductionCountRecord<T1, T2, T3> : ValueRecord
{
    public DeductionCountRecord(T1 value1, T2 value2, T3 value3)
        : base(value1, value2, value3)
    {
        BranchCode = value1;
        SerialNo = value2;
        FormId = value3;
    }

    public T1 BranchCode { get; private set; }
    public T2 SerialNo { get; private set; }
    public T3 FormId { get; private set; }
}

/// <summary>
/// The properties keep the lower-case names sectionId, sectionName and formId. All three take part
/// in equality, so two entries with one sectionId but different sectionName values stay distinct.
/// </summary>
public sealed class SectionEntry<T1, T2, T3> : ValueRecord
{
    public SectionEntry(T1 value1, T2 value2, T3 value3)
        : base(value1, value2, value3)
    {
        sectionId = value1;
        sectionName = value2;
        formId = value3;
    }

    public T1 sectionId { get; private set; }
    public T2 sectionName { get; private set; }
    public T3 formId { get; private set; }
}

/// <summary>
/// Pairs a BranchCode with DeductionCount and PaymentAmount. Because the totals are part of
/// equality, two summaries for one branch with different totals are separate records, not
/// duplicates.
/// </summary>
public sealed class BranchSummary<T1, T2, T3> : ValueRecord
{
    public BranchSummary(T1 value1, T2 value2, T3 value3)
        : base(value1, value2, value3)
    {
        BranchCode = value1;
        DeductionCount = value2;
        PaymentAmount = value3;
    }

    public T1 BranchCode { get; private set; }
    public T2 DeductionCount { get; private set; }
    public T3 PaymentAmount { get; private set; }
}

/// <summary>
/// RowNo comes first and BranchCode second. Since RowNo is compared too, two rows with one branch
/// code but different row numbers never collapse into one under Distinct or grouping.
/// </summary>
public sealed class BranchCodeRowRecord<T1, T2> : ValueRecord
{
    public BranchCodeRowRecord(T1 value1, T2 value2)
        : base(value1, value2)
    {
        RowNo = value1;
        BranchCode = value2;
    }

    public T1 RowNo { get; private set; }
    public T2 BranchCode { get; private set; }
}

/// <summary>
/// Holds RowNo, BranchCode and FormID. The class has no Name property, and all three values decide
/// equality.
/// </summary>
public sealed class BranchNameRecord<T1, T2, T3> : ValueRecord
{
    public BranchNameRecord(T1 value1, T2 value2, T3 value3)
        : base(value1, value2, value3)
    {
        RowNo = value1;
        BranchCode = value2;
        FormID = value3;
    }

    public T1 RowNo { get; private set; }
    public T2 BranchCode { get; private set; }
    public T3 FormID { get; private set; }
}

/// <summary>
/// Five-value record of RowNo, BranchCode, ReferenceNo, Name and Pan. All five must match for two
/// records to be equal, and the hash folds them in in the same order.
/// </summary>
public sealed class BranchRecord<T1, T2, T3, T4, T5> : ValueRecord
{
    public BranchRecord(T1 value1, T2 value2, T3 value3, T4 value4, T5 value5)
        : base(value1, value2, value3, value4, value5)
    {
        RowNo = value1;
        BranchCode = value2;
        ReferenceNo = value3;
        Name = value4;
        Pan = value5;
    }

    public T1 RowNo { get; private set; }
    public T2 BranchCode { get; private set; }
    public T3 ReferenceNo { get; private set; }
    public T4 Name { get; private set; }
    public T5 Pan { get; private set; }
}

/// <summary>
/// Pairs line and rem. The held objects' own Equals decides whether two pairs match, so
/// reference-typed values without a value-based Equals compare by reference.
/// </summary>
public sealed class JoinedRow<T1, T2> : ValueRecord
{
    public JoinedRow(T1 value1, T2 value2)
        : base(value1, value2)
    {
        line = value1;
        rem = value2;
    }

    public T1 line { get; private set; }
    public T2 rem { get; private set; }
}

/// <summary>
/// Pairs all with dedSrno. Both elements are compared, so equal pairs need matching values in both
/// slots.
/// </summary>
public sealed class DeductionSerialPair<T1, T2> : ValueRecord
{
    public DeductionSerialPair(T1 value1, T2 value2)
        : base(value1, value2)
    {
        all = value1;
        dedSrno = value2;
    }

    public T1 all { get; private set; }
    public T2 dedSrno { get; private set; }
}

/// <summary>
/// SerialPair goes first and deducteId second. When SerialPair holds another ValueRecord,
/// comparison and hashing also descend into that record's values.
/// </summary>
public sealed class DeductionCountRowRecord<T1, T2> : ValueRecord
{
    public DeductionCountRowRecord(T1 value1, T2 value2)
        : base(value1, value2)
    {
        SerialPair = value1;
        deducteId = value2;
    }

    public T1 SerialPair { get; private set; }
    public T2 deducteId { get; private set; }
}

/// <summary>
/// Same layout as DeductionCountRowRecord, with SerialPair and deducteId, but a separate class, so
/// instances of the two never compare equal, even when built from the same values.
/// </summary>
public sealed class CodeRowRecord<T1, T2> : ValueRecord
{
    public CodeRowRecord(T1 value1, T2 value2)
        : base(value1, value2)
    {
        SerialPair = value1;
        deducteId = value2;
    }

    public T1 SerialPair { get; private set; }
    public T2 deducteId { get; private set; }
}

/// <summary>
/// Pairs CodeRow with incomeTax. Each wrapping layer adds one Equals call and one 17/31 fold over
/// its own two values whenever records are compared or hashed.
/// </summary>
public sealed class AmountRow<T1, T2> : ValueRecord
{
    public AmountRow(T1 value1, T2 value2)
        : base(value1, value2)
    {
        CodeRow = value1;
        incomeTax = value2;
    }

    public T1 CodeRow { get; private set; }
    public T2 incomeTax { get; private set; }
}

/// <summary>
/// Holds AmountRow and eduCess. A nested record enters the hash as one element, e.g. inner hash H
/// and a null eduCess give (17 * 31 + H) * 31 + 0.
/// </summary>
public sealed class DeducteeAmountSum<T1, T2> : ValueRecord
{
    public DeducteeAmountSum(T1 value1, T2 value2)
        : base(value1, value2)
    {
        AmountRow = value1;
        eduCess = value2;
    }

    public T1 AmountRow { get; private set; }
    public T2 eduCess { get; private set; }
}

/// <summary>
/// AmountSum and validPAN, in that order. validPAN is compared like any other element, so two
/// otherwise equal records with different validPAN values are kept apart.
/// </summary>
public sealed class DeducteeDetailFilter<T1, T2> : ValueRecord
{
    public DeducteeDetailFilter(T1 value1, T2 value2)
        : base(value1, value2)
    {
        AmountSum = value1;
        validPAN = value2;
    }

    public T1 AmountSum { get; private set; }
    public T2 validPAN { get; private set; }
}

/// <summary>
/// Holds remain and dist. ExistingDetailPair and NamePanRowPair reuse the names remain or dist, but
/// they are separate classes and never match this one.
/// </summary>
public sealed class NamePanDetailPair<T1, T2> : ValueRecord
{
    public NamePanDetailPair(T1 value1, T2 value2)
        : base(value1, value2)
    {
        remain = value1;
        dist = value2;
    }

    public T1 remain { get; private set; }
    public T2 dist { get; private set; }
}

/// <summary>
/// DetailMatch and branchid. BranchRemainMatch has the same two properties in the same order, yet
/// the runtime type check keeps the two classes apart.
/// </summary>
public sealed class BranchMatch<T1, T2> : ValueRecord
{
    public BranchMatch(T1 value1, T2 value2)
        : base(value1, value2)
    {
        DetailMatch = value1;
        branchid = value2;
    }

    public T1 DetailMatch { get; private set; }
    public T2 branchid { get; private set; }
}

/// <summary>
/// BranchMatch, then PanRef. Matches only another BranchDedMatch, not the identically shaped
/// BranchPanRefPair.
/// </summary>
public sealed class BranchDedMatch<T1, T2> : ValueRecord
{
    public BranchDedMatch(T1 value1, T2 value2)
        : base(value1, value2)
    {
        BranchMatch = value1;
        PanRef = value2;
    }

    public T1 BranchMatch { get; private set; }
    public T2 PanRef { get; private set; }
}

/// <summary>
/// DedMatch with validPAN. Both take part in equality, so the same DedMatch with different validPAN
/// values gives two distinct records.
/// </summary>
public sealed class BranchDedFilter<T1, T2> : ValueRecord
{
    public BranchDedFilter(T1 value1, T2 value2)
        : base(value1, value2)
    {
        DedMatch = value1;
        validPAN = value2;
    }

    public T1 DedMatch { get; private set; }
    public T2 validPAN { get; private set; }
}

/// <summary>
/// remain and ded, compared by position. A null in either slot matches only a null in the same slot
/// of another NamePanRowPair.
/// </summary>
public sealed class NamePanRowPair<T1, T2> : ValueRecord
{
    public NamePanRowPair(T1 value1, T2 value2)
        : base(value1, value2)
    {
        remain = value1;
        ded = value2;
    }

    public T1 remain { get; private set; }
    public T2 ded { get; private set; }
}

/// <summary>
/// ExistingMatch and dist, compared by position. Equality needs a match in both slots and the same
/// runtime type.
/// </summary>
public sealed class ExistingDetailPair<T1, T2> : ValueRecord
{
    public ExistingDetailPair(T1 value1, T2 value2)
        : base(value1, value2)
    {
        ExistingMatch = value1;
        dist = value2;
    }

    public T1 ExistingMatch { get; private set; }
    public T2 dist { get; private set; }
}

/// <summary>
/// Same DetailMatch and branchid layout as BranchMatch, but a class of its own, so the two are
/// never equal.
/// </summary>
public sealed class BranchRemainMatch<T1, T2> : ValueRecord
{
    public BranchRemainMatch(T1 value1, T2 value2)
        : base(value1, value2)
    {
        DetailMatch = value1;
        branchid = value2;
    }

    public T1 DetailMatch { get; private set; }
    public T2 branchid { get; private set; }
}

/// <summary>
/// BranchMatch and PanRef, like BranchDedMatch. Instances compare equal only to other
/// BranchPanRefPair instances.
/// </summary>
public sealed class BranchPanRefPair<T1, T2> : ValueRecord
{
    public BranchPanRefPair(T1 value1, T2 value2)
        : base(value1, value2)
    {
        BranchMatch = value1;
        PanRef = value2;
    }

    public T1 BranchMatch { get; private set; }
    public T2 PanRef { get; private set; }
}

/// <summary>
/// MergeRow and validPAN. The record equals another only when both slots match.
/// </summary>
public sealed class PanRefFilter<T1, T2> : ValueRecord
{
    public PanRefFilter(T1 value1, T2 value2)
        : base(value1, value2)
    {
        MergeRow = value1;
        validPAN = value2;
    }

    public T1 MergeRow { get; private set; }
    public T2 validPAN { get; private set; }
}

/// <summary>
/// SlList and SlNo. If SlList holds a List or an array, the default comparer checks it by
/// reference, so two records holding equal but separate collections are not equal.
/// </summary>
public sealed class GroupMaxSerial<T1, T2> : ValueRecord
{
    public GroupMaxSerial(T1 value1, T2 value2)
        : base(value1, value2)
    {
        SlList = value1;
        SlNo = value2;
    }

    public T1 SlList { get; private set; }
    public T2 SlNo { get; private set; }
}

/// <summary>
/// Holds li and dedID. Both are compared, in that order.
/// </summary>
public sealed class BranchDataRowPair<T1, T2> : ValueRecord
{
    public BranchDataRowPair(T1 value1, T2 value2)
        : base(value1, value2)
    {
        li = value1;
        dedID = value2;
    }

    public T1 li { get; private set; }
    public T2 dedID { get; private set; }
}

/// <summary>
/// DeducteeMatch and srno. Two records are equal only when both match.
/// </summary>
public sealed class DeducteeSerialPair<T1, T2> : ValueRecord
{
    public DeducteeSerialPair(T1 value1, T2 value2)
        : base(value1, value2)
    {
        DeducteeMatch = value1;
        srno = value2;
    }

    public T1 DeducteeMatch { get; private set; }
    public T2 srno { get; private set; }
}

/// <summary>
/// Holds r and g in that order, compared position by position. Each element's own Equals and
/// GetHashCode decide the result.
/// </summary>
public sealed class BranchGroup<T1, T2> : ValueRecord
{
    public BranchGroup(T1 value1, T2 value2)
        : base(value1, value2)
    {
        r = value1;
        g = value2;
    }

    public T1 r { get; private set; }
    public T2 g { get; private set; }
}

/// <summary>
/// Seven values: BranchCode, Pan, EmploymentFrom, EmploymentTo, Gender, IsSeniorCitizen and SlNo.
/// The hash folds them in in this order, and a change to any one of them, SlNo included, makes a
/// different record.
/// </summary>
public sealed class EmploymentSerialRecord<T1, T2, T3, T4, T5, T6, T7> : ValueRecord
{
    public EmploymentSerialRecord(T1 value1, T2 value2, T3 value3, T4 value4, T5 value5, T6 value6, T7 value7)
        : base(value1, value2, value3, value4, value5, value6, value7)
    {
        BranchCode = value1;
        Pan = value2;
        EmploymentFrom = value3;
        EmploymentTo = value4;
        Gender = value5;
        IsSeniorCitizen = value6;
        SlNo = value7;
    }

    public T1 BranchCode { get; private set; }
    public T2 Pan { get; private set; }
    public T3 EmploymentFrom { get; private set; }
    public T4 EmploymentTo { get; private set; }
    public T5 Gender { get; private set; }
    public T6 IsSeniorCitizen { get; private set; }
    public T7 SlNo { get; private set; }
}

/// <summary>
/// Sixteen values: SlNo first, then the same fifteen fields, in the same order, that
/// DeducteeDetailRecord holds. The extra SlNo means equality also needs matching serial numbers,
/// and the two classes never compare equal.
/// </summary>
public sealed class DeducteeLineRecord<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16> : ValueRecord
{
    public DeducteeLineRecord(T1 value1, T2 value2, T3 value3, T4 value4, T5 value5, T6 value6, T7 value7, T8 value8, T9 value9, T10 value10, T11 value11, T12 value12, T13 value13, T14 value14, T15 value15, T16 value16)
        : base(value1, value2, value3, value4, value5, value6, value7, value8, value9, value10, value11, value12, value13, value14, value15, value16)
    {
        SlNo = value1;
        BranchCode = value2;
        ReferenceNo = value3;
        Name = value4;
        Pan = value5;
        Address1 = value6;
        Address2 = value7;
        Address3 = value8;
        Address4 = value9;
        City = value10;
        StateCode = value11;
        PinCode = value12;
        EmploymentFrom = value13;
        EmploymentTo = value14;
        Gender = value15;
        IsSeniorCitizen = value16;
    }

    public T1 SlNo { get; private set; }
    public T2 BranchCode { get; private set; }
    public T3 ReferenceNo { get; private set; }
    public T4 Name { get; private set; }
    public T5 Pan { get; private set; }
    public T6 Address1 { get; private set; }
    public T7 Address2 { get; private set; }
    public T8 Address3 { get; private set; }
    public T9 Address4 { get; private set; }
    public T10 City { get; private set; }
    public T11 StateCode { get; private set; }
    public T12 PinCode { get; private set; }
    public T13 EmploymentFrom { get; private set; }
    public T14 EmploymentTo { get; private set; }
    public T15 Gender { get; private set; }
    public T16 IsSeniorCitizen { get; private set; }
}

/// <summary>
/// Fifteen values, from BranchCode through IsSeniorCitizen. Where the address lines or City are
/// strings, a difference in case or in trailing spaces produces separate records, because string
/// equality is ordinal.
/// </summary>
public sealed class DeducteeDetailRecord<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15> : ValueRecord
{
    public DeducteeDetailRecord(T1 value1, T2 value2, T3 value3, T4 value4, T5 value5, T6 value6, T7 value7, T8 value8, T9 value9, T10 value10, T11 value11, T12 value12, T13 value13, T14 value14, T15 value15)
        : base(value1, value2, value3, value4, value5, value6, value7, value8, value9, value10, value11, value12, value13, value14, value15)
    {
        BranchCode = value1;
        ReferenceNo = value2;
        Name = value3;
        Pan = value4;
        Address1 = value5;
        Address2 = value6;
        Address3 = value7;
        Address4 = value8;
        City = value9;
        StateCode = value10;
        PinCode = value11;
        EmploymentFrom = value12;
        EmploymentTo = value13;
        Gender = value14;
        IsSeniorCitizen = value15;
    }

    public T1 BranchCode { get; private set; }
    public T2 ReferenceNo { get; private set; }
    public T3 Name { get; private set; }
    public T4 Pan { get; private set; }
    public T5 Address1 { get; private set; }
    public T6 Address2 { get; private set; }
    public T7 Address3 { get; private set; }
    public T8 Address4 { get; private set; }
    public T9 City { get; private set; }
    public T10 StateCode { get; private set; }
    public T11 PinCode { get; private set; }
    public T12 EmploymentFrom { get; private set; }
    public T13 EmploymentTo { get; private set; }
    public T14 Gender { get; private set; }
    public T15 IsSeniorCitizen { get; private set; }
}

/// <summary>
/// Fifteen values: RowNo, BranchCode, BranchId, CustomerID, DeducteeName, DeducteePAN,
/// DeducteePANReference, DeducteeCode, four address lines, City, StateID and Pincode. All of them
/// take part in equality, so lines with different RowNo values stay distinct even when every other
/// value matches.
/// </summary>
public sealed class BranchLine<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15> : ValueRecord
{
    public BranchLine(T1 value1, T2 value2, T3 value3, T4 value4, T5 value5, T6 value6, T7 value7, T8 value8, T9 value9, T10 value10, T11 value11, T12 value12, T13 value13, T14 value14, T15 value15)
        : base(value1, value2, value3, value4, value5, value6, value7, value8, value9, value10, value11, value12, value13, value14, value15)
    {
        RowNo = value1;
        BranchCode = value2;
        BranchId = value3;
        CustomerID = value4;
        DeducteeName = value5;
        DeducteePAN = value6;
        DeducteePANReference = value7;
        DeducteeCode = value8;
        Address1 = value9;
        Address2 = value10;
        Address3 = value11;
        Address4 = value12;
        City = value13;
        StateID = value14;
        Pincode = value15;
    }

    public T1 RowNo { get; private set; }
    public T2 BranchCode { get; private set; }
    public T3 BranchId { get; private set; }
    public T4 CustomerID { get; private set; }
    public T5 DeducteeName { get; private set; }
    public T6 DeducteePAN { get; private set; }
    public T7 DeducteePANReference { get; private set; }
    public T8 DeducteeCode { get; private set; }
    public T9 Address1 { get; private set; }
    public T10 Address2 { get; private set; }
    public T11 Address3 { get; private set; }
    public T12 Address4 { get; private set; }
    public T13 City { get; private set; }
    public T14 StateID { get; private set; }
    public T15 Pincode { get; private set; }
}

/// <summary>
/// Sixteen values, from DeducteeID through PartC, stored in argument order. Callers must list them
/// exactly as the parameters run, since swapping two same-typed values compiles and silently moves
/// data to the wrong property.
/// </summary>
public sealed class DeducteeInsertRow<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16> : ValueRecord
{
    public DeducteeInsertRow(T1 value1, T2 value2, T3 value3, T4 value4, T5 value5, T6 value6, T7 value7, T8 value8, T9 value9, T10 value10, T11 value11, T12 value12, T13 value13, T14 value14, T15 value15, T16 value16)
        : base(value1, value2, value3, value4, value5, value6, value7, value8, value9, value10, value11, value12, value13, value14, value15, value16)
    {
        DeducteeID = value1;
        BranchID = value2;
        ValidatingAuthority = value3;
        Name = value4;
        Pan = value5;
        PanReference = value6;
        Address1 = value7;
        Address2 = value8;
        Address3 = value9;
        Address4 = value10;
        City = value11;
        StateID = value12;
        PinCode = value13;
        ReferenceNo = value14;
        PartB = value15;
        PartC = value16;
    }

    public T1 DeducteeID { get; private set; }
    public T2 BranchID { get; private set; }
    public T3 ValidatingAuthority { get; private set; }
    public T4 Name { get; private set; }
    public T5 Pan { get; private set; }
    public T6 PanReference { get; private set; }
    public T7 Address1 { get; private set; }
    public T8 Address2 { get; private set; }
    public T9 Address3 { get; private set; }
    public T10 Address4 { get; private set; }
    public T11 City { get; private set; }
    public T12 StateID { get; private set; }
    public T13 PinCode { get; private set; }
    public T14 ReferenceNo { get; private set; }
    public T15 PartB { get; private set; }
    public T16 PartC { get; private set; }
}

/// <summary>
/// Eight values: SerialNumber, DesigPosition, DeducteeID, Designation, EmploymentFrom,
/// EmploymentTo, Gender and SeniorCitizen. The property here is named SeniorCitizen, not
/// IsSeniorCitizen as in the other records.
/// </summary>
public sealed class EmployeeSerialRow<T1, T2, T3, T4, T5, T6, T7, T8> : ValueRecord
{
    public EmployeeSerialRow(T1 value1, T2 value2, T3 value3, T4 value4, T5 value5, T6 value6, T7 value7, T8 value8)
        : base(value1, value2, value3, value4, value5, value6, value7, value8)
    {
        SerialNumber = value1;
        DesigPosition = value2;
        DeducteeID = value3;
        Designation = value4;
        EmploymentFrom = value5;
        EmploymentTo = value6;
        Gender = value7;
        SeniorCitizen = value8;
    }

    public T1 SerialNumber { get; private set; }
    public T2 DesigPosition { get; private set; }
    public T3 DeducteeID { get; private set; }
    public T4 Designation { get; private set; }
    public T5 EmploymentFrom { get; private set; }
    public T6 EmploymentTo { get; private set; }
    public T7 Gender { get; private set; }
    public T8 SeniorCitizen { get; private set; }
}

/// <summary>
/// Carries sixty-seven values under the positional names Item1 to Item67. Equality and hashing walk
/// all sixty-seven elements, so each comparison or hash costs more than for the small keys above.
/// </summary>
public sealed class DeductionDetailRecord<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41, T42, T43, T44, T45, T46, T47, T48, T49, T50, T51, T52, T53, T54, T55, T56, T57, T58, T59, T60, T61, T62, T63, T64, T65, T66, T67> : ValueRecord
{
    /// <summary>
    /// A caller must pass all sixty-seven values in order. The argument position is the only link
    /// to a property, since the Item names carry no meaning of their own.
    /// </summary>
    public DeductionDetailRecord(T1 value1, T2 value2, T3 value3, T4 value4, T5 value5, T6 value6, T7 value7, T8 value8, T9 value9, T10 value10, T11 value11, T12 value12, T13 value13, T14 value14, T15 value15, T16 value16, T17 value17, T18 value18, T19 value19, T20 value20, T21 value21, T22 value22, T23 value23, T24 value24, T25 value25, T26 value26, T27 value27, T28 value28, T29 value29, T30 value30, T31 value31, T32 value32, T33 value33, T34 value34, T35 value35, T36 value36, T37 value37, T38 value38, T39 value39, T40 value40, T41 value41, T42 value42, T43 value43, T44 value44, T45 value45, T46 value46, T47 value47, T48 value48, T49 value49, T50 value50, T51 value51, T52 value52, T53 value53, T54 value54, T55 value55, T56 value56, T57 value57, T58 value58, T59 value59, T60 value60, T61 value61, T62 value62, T63 value63, T64 value64, T65 value65, T66 value66, T67 value67)
        : base(value1, value2, value3, value4, value5, value6, value7, value8, value9, value10, value11, value12, value13, value14, value15, value16, value17, value18, value19, value20, value21, value22, value23, value24, value25, value26, value27, value28, value29, value30, value31, value32, value33, value34, value35, value36, value37, value38, value39, value40, value41, value42, value43, value44, value45, value46, value47, value48, value49, value50, value51, value52, value53, value54, value55, value56, value57, value58, value59, value60, value61, value62, value63, value64, value65, value66, value67)
    {
        // Item N always receives value N, which matches element N - 1 of the base array, so each
        // property and the element that Equals uses hold the same value.
        Item1 = value1;
        Item2 = value2;
        Item3 = value3;
        Item4 = value4;
        Item5 = value5;
        Item6 = value6;
        Item7 = value7;
        Item8 = value8;
        Item9 = value9;
        Item10 = value10;
        Item11 = value11;
        Item12 = value12;
        Item13 = value13;
        Item14 = value14;
        Item15 = value15;
        Item16 = value16;
        Item17 = value17;
        Item18 = value18;
        Item19 = value19;
        Item20 = value20;
        Item21 = value21;
        Item22 = value22;
        Item23 = value23;
        Item24 = value24;
        Item25 = value25;
        Item26 = value26;
        Item27 = value27;
        Item28 = value28;
        Item29 = value29;
        Item30 = value30;
        Item31 = value31;
        Item32 = value32;
        Item33 = value33;
        Item34 = value34;
        Item35 = value35;
        Item36 = value36;
        Item37 = value37;
        Item38 = value38;
        Item39 = value39;
        Item40 = value40;
        Item41 = value41;
        Item42 = value42;
        Item43 = value43;
        Item44 = value44;
        Item45 = value45;
        Item46 = value46;
        Item47 = value47;
        Item48 = value48;
        Item49 = value49;
        Item50 = value50;
        Item51 = value51;
        Item52 = value52;
        Item53 = value53;
        Item54 = value54;
        Item55 = value55;
        Item56 = value56;
        Item57 = value57;
        Item58 = value58;
        Item59 = value59;
        Item60 = value60;
        Item61 = value61;
        Item62 = value62;
        Item63 = value63;
        Item64 = value64;
        Item65 = value65;
        Item66 = value66;
        Item67 = value67;
    }

    /// <summary>
    /// Getters only expose the stored values. Nothing in this class writes them after the
    /// constructor, so a record's hash stays the same while it sits in a dictionary or set, as long
    /// as the objects it holds do not change.
    /// </summary>
    public T1 Item1 { get; private set; }
    public T2 Item2 { get; private set; }
    public T3 Item3 { get; private set; }
    public T4 Item4 { get; private set; }
    public T5 Item5 { get; private set; }
    public T6 Item6 { get; private set; }
    public T7 Item7 { get; private set; }
    public T8 Item8 { get; private set; }
    public T9 Item9 { get; private set; }
    public T10 Item10 { get; private set; }
    public T11 Item11 { get; private set; }
    public T12 Item12 { get; private set; }
    public T13 Item13 { get; private set; }
    public T14 Item14 { get; private set; }
    public T15 Item15 { get; private set; }
    public T16 Item16 { get; private set; }
    public T17 Item17 { get; private set; }
    public T18 Item18 { get; private set; }
    public T19 Item19 { get; private set; }
    public T20 Item20 { get; private set; }
    public T21 Item21 { get; private set; }
    public T22 Item22 { get; private set; }
    public T23 Item23 { get; private set; }
    public T24 Item24 { get; private set; }
    public T25 Item25 { get; private set; }
    public T26 Item26 { get; private set; }
    public T27 Item27 { get; private set; }
    public T28 Item28 { get; private set; }
    public T29 Item29 { get; private set; }
    public T30 Item30 { get; private set; }
    public T31 Item31 { get; private set; }
    public T32 Item32 { get; private set; }
    public T33 Item33 { get; private set; }
    public T34 Item34 { get; private set; }
    public T35 Item35 { get; private set; }
    public T36 Item36 { get; private set; }
    public T37 Item37 { get; private set; }
    public T38 Item38 { get; private set; }
    public T39 Item39 { get; private set; }
    public T40 Item40 { get; private set; }
    public T41 Item41 { get; private set; }
    public T42 Item42 { get; private set; }
    public T43 Item43 { get; private set; }
    public T44 Item44 { get; private set; }
    public T45 Item45 { get; private set; }
    public T46 Item46 { get; private set; }
    public T47 Item47 { get; private set; }
    public T48 Item48 { get; private set; }
    public T49 Item49 { get; private set; }
    public T50 Item50 { get; private set; }
    public T51 Item51 { get; private set; }
    public T52 Item52 { get; private set; }
    public T53 Item53 { get; private set; }
    public T54 Item54 { get; private set; }
    public T55 Item55 { get; private set; }
    public T56 Item56 { get; private set; }
    public T57 Item57 { get; private set; }
    public T58 Item58 { get; private set; }
    public T59 Item59 { get; private set; }
    public T60 Item60 { get; private set; }
    public T61 Item61 { get; private set; }
    public T62 Item62 { get; private set; }
    public T63 Item63 { get; private set; }
    public T64 Item64 { get; private set; }
    public T65 Item65 { get; private set; }
    public T66 Item66 { get; private set; }
    public T67 Item67 { get; private set; }
}

/// <summary>
/// Fifty-nine values under Item1 to Item59, built like DeductionDetailRecord but as a distinct
/// class. A DeductionDetailRow never equals a DeductionDetailRecord, even when their first
/// fifty-nine items match.
/// </summary>
public sealed class DeductionDetailRow<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41, T42, T43, T44, T45, T46, T47, T48, T49, T50, T51, T52, T53, T54, T55, T56, T57, T58, T59> : ValueRecord
{
    /// <summary>
    /// Takes its fifty-nine arguments in Item order. Each lands at the matching index of the base
    /// array: value N goes to element N - 1.
    /// </summary>
    public DeductionDetailRow(T1 value1, T2 value2, T3 value3, T4 value4, T5 value5, T6 value6, T7 value7, T8 value8, T9 value9, T10 value10, T11 value11, T12 value12, T13 value13, T14 value14, T15 value15, T16 value16, T17 value17, T18 value18, T19 value19, T20 value20, T21 value21, T22 value22, T23 value23, T24 value24, T25 value25, T26 value26, T27 value27, T28 value28, T29 value29, T30 value30, T31 value31, T32 value32, T33 value33, T34 value34, T35 value35, T36 value36, T37 value37, T38 value38, T39 value39, T40 value40, T41 value41, T42 value42, T43 value43, T44 value44, T45 value45, T46 value46, T47 value47, T48 value48, T49 value49, T50 value50, T51 value51, T52 value52, T53 value53, T54 value54, T55 value55, T56 value56, T57 value57, T58 value58, T59 value59)
        : base(value1, value2, value3, value4, value5, value6, value7, value8, value9, value10, value11, value12, value13, value14, value15, value16, value17, value18, value19, value20, value21, value22, value23, value24, value25, value26, value27, value28, value29, value30, value31, value32, value33, value34, value35, value36, value37, value38, value39, value40, value41, value42, value43, value44, value45, value46, value47, value48, value49, value50, value51, value52, value53, value54, value55, value56, value57, value58, value59)
    {
        Item1 = value1;
        Item2 = value2;
        Item3 = value3;
        Item4 = value4;
        Item5 = value5;
        Item6 = value6;
        Item7 = value7;
        Item8 = value8;
        Item9 = value9;
        Item10 = value10;
        Item11 = value11;
        Item12 = value12;
        Item13 = value13;
        Item14 = value14;
        Item15 = value15;
        Item16 = value16;
        Item17 = value17;
        Item18 = value18;
        Item19 = value19;
        Item20 = value20;
        Item21 = value21;
        Item22 = value22;
        Item23 = value23;
        Item24 = value24;
        Item25 = value25;
        Item26 = value26;
        Item27 = value27;
        Item28 = value28;
        Item29 = value29;
        Item30 = value30;
        Item31 = value31;
        Item32 = value32;
        Item33 = value33;
        Item34 = value34;
        Item35 = value35;
        Item36 = value36;
        Item37 = value37;
        Item38 = value38;
        Item39 = value39;
        Item40 = value40;
        Item41 = value41;
        Item42 = value42;
        Item43 = value43;
        Item44 = value44;
        Item45 = value45;
        Item46 = value46;
        Item47 = value47;
        Item48 = value48;
        Item49 = value49;
        Item50 = value50;
        Item51 = value51;
        Item52 = value52;
        Item53 = value53;
        Item54 = value54;
        Item55 = value55;
        Item56 = value56;
        Item57 = value57;
        Item58 = value58;
        Item59 = value59;
    }

    /// <summary>
    /// Read-only from outside. Item59 is the last property and also the last array element that the
    /// hash folds in.
    /// </summary>
    public T1 Item1 { get; private set; }
    public T2 Item2 { get; private set; }
    public T3 Item3 { get; private set; }
    public T4 Item4 { get; private set; }
    public T5 Item5 { get; private set; }
    public T6 Item6 { get; private set; }
    public T7 Item7 { get; private set; }
    public T8 Item8 { get; private set; }
    public T9 Item9 { get; private set; }
    public T10 Item10 { get; private set; }
    public T11 Item11 { get; private set; }
    public T12 Item12 { get; private set; }
    public T13 Item13 { get; private set; }
    public T14 Item14 { get; private set; }
    public T15 Item15 { get; private set; }
    public T16 Item16 { get; private set; }
    public T17 Item17 { get; private set; }
    public T18 Item18 { get; private set; }
    public T19 Item19 { get; private set; }
    public T20 Item20 { get; private set; }
    public T21 Item21 { get; private set; }
    public T22 Item22 { get; private set; }
    public T23 Item23 { get; private set; }
    public T24 Item24 { get; private set; }
    public T25 Item25 { get; private set; }
    public T26 Item26 { get; private set; }
    public T27 Item27 { get; private set; }
    public T28 Item28 { get; private set; }
    public T29 Item29 { get; private set; }
    public T30 Item30 { get; private set; }
    public T31 Item31 { get; private set; }
    public T32 Item32 { get; private set; }
    public T33 Item33 { get; private set; }
    public T34 Item34 { get; private set; }
    public T35 Item35 { get; private set; }
    public T36 Item36 { get; private set; }
    public T37 Item37 { get; private set; }
    public T38 Item38 { get; private set; }
    public T39 Item39 { get; private set; }
    public T40 Item40 { get; private set; }
    public T41 Item41 { get; private set; }
    public T42 Item42 { get; private set; }
    public T43 Item43 { get; private set; }
    public T44 Item44 { get; private set; }
    public T45 Item45 { get; private set; }
    public T46 Item46 { get; private set; }
    public T47 Item47 { get; private set; }
    public T48 Item48 { get; private set; }
    public T49 Item49 { get; private set; }
    public T50 Item50 { get; private set; }
    public T51 Item51 { get; private set; }
    public T52 Item52 { get; private set; }
    public T53 Item53 { get; private set; }
    public T54 Item54 { get; private set; }
    public T55 Item55 { get; private set; }
    public T56 Item56 { get; private set; }
    public T57 Item57 { get; private set; }
    public T58 Item58 { get; private set; }
    public T59 Item59 { get; private set; }
}
