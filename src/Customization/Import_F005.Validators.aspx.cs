/*
 * Provides the field checks for an import page. Length, delimiter, date, phone, email and numeric
 * range tests each return a bool, and a duplicate pass over imported salary rows returns ErrorList
 * entries. The checks read two pieces of page state: the hdnFinYear hidden field, which sets the
 * financial-year window, and the rdbSalaryBulkImport radio button, which switches message wording
 * between serial and reference numbers. GetMaxPanReference keeps its last value in panRef, so
 * repeated calls on one page instance give out rising placeholder references. Three small structs
 * pair branch codes with form, serial and PAN values and define value comparison and hashing over
 * them.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OleDb;
using System.Globalization;
using System.Linq;
using System.IO.Compression;
using System.Text.RegularExpressions;

using Excel;

using Ionic.Zip;

using Jalsano.BundleDataObjects;
using Jalsano.Framework;
using Jalsano.Framework.UI;

using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessObjects.Form15GH;
using Jalsano.TDS.BusinessObjects.Challan;
using Jalsano.TDS.BusinessObjects.Company;
using Jalsano.TDS.BusinessObjects.Exemption;
using Jalsano.TDS.BusinessObjects.JobDetails;
using Jalsano.TDS.BusinessObjects.Customization;
using Jalsano.TDS.DataObjects;
using Jalsano.TDS.Facade;

public partial class Customization_Import_F005 : BasePage
{
    string filePath = string.Empty;
    string filePathF15GH = string.Empty;
    string filename = string.Empty;

    /// <summary>
    /// Static fields are shared by every request and page instance in the application domain,
    /// unlike the instance fields around them, which last for one request.
    /// </summary>
    private static string bsrcode = "";
    private static int serialno = 0;
    private static int spanReference = 0;
    private static int sPanBranchCode = 0;

    List<ErrorList> warnErrorList = new List<ErrorList>();
    List<NICBDeduction> warningDedList = new List<NICBDeduction>();

    private static string dedsNoBranchCode = "0";

    private static int dedserialNo = 0;

    private static int dedformid = 0;

    private static int rowNo = 0;

    private static int _quarter = 0;

    private static string _fileName = string.Empty;

    /// <summary>
    /// Culture object for day-first date parsing; the ValidateDate overloads below parse with the
    /// current culture, not this one.
    /// </summary>
    IFormatProvider provider = new System.Globalization.CultureInfo("en-GB", true);

    /// <summary>
    /// Read from application settings once, when the class is first used, and shared from then on.
    /// </summary>
    private static string queuePath = ConfigurationManager.AppSettings["MSMQExImportName"];

    SecureRandom Random = new SecureRandom();
    string Key = "";
    string brimpPath = string.Empty;
    /// <summary>
    /// Holds the last value given out by GetMaxPanReference. An empty string means no reference has
    /// been issued yet on this page instance.
    /// </summary>
    private string panRef = "";

    /// <summary>
    /// Both checks use the trimmed text, so "  abc  " counts as 3 characters. A blank value fails
    /// only when isMandatory is set. With length 5, "abcdef" fails and "abcde" passes. A null input
    /// throws at Trim.
    /// </summary>
    private bool ValidateLength(string stringToCheck, int length, bool isMandatory, out string description)
    {
        if (isMandatory && stringToCheck.Trim().Length == 0)
        {
            description = "Field cannot be empty";
            return false;
        }
        else if (stringToCheck.Trim().Length > length)
        {
            description = string.Format("Length should be less than {0} characters", length);
            return false;
        }
        description = "";
        return true;
    }

    /// <summary>
    /// Returns true only when the value holds no '^' character, so the empty string passes.
    /// </summary>
    public bool ValidateDelimiter(string value)
    {
        int myIndex = value.IndexOf('^');
        if (myIndex == -1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The first call stores and returns pan unchanged. After that, each call increments the number
    /// in panRef and returns a new "NOPAN" reference.
    /// </summary>
    private string GetMaxPanReference(string pan)
    {
        if (panRef == "")
        {
            panRef = pan;
        }
        else
        {
            // Drops the first five characters and parses the rest as an integer. The stored value
            // must therefore have digits from index 5 on, or Convert.ToInt32 throws.
            panRef = panRef.Substring(5);
            panRef = (Convert.ToInt32(panRef) + 1).ToString();
            // Left-pads to at least five digits. For example, "NOPAN00041" gives 41 + 1 = 42,
            // which becomes "00042" and then "NOPAN00042". A value of 100000 or more keeps all of
            // its digits.
            while (panRef.Length < 5)
            {
                panRef = ("0" + panRef);
            }
            panRef = "NOPAN" + panRef;
        }
        return panRef;
    }

    /// <summary>
    /// Checks only that the text parses under the current culture, with no range limits.
    /// </summary>
    private bool ValidateDate(string dateToValidate)
    {
        DateTime parsedDateTime;
        if (DateTime.TryParse(dateToValidate, out parsedDateTime))
        {
            return true; // Valid
        }
        else
        {
            return false; // Incorrect Format
        }
    }

    /// <summary>
    /// Accepts dates from 1 April of the hdnFinYear year to 31 March of the next year, inclusive.
    /// For 2023 that is 1 Apr 2023 to 31 Mar 2024. The text must parse, or Convert.ToDateTime
    /// throws.
    /// </summary>
    private bool ValidateDate(string dateToValidate, bool currentFinancialYear)
    {
        DateTime minDate = new DateTime(Common.ConvertToInt(hdnFinYear.Value), 4, 1);
        // The upper bound is midnight at the start of 31 March, so a value with a later time on
        // that day falls outside.
        DateTime maxDate = new DateTime(Common.ConvertToInt(hdnFinYear.Value) + 1, 3, 31);
        if (Convert.ToDateTime(dateToValidate) >= minDate && Convert.ToDateTime(dateToValidate) <= maxDate)
        {
            return true; // belongs to current financial year
        }
        else
        {
            return false; // doesn't belong to current financial year
        }
    }

    /// <summary>
    /// Equal from and to dates pass. Either string failing to parse throws.
    /// </summary>
    private bool ValidateDate(string employmentFrom, string employmentTo)
    {
        // To Date must be greater than or equal to from date
        return ((Convert.ToDateTime(employmentTo)) >= (Convert.ToDateTime(employmentFrom)));
    }

    // Method to validate that user has provided only digits in the phone field.
    private bool ValidatePhoneNumber(string strNumber)
    {
        // The pattern matches any non-digit character, so a match means failure. An empty string
        // has no match and passes.
        Regex regex = new Regex("[^0-9]");
        return (!regex.IsMatch(strNumber));
    }

    // Method to validate email address.
    private bool ValidateEmail(string emailCheck)
    {
        // The local part allows letters, digits, underscore, hyphen and dot. The domain is either
        // a bracketed dotted-number form or dot-ended labels, followed by 2 to 4 letters or 1 to 3
        // digits and an optional closing bracket.
        string desiredEmailPattern = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" +
            @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" +
            @".)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";

        Regex regexCompare = new Regex(desiredEmailPattern);
        return regexCompare.IsMatch(emailCheck);
    }

    /// <summary>
    /// Accepts parsed values from 0 up to, but not including, 100,000,000,000. "-1" fails, and so
    /// does text that does not parse.
    /// </summary>
    private bool ValidateDecimalNumber(string decimalNumber)
    {
        double tempStore;
        bool canConvert = false;

        bool result = double.TryParse(decimalNumber, out tempStore);
        if (result)
        {
            if (tempStore < 100000000000 && tempStore >= 0)
            {
                canConvert = true;
            }
            else
            {
                canConvert = false;
            }
        }
        else
        {
            canConvert = false;
        }
        return canConvert;
    }

    /// <summary>
    /// Uses the same upper bound as the single-argument overload. When allowNegative is true there
    /// is no lower bound, so "-5000" passes.
    /// </summary>
    private bool ValidateDecimalNumber(string decimalNumber, bool allowNegative)
    {
        double tempStore;
        bool canConvert = false;

        bool result = double.TryParse(decimalNumber, out tempStore);
        if (result)
        {
            if (allowNegative)
            {
                if (tempStore < 100000000000)
                {
                    canConvert = true;
                }
                else
                {
                    canConvert = false;
                }
            }
            else if (tempStore < 100000000000 && tempStore >= 0)
            {
                canConvert = true;
            }
            else
            {
                canConvert = false;
            }
        }
        else
        {
            canConvert = false;
        }
        return canConvert;
    }

    /// <summary>
    /// Accepts values from 0 to 999,999,999 inclusive. "1000000000" fails.
    /// </summary>
    private bool ValidateDecimalHundredCroreNo(string decimalNumber)
    {
        double tempStore;
        bool canConvert = false;

        bool result = double.TryParse(decimalNumber, out tempStore);
        if (result)
        {
            if (tempStore <= 999999999d && tempStore >= 0)
            {
                canConvert = true;
            }
            else
            {
                canConvert = false;
            }
        }
        else
        {
            canConvert = false;
        }
        return canConvert;
    }

    /// <summary>
    /// Runs two sorted passes that compare each row with the first row of its group, not with the
    /// previous row. Every row that differs gets its own error. An empty list returns no errors.
    /// </summary>
    private List<ErrorList> ValidateDuplicateRecords(List<ImportExportSalary> listOfSalary)
    {
        List<ErrorList> myErrorList = new List<ErrorList>();
        if (listOfSalary.Count == 0)
        {
            return myErrorList;
        }
        // Added to RowNo only inside the message text, so RowNo 2 is reported as sheet row 6. The
        // ErrorList.RowNo field keeps the raw value.
        int excelRow = 4;
        // Sorting by name and then PAN places identical name/PAN pairs next to each other. LINQ
        // orderby is stable, so the reference row is the earliest one from the input in each
        // group.
        List<ImportExportSalary> tempListOfSalary = (from item in listOfSalary
                                                     orderby item.employee.DeducteeName, item.employee.PAN
                                                     select item).ToList<ImportExportSalary>();// sort the list
        int tempRowNo = tempListOfSalary[0].employee.RowNo;
        int tempSerial = tempListOfSalary[0].employee.SerialNumber;
        string tempName = tempListOfSalary[0].employee.DeducteeName;
        string tempPan = tempListOfSalary[0].employee.PAN;
        for (int i = 1; i < tempListOfSalary.Count; i++)
        {
            // Within a name/PAN group, any serial number that differs from the reference row's
            // serial is reported against the "Employee Serial No" column.
            if (tempName == tempListOfSalary[i].employee.DeducteeName && tempPan == tempListOfSalary[i].employee.PAN)
            {
                if (tempSerial != tempListOfSalary[i].employee.SerialNumber)
                {
                    myErrorList.Add(new ErrorList()
                    {
                        RowNo = tempListOfSalary[i].employee.RowNo,
                        ColName = "Employee Serial No",
                        ColumnID = 1,
                        Description = rdbSalaryBulkImport.Checked ? string.Format("Employee Reference No. Mismatch Found; For Employee : {0} in reference row {1}, Serial No. given is '{2}'; In row {3} Serial No. is given as '{4}'", tempName, tempRowNo + excelRow, tempSerial, tempListOfSalary[i].employee.RowNo + excelRow, tempListOfSalary[i].employee.SerialNumber) : string.Format("Employee Serial No. Mismatch Found; For Employee : {0} in reference row {1}, Serial No. given is '{2}'; In row {3} Serial No. is given as '{4}'", tempName, tempRowNo + excelRow, tempSerial, tempListOfSalary[i].employee.RowNo + excelRow, tempListOfSalary[i].employee.SerialNumber)
                    });
                }
            }
            else
            {
                // A new name/PAN pair starts a new group, and its row becomes the reference for
                // the rows that follow.
                tempRowNo = tempListOfSalary[i].employee.RowNo;
                tempSerial = tempListOfSalary[i].employee.SerialNumber;
                tempName = tempListOfSalary[i].employee.DeducteeName;
                tempPan = tempListOfSalary[i].employee.PAN;
            }
        }
        // The second pass groups by serial number to catch the reverse case: one serial used with
        // different names or PANs.
        tempListOfSalary = (from item in listOfSalary
                            orderby item.employee.SerialNumber
                            select item).ToList<ImportExportSalary>();// sort the list
        tempRowNo = tempListOfSalary[0].employee.RowNo;
        tempSerial = tempListOfSalary[0].employee.SerialNumber;
        tempName = tempListOfSalary[0].employee.DeducteeName;
        tempPan = tempListOfSalary[0].employee.PAN;
        for (int i = 1; i < tempListOfSalary.Count; i++)
        {
            if (tempSerial == tempListOfSalary[i].employee.SerialNumber)
            {
                // A row can receive both a name error and a PAN error, because the two checks are
                // independent.
                if (tempName != tempListOfSalary[i].employee.DeducteeName)
                {
                    myErrorList.Add(new ErrorList()
                    {
                        RowNo = tempListOfSalary[i].employee.RowNo,
                        ColName = "Employee Name",
                        ColumnID = 3,
                        Description = rdbSalaryBulkImport.Checked ? string.Format("Name Mismatch Found; For Reference No: {0} in reference row {1}, Name given is '{2}'; In row {3} name is given as '{4}'", tempSerial, tempRowNo + excelRow, tempName, tempListOfSalary[i].employee.RowNo + excelRow, tempListOfSalary[i].employee.DeducteeName) : string.Format("Name Mismatch Found; For Serial No: {0} in reference row {1}, Name given is '{2}'; In row {3} name is given as '{4}'", tempSerial, tempRowNo + excelRow, tempName, tempListOfSalary[i].employee.RowNo + excelRow, tempListOfSalary[i].employee.DeducteeName)
                    });
                }
                if (tempPan != tempListOfSalary[i].employee.PAN)
                {
                    myErrorList.Add(new ErrorList()
                    {
                        RowNo = tempListOfSalary[i].employee.RowNo,
                        ColName = "PAN",
                        ColumnID = 4,
                        Description = string.Format("PAN Mismatch Found; For Employee Name: '{0}' in reference row {1}, PAN given is '{2}'; In row {3} PAN is given as '{4}'", tempName, tempRowNo + excelRow, tempPan, tempListOfSalary[i].employee.RowNo + excelRow, tempListOfSalary[i].employee.PAN)
                    });
                }
            }
            else
            {
                tempRowNo = tempListOfSalary[i].employee.RowNo;
                tempSerial = tempListOfSalary[i].employee.SerialNumber;
                tempName = tempListOfSalary[i].employee.DeducteeName;
                tempPan = tempListOfSalary[i].employee.PAN;
            }
        }
        return myErrorList;
    }

    #region Import Section

    /// <summary>
    /// Key for a branch import record. DeducteeID takes no part in equality or hashing.
    /// </summary>
    struct Branch
    {
        public string ReferenceNo { get; set; }
        public string Name { get; set; }
        public string Pan { get; set; }
        public string BranchCode { get; set; }
        public int DeducteeID { get; set; }
        public int SerialNo { get; set; }
        public int FormID { get; set; }

        /// <summary>
        /// Both ReferenceEquals checks box the struct values into separate objects, so neither
        /// returns early. The result comes from comparing the string and int fields, and the string
        /// comparison throws if ReferenceNo, Name, Pan or BranchCode is null.
        /// </summary>
        public bool Equals(Branch other)
        {
            if (Object.ReferenceEquals(other, null)) return false;
            if (Object.ReferenceEquals(this, other)) return false;

            return ReferenceNo.Equals(other.ReferenceNo) && Name.Equals(other.Name) && Pan.Equals(other.Pan) && BranchCode.Equals(other.BranchCode) && SerialNo.Equals(other.SerialNo) && FormID.Equals(other.FormID);
        }

        /// <summary>
        /// Hashes a subset of the fields that Equals compares, so two values that are equal always
        /// hash alike. XOR means swapped equal inputs also collide.
        /// </summary>
        public override int GetHashCode()
        {
            int hashReferenceNo = ReferenceNo == null ? 0 : ReferenceNo.GetHashCode();
            int hashBranchCode = BranchCode == null ? 0 : BranchCode.GetHashCode();
            int hashSerialNo = SerialNo.GetHashCode();
            int hashFormID = FormID.GetHashCode();
            return hashReferenceNo ^ hashBranchCode ^ hashSerialNo ^ hashFormID;
        }
    }

    /// <summary>
    /// A smaller key of PAN, branch code, form and serial.
    /// </summary>
    struct BranchOther
    {
        public string Pan { get; set; }
        public string BranchCode { get; set; }
        public int FormID { get; set; }
        public int SerialNo { get; set; }
        /// <summary>
        /// Compares all four fields. Pan or BranchCode being null on this instance throws.
        /// </summary>
        public bool Equals(BranchOther other)
        {
            if (Object.ReferenceEquals(other, null)) return false;
            if (Object.ReferenceEquals(this, other)) return false;

            return Pan.Equals(other.Pan) && BranchCode.Equals(other.BranchCode) && FormID.Equals(other.FormID) && SerialNo.Equals(other.SerialNo);
        }

        /// <summary>
        /// BranchCode is left out of the hash, so values differing only by branch share a hash code
        /// while Equals still tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            int hashPan = Pan == null ? 0 : Pan.GetHashCode();
            int hashFormID = FormID.GetHashCode();
            int hashSerial = SerialNo.GetHashCode();
            return hashPan ^ hashFormID ^ hashSerial;
        }
    }

    /// <summary>
    /// Identifies a branch within a form.
    /// </summary>
    public struct ImportBranch
    {
        public string BranchCode { get; set; }
        public int FormID { get; set; }

        /// <summary>
        /// The ReferenceEquals checks never return early, because each boxes to a new object.
        /// Equality rests on BranchCode and FormID.
        /// </summary>
        public bool Equals(ImportBranch branch)
        {
            if (Object.ReferenceEquals(branch, null)) return false;
            if (Object.ReferenceEquals(this, branch)) return false;
            return BranchCode.Equals(branch.BranchCode) && FormID.Equals(branch.FormID);
        }

        /// <summary>
        /// A null BranchCode hashes as 0, so the hash reduces to the FormID hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hashBranchCode = BranchCode == null ? 0 : BranchCode.GetHashCode();
            int hashFormID = FormID.GetHashCode();
            return hashBranchCode ^ hashFormID;
        }
    }

    #endregion
}
