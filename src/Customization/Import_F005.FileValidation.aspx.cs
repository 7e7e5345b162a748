/*
 * Validates uploaded import files and their fields for this page, and reports what fails.
 * IsValidated checks each row of a '||'-delimited file against the selected radio-button mode. It
 * fixes the quarter in hdnQuarter from the first row, then queries facades for deductors,
 * generated returns and locks. ValideFileStructureF15GH and ValideFileIncome check '|'-delimited
 * basic.txt and income.txt files and collect ErrorList entries. Field validators compare PAN,
 * e-mail, birth date, section and dates with the financial year in SessionHelper. Counters for
 * serial numbers and references persist in instance fields, so results depend on call order, and
 * errors are written as XML turned into HTML, or as zipped text files.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using Ionic.Zip;
using Jalsano;
using Jalsano.Framework;
using Jalsano.Framework.Exceptions;
using Jalsano.Framework.Utils;
using Jalsano.TDS;
using Jalsano.TDS.BusinessLayer;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessObjects.Form15GH;
using Jalsano.TDS.DataObjects;
using Jalsano.TDS.Facade;
using Jalsano.WebLicense;
using System.Text.RegularExpressions;

public partial class Customization_Import_F005 : BasePage
{

    /// <summary>
    /// Returns a running serial number kept in dedserialNo, restarted per code and per form id.
    /// With increment false it returns the current value unchanged. The first call, while
    /// dedsNoBranchCode holds "0", and any call with a different code seed the counter from sNo and
    /// return sNo + 1. For the same code, a change from a non-zero stored form id reseeds from sNo;
    /// otherwise sNo is ignored and the counter just advances. Example: (5, "A", true, 1) gives 6,
    /// again gives 7, then (5, "A", true, 2) gives 6 and (9, "B", true, 2) gives 10.
    /// </summary>
    private int GetDedSNo(int sNo, string code, bool increment, int formid)
    {
        if (increment == false)
        {
            return dedserialNo;
        }
        else if (dedsNoBranchCode == "0")
        {
            dedsNoBranchCode = code;
            dedformid = formid;
            dedserialNo = sNo;
            dedserialNo++;
            return dedserialNo;
        }
        else if (code != dedsNoBranchCode)
        {
            dedsNoBranchCode = code;
            dedformid = formid;
            dedserialNo = sNo;
            dedserialNo++;
        }
        else
        {
            // Reached only for a repeated code; a stored form id of 0 means none is recorded yet,
            // so the current one is adopted without reseeding.
            if (dedformid != 0)
            {
                if (dedformid != formid)
                {
                    dedformid = formid;
                    dedserialNo = sNo;
                }
            }
            else
            {
                dedformid = formid;
            }
            return ++dedserialNo;
        }
        // Reached after the new-code branch, which has already set the counter to sNo + 1.
        return dedserialNo;
    }
    /// <summary>
    /// GetSerialNo Genarate serial no for each row grouped by bank branch code 
    /// </summary>
    /// <param name="code"></param> Bank Branch Code
    /// <returns></returns> serial no for each row grouped by bank branch code
    /// 
    private int GetSerialNo(string code, int no)
    {
        // The counter lives in bsrcode and serialno between calls. On the first call, or whenever
        // the code differs from the previous one, it restarts at no, and the result is one more
        // than the stored value. Example: ("X", 0) gives 1, ("X", 0) gives 2, ("Y", 10) gives 11;
        // no is ignored while the code stays the same.
        if (bsrcode == "" && serialno == 0)
        {
            bsrcode = code;
            serialno = no;
        }
        if (code != bsrcode)
        {            
            bsrcode = code;
            serialno = no;
        }

        return ++serialno;
    }

    /// <summary>
    /// Builds a DataTable named after T with one column per public instance property, in the order
    /// GetProperties returns them, and one row per item filled by reflection. A Nullable&lt;X&gt;
    /// property gets a column of type X, because DataColumn does not accept Nullable types. An
    /// empty sequence yields the columns with no rows.
    /// </summary>
    private static DataTable ToNullDataTable<T>(IEnumerable<T> items)
    {
        DataTable dataTable = new DataTable(typeof(T).Name);

        //Get all the properties
        System.Reflection.PropertyInfo[] Props = typeof(T).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
        foreach (var prop in Props)
        {
            Type propertytype=prop.PropertyType;
            if (propertytype.IsGenericType && propertytype.GetGenericTypeDefinition().Equals(typeof(Nullable<>))) {
                    propertytype = new System.ComponentModel.NullableConverter(propertytype).UnderlyingType;
                }
            dataTable.Columns.Add(prop.Name, propertytype);

        }
        foreach (var item in items)
        {
            var values = new object[Props.Length];
            for (var i = 0; i < Props.Length; i++)
            {
                // Values are read in the same property order used for the columns, so the object
                // array lines up with the column list.
                values[i] = Props[i].GetValue(item, null);
            }
            dataTable.Rows.Add(values);
        }
        return dataTable;
    }
    /// <summary>
    /// Produces a placeholder reference: NOPAN followed by a counter padded to five digits, using
    /// sPanBranchCode and spanReference kept between calls. Consider a changed branch, or the first
    /// call while sPanBranchCode is 0. There, a panReference starting with NOPAN sets the counter
    /// to the five digits after the prefix plus one. Any other non-empty reference just advances
    /// the counter. On the same branch panReference is ignored and the counter advances by one.
    /// </summary>
    public string GetPanRefernce(string panReference, int branchCode)
    {
        if (sPanBranchCode != 0)
        {
            if (sPanBranchCode != branchCode)
            {
                sPanBranchCode = branchCode;
                if (panReference != string.Empty)
                {
                    if (panReference.IndexOf("NOPAN") == 0)
                    {
                        // Example: "NOPAN00042" gives 43 and the result "NOPAN00043". A reference
                        // starting with NOPAN but shorter than ten characters makes Substring
                        // throw.
                        spanReference = panReference.Substring(5, 5).ConvertToInt() + 1;
                    }
                    else
                    {
                        ++spanReference;
                    }
                }
                else
                {
                    // An empty reference on a new branch restarts numbering at 1, whereas on the
                    // first call an empty reference only advances the counter.
                    spanReference = 1;
                }
            }
            else
            {
                sPanBranchCode = branchCode;
                ++spanReference;
            }
        }
        else
        {
            sPanBranchCode = branchCode;
            if (panReference != string.Empty)
            {
                if (panReference.IndexOf("NOPAN") == 0)
                {
                    spanReference = panReference.Substring(5, 5).ConvertToInt() + 1;
                }
                else
                {
                    ++spanReference;
                }
            }
            else
            {
                    ++spanReference;
            }
            
        }
        string strspanReference=spanReference.ConvertToString();
        // Pads with leading zeros to five digits; a counter above 99999 is not cut, so 123456
        // gives "NOPAN123456".
        while (strspanReference.Length < 5)
        {
            strspanReference = "0" + strspanReference;
        }
        return "NOPAN" + strspanReference;
    }
    /// <summary>
    /// Create folder to store original and error files.
    /// </summary>
    private void CreateFolder(string path)
    {
        // Directory.CreateDirectory also builds any missing parent folders; the Exists test only
        // skips the call when the folder is already there.
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
    }

    /// <summary>
    /// Check dates and modify to dd/mm/yyyy format.
    /// </summary>
    /// <param name="hasDOBValue"type="string"></param> Value of DOB
    /// <param name="hasValidDOB"></param> Checks valid DOB
    /// <returns></returns> Modified DOB
    private string ValidateDOB(string hasDOBValue, out bool hasValidDOB)
    {
        //Declaration And Initialization of variables
        hasValidDOB = false;
        // The returned string is either the normalised date or an error text, and hasValidDOB, set
        // true only on the final success path, tells them apart. An input that is empty after
        // trimming comes back unchanged with the flag false.
        string txtDOB = string.Empty;
        // The age test is measured against the year in which the financial year ends, FinYear + 1,
        // whose 31 March appears in the message.
        int spFinYear = Convert.ToInt32(SessionHelper.Current.FinYear) + 1;
        int[] intDate = new int[3];
        string[] strDt = null;
        int intCnt = 0;
        txtDOB = hasDOBValue.Trim();
        if (txtDOB.Length > 0)
        {
            #region Checking different seperator for date field and storing them in string array of 3 element
            // Only the first separator found in this order is used, and it must appear after
            // position 0; a value containing none of them is rejected as not dd-MM-yyyy.
            if (txtDOB.IndexOf('/') > 0)
            {
                strDt = txtDOB.Split('/');
            }
            else if (txtDOB.IndexOf('\\') > 0)
            {
                strDt = txtDOB.Split('\\');
            }
            else if (txtDOB.IndexOf('.') > 0)
            {
                strDt = txtDOB.Split('.');
            }
            else if (txtDOB.IndexOf('-') > 0)
            {
                strDt = txtDOB.Split('-');
            }
            else if (txtDOB.IndexOf(',') > 0)
            {
                strDt = txtDOB.Split(',');
            }
            else if (txtDOB.IndexOf(' ') > 0)
            {
                strDt = txtDOB.Split(' ');
            }
            else
            {
                hasDOBValue = "Date should be in dd-MM-yyyy";
                return hasDOBValue;
            }
            #endregion

            #region Checked blank element, seperates date,month and year and calculatessum of dates for validation
            // Each part is parsed into intDate in turn. The intCnt1 bound stops a fourth part
            // before it can index past the three-element array, so such input is reported as not a
            // valid date.
            for (int intCnt1 = 0; intCnt1 < strDt.Length; intCnt1++)
            {
                if (strDt[intCnt1].Trim() == "")
                {
                    hasDOBValue = "Date should be in dd-MM-yyyy";
                    return hasDOBValue;
                }
                if (intCnt1 >= intDate.Length || !int.TryParse(strDt[intCnt1].Trim(), out intDate[intCnt++]))
                {
                    hasDOBValue = "Not a valid date";
                    return hasDOBValue;
                }
            }
            #endregion

            #region Checked if all date element are integer type
            // Fewer than three parts, such as "12/05", fail here; a zero part, as in "00/05/1960",
            // fails in the next loop.
            if (strDt.Length != 3)
            {
                hasDOBValue = "Not a valid date";
                return hasDOBValue;
            }
            for (int intDateLoop = 0; intDateLoop < intDate.Length; intDateLoop++)
            {
                if (intDate[intDateLoop] == 0)
                {
                    hasDOBValue = "Not a valid date";
                    return hasDOBValue;
                }
            }
            #endregion

            intDate[0] = intDate[0];
            intDate[1] = intDate[1];

            #region  Checked if length of date or month is not 2 then assign it 10 or 20 to it which becomes the date as dd/mm/yyyy
            for (int j = 0; j < intDate.Length; j++)
            {
                if (j == 0 || j == 1)
                {
                    if (intDate[j].ToString().Length == 1)
                    {
                        intDate[j] = 0 + intDate[j];
                    }

                }
                // A year written with one to three digits has 2000 added, so "60" becomes 2060,
                // which then fails the age test below; four-digit years are kept.
                if (j == 2)
                {
                    if (intDate[j].ToString().Length == 1)
                        intDate[j] = 2000 + intDate[j];
                    else if (intDate[j].ToString().Length == 2)
                        intDate[j] = 2000 + intDate[j];
                    else if (intDate[j].ToString().Length == 3)
                        intDate[j] = 2000 + intDate[j];

                }
            }
            #endregion

            #region Validation for different types of date format
            // The first test rejects someone who reaches 60 in the end year only after March. The
            // second rejects anyone younger, years before 1900 and impossible day or month
            // numbers, with February limited by year % 4 alone. Both return the same age message.
            // Example with FinYear 2023, end year 2024: 15/2/1964 passes, 15/4/1964 fails.
            for (int k = 0; k < intDate.Length; k++)
            {
                if ((spFinYear - intDate[2]) == 60 && intDate[1] > 3)
                {
                    hasDOBValue = "Specified Customer Age should be 60 year old end of the financial year 31-3-" + spFinYear;
                    return hasDOBValue;
                }
                else if (((spFinYear - intDate[2]) < 60) || (intDate[2] < 1900) || (intDate[0] < 1) || (intDate[0] > 31) || (intDate[1] < 1) || (intDate[1] > 12) || (((intDate[1] == 1 || intDate[1] == 3 || intDate[1] == 5 || intDate[1] == 7 || intDate[1] == 8 || intDate[1] == 10 || intDate[1] == 12) && intDate[0] > 31)) || (((intDate[1] == 4 || intDate[1] == 6 || intDate[1] == 9 || intDate[1] == 11) && intDate[0] > 30)) || (((intDate[2] % 4 == 0) && intDate[1] == 2 && intDate[0] > 29)) || ((intDate[2] % 4 != 0) && intDate[1] == 2 && intDate[0] > 28))
                {
                    hasDOBValue = "Specified Customer Age should be 60 year old end of the financial year 31-3-" + spFinYear;
                    return hasDOBValue;
                }
            }
            #endregion

            // The result carries no zero padding, so "05.02.1964" comes back as "5/2/1964".
            hasDOBValue = Convert.ToString(intDate[0]) + '/' + Convert.ToString(intDate[1]) + '/' + Convert.ToString(intDate[2]);
            hasValidDOB = true;
            return hasDOBValue;
        }
        return hasDOBValue;
    }


    private string ValidateEmailID(string EmailID)
    {
        string returnvalue = string.Empty;
        string returnvalueRex = "EmailID is not correct. ";
        if (EmailID.Trim().Length > 125)
        {
            return returnvalueRex + "EmailID should be of 125 characters.";
        }
        Regex rexBasedValidator = new Regex(@"^[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$");
        if (!rexBasedValidator.IsMatch(EmailID.Trim()))
            returnvalue = "Check for Email Address is in an valid format.";
        if (!string.IsNullOrEmpty(returnvalue))
            returnvalue = returnvalueRex + returnvalue;
        return returnvalue;
    }

    /// <summary>
    /// Validates PAN
    /// </summary>
    private string ValidatePAN(string pan)
    {
        // Returns an empty string for a valid PAN, otherwise "PAN entered is not correct."
        // followed by each failed rule. Length is measured after trimming, and any space ends the
        // check early. For a ten-character value, the five-letter, four-digit, one-letter pattern
        // can only match the whole string, in either letter case.
        string returnvalue = string.Empty;
        string wherePos = string.Empty;
        string returnvalueRex = "PAN entered is not correct.\n";
        if (pan.Trim().Length != 10)
        {
            return returnvalueRex + "PAN should be of 10 characters.";
        }
        Regex rexBasedValidator = new Regex(@"[A-Za-z]{5}\d{4}[A-Za-z]{1}");
        if (pan.Contains(" "))
        {
            return returnvalueRex + "PAN should not contain blank space(s).";
        }
        else if (!rexBasedValidator.IsMatch(pan))
            returnvalue = "Check for First 5 characters to be alphabets, characters in position from 6 to 9 should be numbers and 10th character should be alphabet";

        // The fourth character is checked even after the pattern failed, so both messages can be
        // joined. Example: "ABCPE1234F" passes, while "ABCXE1234F" matches the pattern but gets
        // the fourth-character message.
        wherePos = pan.Substring(3, 1);
        if ((wherePos.ToUpper() != "P") && (wherePos.ToUpper() != "H") &&
            (wherePos.ToUpper() != "C") && (wherePos.ToUpper() != "J") &&
            (wherePos.ToUpper() != "F") && (wherePos.ToUpper() != "A") &&
            (wherePos.ToUpper() != "T") && (wherePos.ToUpper() != "B") &&
            (wherePos.ToUpper() != "L") && (wherePos.ToUpper() != "G"))
            returnvalue += @"Fourth character of PAN should be either one of these
                                P - Personal/Individual, 
                                H - HUF, 
                                C - Company, 
                                J - Artificial Judicial Person, 
                                F - Firms, 
                                A - Association of People, 
                                T - Trusts, 
                                B - Body of Individual, 
                                L - Local Authority, 
                                G - Government";
        if (!string.IsNullOrEmpty(returnvalue))
            returnvalue = returnvalueRex + returnvalue;
        return returnvalue;
    }

    /// <summary>
    /// Check Paid Credited Discounted date which should lie within financial year.
    /// </summary>
    private bool ValidatePaidCreditedDate(DateTime value)
    {
        // Both ends are inclusive. With FinYear 2023 the window runs from 1 April 2023 to midnight
        // starting 31 March 2024, so only values at or before that instant pass.
        int financialYear = Convert.ToInt32(SessionHelper.Current.FinYear);
        DateTime minDate = new DateTime(financialYear, 4, 1);
        DateTime maxDate = new DateTime(financialYear + 1, 3, 31);
        if (value >= minDate && value <= maxDate)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Check Deducted date which should lie within financial year and before or equal to current date.
    /// </summary>
    private bool ValidateDeductedDate(DateTime value)
    {
        int financialYear = Convert.ToInt32(SessionHelper.Current.FinYear);
        DateTime minDate = new DateTime(financialYear, 4, 1);
        DateTime maxDate = new DateTime(financialYear + 1, 3, 31);
        // Uses the server's local clock, so a date later than now is rejected even inside the
        // financial year.
        DateTime today = DateTime.Now;
        if (value >= minDate && value <= maxDate && value <= today)
        {
            return true;
        }
        else
        {
            return false;
        }

    }

    /// <summary>
    /// Check Challan date which should lie before or equal to 31st May following the financial year.
    /// </summary>
    private bool ValidateChallanDate(DateTime value)
    {
        int financialYear = Convert.ToInt32(SessionHelper.Current.FinYear);
        // Only an upper bound applies: with FinYear 2023 any date up to 31 May 2024 passes,
        // however early.
        DateTime maxDate = new DateTime(financialYear + 1, 5, 31);
        return (value <= maxDate);
    }

    /// <summary>
    /// Check Credited date which should lie between Quarter date range.
    /// </summary>
    private bool ValidateCreditedDate(DateTime value)
    {
        // In non-TDS mode the quarter comes from the four radio buttons, staying 1 if none is
        // checked. Otherwise it comes from hdnQuarter, which IsValidated sets from the first row
        // before calling this; a non-numeric hidden value makes Convert.ToInt32 throw. The chosen
        // bounds are also left in minQuarterDate and maxQuarterDate.
        int radiochoice = 1;
        int financialYear = Convert.ToInt32(SessionHelper.Current.FinYear);
        if (rdbNonImportTDS.Checked)
        {
            if (rdbForm15GHQ1.Checked)
                radiochoice = 1;
            else if (rdbForm15GHQ2.Checked)
                radiochoice = 2;
            else if (rdbForm15GHQ3.Checked)
                radiochoice = 3;
            else if (rdbForm15GHQ4.Checked)
                radiochoice = 4;
        }
        else
        {
            radiochoice = Convert.ToInt32(hdnQuarter.Value);
        }

        // Quarter 4 lies in the next calendar year, and any other number falls back to quarter 1.
        // Example with FinYear 2023 and quarter 3: 15 November 2023 passes, 2 January 2024 fails.
        switch (radiochoice)
        {
            case 1:
                minQuarterDate = new DateTime(financialYear, 4, 1);
                maxQuarterDate = new DateTime(financialYear, 6, 30);
                break;
            case 2:
                minQuarterDate = new DateTime(financialYear, 7, 1);
                maxQuarterDate = new DateTime(financialYear, 9, 30);
                break;
            case 3:
                minQuarterDate = new DateTime(financialYear, 10, 1);
                maxQuarterDate = new DateTime(financialYear, 12, 31);
                break;
            case 4:
                minQuarterDate = new DateTime(financialYear + 1, 1, 1);
                maxQuarterDate = new DateTime(financialYear + 1, 3, 31);
                break;
            default:
                minQuarterDate = new DateTime(financialYear, 4, 1);
                maxQuarterDate = new DateTime(financialYear, 6, 30);
                break;
        }


        if (value >= minQuarterDate && value <= maxQuarterDate)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Maps a date to its quarter of the session's financial year by testing quarters 1 to 3 in
    /// turn, overwriting minQuarterDate and maxQuarterDate along the way. Every other date is
    /// returned as Quarter4, including dates outside the financial year. With FinYear 2023, 15
    /// August 2023 gives Quarter2 and 1 May 2022 gives Quarter4.
    /// </summary>
    public Quarter GetQuarter(DateTime taxDedDate)
    {
        int financialYear = Convert.ToInt32(SessionHelper.Current.FinYear);
        minQuarterDate = new DateTime(financialYear, 4, 1);
        maxQuarterDate = new DateTime(financialYear, 6, 30);
        if (taxDedDate >= minQuarterDate &&
                   taxDedDate <= maxQuarterDate)
        {
            return Quarter.Quarter1;
        }
        else
        {
            minQuarterDate = new DateTime(financialYear, 7, 1);
            maxQuarterDate = new DateTime(financialYear, 9, 30);
            if (taxDedDate >= minQuarterDate &&
                                   taxDedDate <= maxQuarterDate)
            {
                return Quarter.Quarter2;
            }
            else
            {
                minQuarterDate = new DateTime(financialYear, 10, 1);
                maxQuarterDate = new DateTime(financialYear, 12, 31);
                if (taxDedDate >= minQuarterDate && taxDedDate <= maxQuarterDate)
                {
                    return Quarter.Quarter3;
                }
                else
                {
                    return Quarter.Quarter4;
                }

            }
        }

    }
    /// <summary>
    /// Checks the length of the value against the limit for the given caption.
    /// Pincode must have 6 characters and MobileNo 10; other captions have a maximum length.
    /// </summary>
    private bool ValidateLength(string valueToCheck, string caption)
    {
        // Each test uses the trimmed length, and a caption not listed here always passes. For
        // Amount, ten or more characters fail, so "1234567890" is rejected.
        bool returnValue = true;
        if (caption == "Name" && valueToCheck.Trim().Length > 75)
            returnValue = false;
        if (caption == "Pincode" && valueToCheck.Trim().Length != 6)
            returnValue = false;
        if (caption == "Address" && valueToCheck.Trim().Length > 25)
            returnValue = false;
        if (caption == "Designation" && valueToCheck.Trim().Length > 20)
            returnValue = false;
        if (caption == "Phone" && valueToCheck.Trim().Length > 15)
            returnValue = false;
        if (caption == "MobileNo" && valueToCheck.Trim().Length != 10)
            returnValue = false;
        if (caption == "Amount" && valueToCheck.Trim().Length > 9 && valueToCheck != "0")
            returnValue = false;
        if (caption == "Nature" && valueToCheck.Trim().Length > 125)
            returnValue = false;
        return returnValue;
    }

    /// <summary>
    /// This function checks if string contains '^'.
    /// if it contains then returns false else true.
    /// </summary>
    private bool ValidateAlphaNumeric(string valueToCheck)
    {
        bool value = true;
        if (valueToCheck.Contains('^'))
        {
            value = false;
        }
        return value;
    }

    /// <summary>
    /// This function checks if code lies between 1 to 37  or
    /// if code equals 99 then returns true else false.
    /// </summary>
    private bool ValidateStateCode(int code)
    {
        bool validate = false;
        if ((code >= 1 && code <= 37) || code == 99)
        {
            validate = true;
        }
        return validate;
    }

    /// <summary>
    /// This function sets hasValidSection when section is any one of the below sections
    /// (194D only for financial years after 2016) and returns the section.
    /// </summary>
    private string ValidateSection(string Section, out bool hasValidSection)
    {
        // The section comes back unchanged in every case; only the out flag carries the result.
        // Matching is exact and case-sensitive, so "194a" fails.
        hasValidSection = false;
        int financialYear = Convert.ToInt32(SessionHelper.Current.FinYear);
        if (Section == "192A" || Section == "193" || Section == "194" || Section == "194A" || Section == "194DA" ||
            Section == "194EE" || Section == "194I")
        {
            hasValidSection = true;
            return Section;
        }
        else if (financialYear > 2016 && Section == "194D")
        {
            hasValidSection = true;
            return Section;
        }

        return Section;
    }

    /// <summary>
    /// Starts as valid. Only sections 194 and 194EE can fail, when PanType is anything other than
    /// "P"; the section string is returned unchanged either way.
    /// </summary>
    private string ValidateSectionPAN(string PanType, string Section, out bool hasValidSectionPAN)
    {
        hasValidSectionPAN = true;
        if (Section == "194" || Section == "194EE")
        {
            if(PanType != "P")
            {
                { hasValidSectionPAN = false; 
                    return Section;
                }
            }
        }
        return Section;

    }

    /// <summary>
    /// A branchID of -1 from GetBranchID is treated as not found. branchID still receives that
    /// value, so callers should read it only when this returns true.
    /// </summary>
    private bool ValidateBranchCode(string code, out int branchID)
    {
        bool isBranchCode = false;
        F003_ImportFacade objImport = new F003_ImportFacade();
        branchID = objImport.GetBranchID(code);
        if (branchID != -1)
        {
            isBranchCode = true;
        }
        return isBranchCode;

    }
    /// <summary>
    /// Takes a comma-separated list of paths and checks each one whose file name is basic.txt or
    /// income.txt; other names are skipped. In basic.txt, an empty file or blank row raises an
    /// alert and stops all checking, and a wrong part count adds one error and stops. Non-ASCII
    /// rows add errors but let the scan go on. Because errorList is shared and its total count is
    /// tested, errors already in it mark the structure invalid too.
    /// </summary>
    private void ValideFileStructureF15GH(List<ErrorList> errorList, string filePathF15GH, out bool hasValidStruct)
    {
        hasValidStruct = true;
        bool hasValidIncome;
        string[] strAllLinesBasic;
        #region(Check Valid Structure)

        string[] arrFilePath = filePathF15GH.Split(',');
        for (int i = 0; i < arrFilePath.Length; i++)
        {
            if (arrFilePath[i].Substring(arrFilePath[i].LastIndexOf("\\") + 1) == "basic.txt")
            {
                strAllLinesBasic = File.ReadAllLines(arrFilePath[i]);
                if (strAllLinesBasic.Length < 1)
                {
                    ShowAlertMessage("No Record(s) available to Import");
                    hasValidStruct= false;
                    return;
                }
                for (int intRowCount = 0; intRowCount < strAllLinesBasic.Length; intRowCount++)
                {
                    string[] strValues = { "|" };
                    string[] strDepositInfo = strAllLinesBasic[intRowCount].Split(strValues, StringSplitOptions.None);

                    if (strAllLinesBasic[intRowCount].Trim().Length == 0)
                    {
                        ShowAlertMessage("Blank Row is not Accepted.Check Row No." + (intRowCount + 1));
                        hasValidStruct = false;
                        return;
                    }

                    int expectedNoOfParameters = 16;
                        
                    // Splitting on '|' gives one part more than there are separators, so 16 parts
                    // means 15 separators; the message reports parts minus one. A line that starts
                    // with '|', as the error text files written below do, has an empty first part.
                    if (expectedNoOfParameters != strDepositInfo.Length )
                    {
                        errorList.Add(CreateErrorF15GH(intRowCount + 1, "Basic", "NA", "Invalid no. of parameters present in Row No." +
                                                    (intRowCount + 1) + ". Excepted parameters(excluding |) are 15" + ". No. of parameters present: "
                                                    + (strDepositInfo.Length - 1)));
                        hasValidStruct = false;
                        return;

                    }
                    // Any character outside space through DEL, tabs and accented letters included,
                    // counts as unknown.
                    if (Regex.IsMatch(strAllLinesBasic[intRowCount], @"[^\u0020-\u007F]"))
                    {
                        errorList.Add(CreateErrorF15GH(intRowCount + 1, "Basic", "NA", " Unknown characters found"));
                        hasValidStruct = false;
                    }
                }
                // check for any error
                if (errorList.Count() > 0)
                {
                    hasValidStruct = false;
                }
            }
            if (arrFilePath[i].Substring(arrFilePath[i].LastIndexOf("\\") + 1) == "income.txt")
            {
                // The income result replaces hasValidStruct. A basic.txt failure either returned
                // already or left entries in errorList, which ValideFileIncome counts, so it still
                // yields false.
                ValideFileIncome(errorList, arrFilePath[i], out hasValidIncome);
                if (hasValidIncome == true)
                {
                    hasValidStruct = true;

                }
                else 
                {
                    hasValidStruct = false;
                }
                           
            }

        }
        #endregion
    }
    /// <summary>
    /// Validates income.txt. An empty file or a zero-length row raises an alert and stops, but a
    /// row of only spaces is not caught here. Every other row must split on '|' into exactly 6
    /// parts and contain only characters from space through DEL. Failures add errors and the scan
    /// continues.
    /// </summary>
    private void ValideFileIncome(List<ErrorList> errorList, string filePath, out bool hasValidIncome)
    {
        hasValidIncome = true;
        string[] strValues = { "|"};
        string[] strAllLines = File.ReadAllLines(filePath);
        if (strAllLines.Length < 1)
        {
            ShowAlertMessage("No Record(s) available to Import");
            hasValidIncome = false;
            return;
        }
        for (int intRowCount = 0; intRowCount < strAllLines.Length; intRowCount++)
        {
            string[] strIncomeInfo = strAllLines[intRowCount].Split(strValues, StringSplitOptions.None);
            if ((strAllLines[intRowCount].Length) == 0)
            {
                ShowAlertMessage("Blank row not accepted check line No. " + (intRowCount + 1).ToString());
                hasValidIncome = false;
                return;
            }
            int expectedNoOfParameters = 6;
            if (expectedNoOfParameters != strIncomeInfo.Length)
            {
                errorList.Add(CreateErrorF15GH(intRowCount + 1, "Income", "NA", "Invalid no. of parameters present in Row No." +
                                            (intRowCount + 1) + ". Excepted parameters(excluding ^) are 6."
                                            + "No. of parameters present:" + strIncomeInfo.Length));
                hasValidIncome = false;
            }
            if (Regex.IsMatch(strAllLines[intRowCount], @"[^\u0020-\u007F]"))
            {
                errorList.Add(CreateErrorF15GH(intRowCount + 1, "Income", "NA", " Unknown characters found"));
                hasValidIncome = false;
            }

        }
        // check for any error
        if (errorList.Count() > 0)
        {
            // Counts the whole shared list, so errors added before this call also make the result
            // false.
            hasValidIncome = false;
        }
    }
    /// <summary>
    /// Checks a '||'-delimited file row by row and stops at the first problem, reporting it by
    /// alert; true comes back only when every row passes. Part 15 must fit the mode: not "N" for
    /// TDS import, and neither "Y" nor empty for non-TDS import. The first row sets hdnQuarter,
    /// which later rows and every database check then use.
    /// </summary>
    private bool IsValidated(string filePath)
    {
        int count = 0;
        bool isValidated = true;
        string[] strAllLines = File.ReadAllLines(filePath);
        if (strAllLines.Length == 0)
        {
            ShowAlertMessage("Blank File is not Accepted.\\nPlease Enter the Valid File");
            return false;
        }
        // count moves in step with intRowCount, so count == 0 marks the first row.
        for (int intRowCount = 0; intRowCount < strAllLines.Length; intRowCount++, count++)
        {
            string[] strValues = { "||" };
            // Splits on the two-character separator "||": 25 parts means 24 separators, and a
            // single '|' inside a value does not split it. Daily import needs 26 parts.
            string[] strDepositInfo = strAllLines[intRowCount].Split(strValues, StringSplitOptions.None);
            if (strAllLines[intRowCount].Trim().Length == 0)
            {
                ShowAlertMessage("Blank Row is not Accepted.Check Row No." + (intRowCount + 1).ToString());
                isValidated = false;
                break;
            }

            else if (Regex.IsMatch(strAllLines[intRowCount], @"[^\u0020-\u007F]"))
            {
                ShowAlertMessage("Unknown characters found in Row No." + (intRowCount + 1).ToString());
                isValidated = false;
                break;
            }

            else if (strDepositInfo.Length != (rdbDailyImport.Checked ? 26 : 25))
            {
                ShowAlertMessage("No. Of Expected Parameters are " + (rdbDailyImport.Checked ? 26 : 25) + " but input file have " + strDepositInfo.Length + " Parameters");
                isValidated = false;
                break;
            }

            else if (rdbImportTDS.Checked && Convert.ToString(strDepositInfo[14].ToUpper().Trim()) == "N")
            {
                ShowAlertMessage("Invalid file selected. Kindly provide file having TDS made details. In Line No " + (intRowCount + 1).ToString() + " and Parameter No. 15");
                isValidated = false;
                break;
            }
            else
            {
                if (rdbImportTDS.Checked && count == 0)
                {
                    // For TDS import the quarter comes from the date in part 17 of the first row;
                    // a value Convert.ToDateTime cannot read throws instead of raising an alert.
                    hdnQuarter.Value = ((int)GetQuarter(Convert.ToDateTime(strDepositInfo[16]))).ToString();
                    bool warningMessage;
                    warningMessage = Convert.ToBoolean(ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.TDSDeductor] == true ? true : false);
                    // warningMessage is the license's TDSDeductor access flag for the session's
                    // financial year; a branch with no deductor for that quarter fails the whole
                    // file.
                    int deductorCount = new DeductorFacade().GetDeductorCount(SessionHelper.Current.SelectedBranchID, Convert.ToInt32(hdnQuarter.Value), warningMessage);
                    if (deductorCount == 0)
                    {
                        ShowAlertMessage("Deductor details are not available for Selected Branch in specified Quarter");
                        isValidated = false;
                        break;
                    }
                }
                if (rdbDailyImport.Checked)
                {
                    // Daily import takes the quarter from the radio buttons, falling back to 4
                    // when none of the first three is checked, and skips the deductor check.
                    if (count == 0)
                        hdnQuarter.Value = (rdbForm15GHQ1.Checked) ? "1" : (rdbForm15GHQ2.Checked) ? "2" : (rdbForm15GHQ3.Checked) ? "3" : "4";
                }
                if (rdbNonImportTDS.Checked)
                {
                    if (count == 0)
                    {
                        // Non-TDS import takes the quarter the same way but also requires a
                        // deductor for it.
                        hdnQuarter.Value = (rdbForm15GHQ1.Checked) ? "1" : (rdbForm15GHQ2.Checked) ? "2" : (rdbForm15GHQ3.Checked) ? "3" : "4";
                        bool warningMessage;
                        warningMessage = Convert.ToBoolean(ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.TDSDeductor] == true ? true : false);
                        int deductorCount = new DeductorFacade().GetDeductorCount(SessionHelper.Current.SelectedBranchID, Convert.ToInt32(hdnQuarter.Value), warningMessage);
                        if (deductorCount == 0)
                        {
                            ShowAlertMessage("Deductor details are not available for Selected Branch in specified Quarter");
                            isValidated = false;
                            break;
                        }
                    }
                }
                if (rdbNonImportTDS.Checked)
                {
                    if (strDepositInfo[14].ToUpper().Trim() == "Y" || strDepositInfo[14].ToUpper().Trim() == "")
                    {
                        ShowAlertMessage("Invalid file selected. Kindly provide file having Non-TDS made details. In Line No " + (intRowCount + 1).ToString() + " and Parameter No. 15");
                        isValidated = false;
                        break;
                    }
                }
                if (rdbImportTDS.Checked && strDepositInfo[14].ToUpper() != "N")
                {
                    // Each TDS row must fall inside the quarter fixed by the first row, so a file
                    // spanning two quarters stops at the first row from the other quarter.
                    if (!ValidateCreditedDate(Convert.ToDateTime(strDepositInfo[16])))
                    {
                        ShowAlertMessage("Tax Ded. Date is out of Financial Year." + "RowNo." + (intRowCount + 1) + "Par. No is" + 17);
                        isValidated = false;
                        break;
                    }
                    else
                    {
                        // The generated-return and lock checks query the facades for every row,
                        // with the same branch, the same literal 2 and the same quarter each time.
                        if (new CommonFacade().IsEReturnGenerated(SessionHelper.Current.SelectedBranchID, 2, Convert.ToInt32(hdnQuarter.Value)))
                        {
                            ShowAlertMessage("E-Return is already generated for Selected Branch in specified Quarter");
                            isValidated = false;
                            break;
                        }
                    }
                    if (new ChallanFacade().LockUnlock(SessionHelper.Current.SelectedBranchID, 2,
                        Convert.ToInt32(hdnQuarter.Value)))
                    {
                        ShowAlertMessage("Specified quarter details has locked in Bulk Challan for selected Branch. Cannot Import");
                        isValidated = false;
                        break;
                    }
                }
                else
                {
                    // Daily and non-TDS rows only get the generated-return check, for the quarter
                    // taken from the radio buttons.
                    if (new CommonFacade().IsEReturnGenerated(SessionHelper.Current.SelectedBranchID, 2, Convert.ToInt32(hdnQuarter.Value)))
                    {
                        ShowAlertMessage("E-Return is already generated for Selected Branch in selected Quarter");
                        isValidated = false;
                        break;
                    }
                }
            }
        }
        return isValidated;
    }
    /// <summary>
    /// Overload for text values: it only tests that DateTime.TryParse, under the current culture,
    /// can read the string, with no range check.
    /// </summary>
    private bool ValidateChallanDate(string date)
    {
        DateTime challanDate;
        return DateTime.TryParse(date, out challanDate);
    }
    /// <summary>
    /// Converts the error list to a data set and generates the error file from it.
    /// </summary>
    private void GenerateErrorFile(List<ErrorList> errorList, string filePath)
    {
        // The list's element type is taken from its generic argument and passed to ListConvertor
        // with the list. The first resulting table is copied under the name Errors into a fresh
        // DataSet for the DataSet overload.
        DataSet errorset = ListConvertor.ConvertToDataSet(errorList.GetType().GetGenericArguments()[0],
                                                          errorList);
        DataSet errordataset = new DataSet();
        DataTable errordataTable = errorset.Tables[0].Copy();
        errordataTable.TableName = "Errors";
        errordataset.Tables.Add(errordataTable);
        GenerateErrorFile(errordataset, filePath);
        
    }
    private Boolean GenerateErrorFileF15GH(List<ErrorList> errorList)
    {
        // Same conversion as GenerateErrorFile, but the table is named Errors1 and the path comes
        // from the filePath field instead of a parameter; the method always returns false.
        DataSet errorset = ListConvertor.ConvertToDataSet(errorList.GetType().GetGenericArguments()[0],
                                                          errorList);
        DataSet errordataset = new DataSet();
        DataTable errordataTable = errorset.Tables[0].Copy();
        errordataTable.TableName = "Errors1";
        errordataset.Tables.Add(errordataTable);
        GenerateErrorFileF15GH(errordataset, filePath);
        return false;
    }
    private void GenerateErrorFileF15GH(DataSet errorset, string filepath)
    {
        // Writes Errors1.xml, with DocumentElement as root, into the parent folder of filepath. It
        // then turns that XML into Errors1.html with F15GH_ErrorList.xsl from the Customization
        // folder under the site root. When the stylesheet is absent no HTML is written here.
        DirectoryInfo parentDir = Directory.GetParent(filepath);
        string strPath = parentDir.FullName;
        errorset.DataSetName = "DocumentElement";
        errorset.WriteXml(strPath + "\\Errors1.xml"); // exports to xml
        string path = Server.MapPath("~") + "\\Customization\\F15GH_ErrorList.xsl";

            if (File.Exists(path) && File.Exists(strPath + "\\Errors1.xml"))
            {
                // XmlWriter.Create creates the HTML file, so the Exists test inside the block sees
                // it. The transform writes through this writer, which is flushed and closed when
                // the block ends.
                using (XmlWriter writer = XmlWriter.Create(strPath + "\\Errors1.html"))
                {
                    if (File.Exists(strPath + "\\Errors1.html"))
                    {
                        XslCompiledTransform xslTransform = new XslCompiledTransform();
                        XsltSettings settings = new XsltSettings();
                        // EnableScript lets the stylesheet run embedded script blocks, which
                        // XslCompiledTransform refuses by default.
                        settings.EnableScript = true;
                        xslTransform.Load(path, settings, null);
                        // Load the data file.
                        XPathDocument data = new XPathDocument(
                            strPath + "\\Errors1.xml");

                        // Perform the transformation.
                        xslTransform.Transform(data, writer);
                    }
                }
            }
        // The link is shown or hidden according to whether Errors1.html now exists in that folder.
        UpdateErrorLinkF15Gh(strPath + "\\Errors1.html");
    }

    private void GenerateErrorTextFileF15GH(List<Form15HBasic> errorListBaisc, List<Form15HIncome> errorListIncome, string filepath)
    {
        // The tests read the filePath field while the trimming applies to the parameter. When the
        // field names basic.txt or income.txt, the last nine characters, the length of
        // "basic.txt", are cut from filepath before its parent folder is taken.
        if (filePath.Substring(filePath.LastIndexOf("\\") + 1) == "basic.txt")
        {
            filepath = filepath.Substring(0, filepath.Length - 9);
        }
        if (filePath.Substring(filePath.LastIndexOf("\\") + 1) == "income.txt")
        {
            filepath = filepath.Substring(0, filepath.Length - 9);

        } 
        DirectoryInfo parentDir = Directory.GetParent(filepath);
        string strPath = parentDir.FullName;
        // An archive left over from earlier is removed first, so the later Exists test reflects
        // only this run's zip.
        if (File.Exists(strPath + "\\errorF15GH.zip"))
            File.Delete(strPath + "\\errorF15GH.zip");

        // Both text files are created, replacing earlier ones, even when a list is empty.
        StreamWriter basicWriter = new StreamWriter(strPath + "\\errorBasic.txt");
        StreamWriter incomeWriter = new StreamWriter(strPath + "\\errorIncome.txt");
        string basicLine = "";
        string incomeLine = "";
        foreach (Form15HBasic errBasic in errorListBaisc)
        {
            // Each line starts with '|' and holds 15 fields. PadRight and PadLeft only widen, so a
            // longer value keeps its full length and shifts the later columns. Example: an
            // AssesseeName of "RAM" takes 73 characters, "RAM" and 70 spaces. The mobile and
            // birth-date fields follow "| ", with a space.
            basicLine = "|"
                     + errBasic.BranchCode.ToString()
                     + "|"
                      + errBasic.CustomerID.ToString()
                      + "|"
                      + errBasic.AssesseeName.PadRight(73)
                      + "|"
                      + errBasic.AssesseePAN
                      + "|"
                      + errBasic.Forn15GH
                      + "|"
                      + errBasic.FlatDoorNo.PadRight(25)
                      + "|"
                      + errBasic.PremisesName.PadRight(25)
                      + "|"
                      + errBasic.RoadOrStreet.PadRight(25)
                      + "|"
                      + errBasic.LocalityOrArea.PadRight(25)
                      + "|"
                      + errBasic.CityOrTownOrDistrict.PadRight(25)
                      + "|"
                      + errBasic.StateCode.ToString().PadLeft(10)
                      + "|"
                      + errBasic.PinCode.PadRight(6)
                      + "|"
                      + errBasic.EmailID.PadRight(25)
                      + "| "
                      + errBasic.MobileNo.PadRight(15)
                      + "| "
                      + errBasic.AssesseeDOB.ToString().PadRight(10);

            basicWriter.WriteLine(basicLine);
        }
        basicWriter.Dispose();
        foreach (Form15HIncome errIncome in errorListIncome)
        {
            // Income lines pad codes and numbers on the left, and the doubled "||" leaves an empty
            // field before the amount.
            incomeLine = "|"
                    + errIncome.BranchCode.ToString().PadLeft(6)
                     + "|"
                     + errIncome.CustomerID.ToString().PadLeft(9)
                     + "|"
                     + errIncome.IdentificationNo.PadLeft(16)
                     + "|"
                     + errIncome.SectionName.PadLeft(4)
                     + "||"
                     + errIncome.AmtOfInc.ToString();
            incomeWriter.WriteLine(incomeLine);

        }
        incomeWriter.Dispose();
        if (File.Exists(strPath + "\\errorBasic.txt") && File.Exists(strPath + "\\errorIncome.txt"))
        {
            // The archive name is always errorF15GH.zip in the same folder, since the format
            // string contains no placeholder.
            string ZipToDownload = Path.Combine(strPath, string.Format("errorF15GH.zip", DateTime.Now.ToString("yyyymmDD")));
            using (ZipFile zip = new ZipFile())
            {
                // The empty second argument places both files at the root of the archive.
                zip.AddFile(strPath + "\\errorBasic.txt", "");
                zip.AddFile(strPath + "\\errorIncome.txt", "");
                zip.Save(ZipToDownload);
                zip.Dispose();
            }
            // The text files are deleted only once the zip exists, leaving the archive as the
            // single output.
            if (File.Exists(strPath + "\\errorF15GH.zip"))
            {
                File.Delete(strPath + "\\errorBasic.txt");
                File.Delete(strPath + "\\errorIncome.txt");
            }
        }


    }

    private void UpdateErrorLinkF15Gh(string errorfilePath)
    {
        // Builds the financial-year folder name from FinYear, so "2023" gives "2023-24", and
        // points the link at ~/UserFiles/2023-24/{branch}/KBImport/Errors1.html. Only visibility
        // depends on errorfilePath; the target is fixed by session values, so the HTML has to be
        // in that folder for the link to open it.
        var branchID = SessionHelper.Current.SelectedBranchID;
        var fin = SessionHelper.Current.FinYear;
        string finYr = fin + "-" + Convert.ToString(Convert.ToInt32(fin) + 1).Substring(2);
        if (File.Exists(errorfilePath))
        {
            hlnkOpenErrors.Visible = true;
            hlnkOpenErrors.Text = "View Error(s)";
            hlnkOpenErrors.NavigateUrl = @"~\UserFiles\" + finYr + "\\" + branchID + "\\KBImport\\" + "Errors1.html";
        }
        else
        {
            hlnkOpenErrors.Visible = false;
            hlnkOpenErrors.Text = string.Empty;
            hlnkOpenErrors.NavigateUrl = string.Empty;
        }

    }
    /// <summary>
    /// Creates and return Error object containing row and column no. and Description.
    /// </summary>
    private ErrorList CreateError(int rowNo, int columnNo, string description)
    {
        // Sets the numeric ColumnID; Detail and ColumnNo keep their defaults.
        ErrorList error = new ErrorList();
        error.RowNo = rowNo;
        error.ColumnID = columnNo;
        error.Description = description;
        return error;
    }
    private ErrorList CreateErrorF15GH(int rowNo, string Detail, string columnNo, string description)
    {
        // Used by the basic.txt and income.txt checks. Detail names the file section ("Basic" or
        // "Income"), ColumnNo is text ("NA" for row-level errors), and ColumnID is left unset.
        ErrorList error = new ErrorList();
        error.RowNo = rowNo;
        error.Detail = Detail;
        error.ColumnNo = columnNo;
        error.Description = description;
        return error;
    }
    /// <summary>
    /// Creates and return Warning message object containing row and column no. and Description.
    /// </summary>
    private ErrorList CreateWarning(string description)
    {
        // Only Description is filled, so a warning carries no row or column.
        ErrorList warning = new ErrorList();
        warning.Description = description;
        return warning;
    }
}
