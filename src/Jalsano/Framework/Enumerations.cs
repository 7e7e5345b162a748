namespace Jalsano.Framework
{
    public enum Quarter
    {
        /// <summary>
        /// No member is 0, so default(Quarter) is not a named quarter.
        /// </summary>
        Quarter1 = 1,
        Quarter2 = 2,
        Quarter3 = 3,
        Quarter4 = 4
    }

    /// <summary>
    /// Forms of the TDS returns; the value is the FORMID of the deductions.
    /// </summary>
    public enum FormType
    {
        /// <summary>
        /// Form16A has the same value 2 as Form26Q, so the two compare equal and the name printed
        /// for 2 may be either.
        /// </summary>
        Form26Q = 2,
        Form16A = 2,
        Form27Q = 3
    }

    public enum ModeOfPayment
    {
        BankChallan = 1,
        Cash = 2,
        INEPayment = 3
    }

    public enum Salutation
    {
        None = 0,
        Mr = 1,
        Mrs = 2,
        Ms = 3,
        Dr = 4
    }

    public enum Gender
    {
        Male = 0,
        Female = 1
    }

    public enum Month
    {
        January = 1,
        February = 2,
        March = 3,
        April = 4,
        May = 5,
        June = 6,
        July = 7,
        August = 8,
        September = 9,
        October = 10,
        November = 11,
        December = 12
    }

    /// <summary>
    /// Tax sections, by their SECTIONID in TAXSECTION.
    /// </summary>
    public enum Sections
    {
        Sec194J = 9
    }

    public enum Form16ANonDeductionReason
    {
        DonotRequiredTaxOnPayment = 2,
        HigherRateForPanNotAvbl = 3
    }
}
