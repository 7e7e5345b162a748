/*
 * Reads a text file whose lines hold "||"-separated deduction fields and checks each field in a
 * fixed order, with the checks chosen by the page's radio buttons (TDS import, non-TDS import, or
 * daily multi-branch import). Each line becomes one LORVIBEXDeduction with its own challan and
 * Form16A objects, and each bad field adds an ErrorList row with its line and field number. Lines
 * with a negative payment, or a payment below the tax deducted, also go to warningDedList. If any
 * error was found, an "Errors" file is produced and the import stops. Otherwise daily imports are
 * bulk-saved in branch batches and summarised to a text log, while other modes call
 * SendMessageToQueue.
 */
#region USING DIRECTIVES
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using Jalsano.Framework;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessObjects.Customization;

using Framework = Jalsano.Framework;

#endregion

public partial class Customization_Import_F005 : BasePage
{
    #region OTHER THAN IMPORT
    /// <summary>
    /// For Import Other Format
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    private bool ImportOther(string path, bool OverrideExistingRecords)
    {
        string[] fileLines;
        // Receives one deduction per file line, including lines that failed checks. This is
        // harmless because any error stops the import before the list is used.
        List<LORVIBEXDeduction> lorvibexDedList = new List<LORVIBEXDeduction>();
        List<ErrorList> errorList = new List<ErrorList>();
        // Holds the challan-date limit as dd/MM/yyyy text. It is used only in the error message
        // for a rejected challan date.
        string maxChallanDate;
        
        // Looks up the deductor's state once, to use later when a non-daily line leaves its state
        // field blank. Daily import passes 1 instead of the session's selected branch.
        int stateId = new DeductorFacade().GetDeductorState(
            rdbDailyImport.Checked ? 1 : SessionHelper.Current.SelectedBranchID);

        // The limit is day 31 of month 5 in the year after the session's FinYear. It is only used
        // as text in the challan-date error message.
        DateTime selectedDate = new DateTime(Convert.ToInt32(SessionHelper.Current.FinYear) + 1, 5, 31);
        maxChallanDate = selectedDate.ToString("dd/MM/yyyy");
        fileLines = File.ReadAllLines(path);
        // StringSplitOptions.None keeps empty fields, so every field keeps its fixed position even
        // when blank (for example an empty PAN).
        string[] separator = { "||" };

        // Takes characters 3 and 4 of the first line's tax deducted date, which is the MM part of
        // a dd/MM/yyyy value. That field is index 16, or index 17 for daily import, because daily
        // lines carry an extra leading branch field.
        monthId = rdbDailyImport.Checked ? Framework.Common.ConvertToInt(fileLines[0].Split(separator, StringSplitOptions.None)[17].Substring(3, 2)) : Framework.Common.ConvertToInt(fileLines[0].Split(separator, StringSplitOptions.None)[16].Substring(3, 2));
        int quarter = 0;

        // Lookup data is loaded once before the loop and reused for every line: bank country codes
        // for the section 195 state field, tax sections, and the branch table.
        List<CountryCode> bankCountryCodeList = new F007_ImportFacade().GetAllBankCountryCode();
        List<TaxSections> taxSecList = new TaxSectionFacade().GetTaxSections();
        branchTable = new F006_ImportFacade().BranchTable();

        List<SectionEntry<int, string, int>> sectionList = taxSecList.Where(tax => tax.FormType == Framework.FormType.Form16A && tax.SectionId != 15)
            .Select(tax => new SectionEntry<int,string,int>(tax.SectionId, tax.SectionName, (int)tax.FormType)).ToList();

        // For daily import, collects the distinct branch codes found in the file and asks for
        // their Form16A serial numbers for the chosen quarter.
        if (rdbDailyImport.Checked == true)
        {
            // The fourth quarter is the fallback when none of the first three quarter buttons is
            // checked.
            quarter = rdbForm15GHQ1.Checked == true ? 1 : rdbForm15GHQ2.Checked == true ? 2 : rdbForm15GHQ3.Checked == true ? 3 : 4;
            _quarter = quarter;

            // The branch code is the first field after the first "^", minus its leading character.
            // If "^" is missing, IndexOf returns -1 and the whole line is used.
            List<ImportBranch> importBranches = fileLines.Select(line => new ImportBranch
            {
                BranchCode = line.Substring(line.IndexOf("^") + 1).Split(separator, StringSplitOptions.None)[0].Substring(1).Trim(),
                FormID = (int)FormType.Form16A
            })
            .Distinct()
            .ToList();
            // Builds a comma-led list such as ",101,102" for GetTextFilesDeductionSerialNo.
            string branchCodes = "";
            foreach (ImportBranch branch in importBranches)
            {
                branchCodes += "," + branch.BranchCode;
            }

            DataTable dtQuarterBranchDED = new DeductionFacade().GetTextFilesDeductionSerialNo(branchCodes, quarter);

            dtQuarterBranchDED.AsEnumerable()
                .Where(sno => sno.Field<int>("FORMID") == (int)FormType.Form16A)
                .Select(sno => sno.Field<int>("SERIALNO")).FirstOrDefault();
        }

        // Each file line becomes one record. Error and warning line numbers are i + 1, so they
        // count from 1.
        for (int i = 0; i < fileLines.Length; i++)
        {
            LORVIBEXDeduction lorvibexDed = new LORVIBEXDeduction();
            LORVIBEXDeduction warningDed = new LORVIBEXDeduction();


            // warnError is reset for each line, so only this line's payment checks decide whether
            // warningDed is kept.
            warnError = false;
            // Defaults of -1 mark ids that do not exist yet. The remaining defaults give each new
            // record a known starting state before any field is read.
            lorvibexDed.DeducteeID = -1;
            lorvibexDed.DeducteePANReference = string.Empty;
            warningDed.DeducteePANReference = string.Empty;
            lorvibexDed.NonEmployeeID = -1;
            lorvibexDed.EmployeeID = -1;
            lorvibexDed.PhoneNumber = string.Empty;
            lorvibexDed.EmailAddress = string.Empty;
            lorvibexDed.IsTransporter = false;
            lorvibexDed.Salutation = Salutation.None;
            lorvibexDed.IsExcluded = false;
            lorvibexDed.DeductionID = -1;
            lorvibexDed.PaymentMade = 0.00;
            lorvibexDed.EReturnID = 0;
            lorvibexDed.Mode = string.Empty;
            lorvibexDed.IsTaxInfoEditable = true;
            lorvibexDed.IsApplicable26 = true;
            lorvibexDed.IsApplicable27 = true;
            lorvibexDed.NonDeductionReason = 0;
            lorvibexDed.BookEntry = false;
            lorvibexDed.GrossingUp = false;
            lorvibexDed.UTN = string.Empty;
            lorvibexDed.IsPANValidatedByITD = false;
            lorvibexDed.PartPaymentID = -1;
            lorvibexDed.IsOriginalEntry = 1;
            lorvibexDed.Gender = 0;
            lorvibexDed.DeductedDate = Framework.Common.DefaultDate;

            // warningDed is a reduced copy holding only the fields needed to show warnings.
            // Identity fields are copied into it as they are parsed.
            warningDed.FormType = lorvibexDed.FormType = FormType.Form16A;

            // TDS and daily imports take the quarter from the hidden field, while non-TDS import
            // takes it from the quarter radio buttons.
            if (rdbImportTDS.Checked == true || rdbDailyImport.Checked == true)
            {
                lorvibexDed.Quarter = (Quarter)Convert.ToInt32(hdnQuarter.Value);
            }
            else
            {
                lorvibexDed.Quarter = rdbForm15GHQ1.Checked == true ? Quarter.Quarter1 : rdbForm15GHQ2.Checked == true
                    ? Quarter.Quarter2 : rdbForm15GHQ3.Checked == true ? Quarter.Quarter3 : Quarter.Quarter4;
            }

            warningDed.Quarter = lorvibexDed.Quarter;

            LORVIBEXChallan challan = new LORVIBEXChallan();
            Form16A objForm16A = new Form16A();
            challan.ChallanID = -1;
            challan.SectionID = (int)Sections.Sec194J;
            challan.FormType = FormType.Form16A;
            challan.ModeOfPayment = ModeOfPayment.INEPayment;
            challan.IsNillChallan = "N";
            challan.TransferVoucherNumber = "";
            challan.LastTransferVoucherNumber = "";
            challan.TVReceiptNo = "";
            challan.TransactionReferenceNumber = "";

            // In TDS import every line belongs to the session's selected branch, whereas daily
            // import reads the branch from the line itself.
            if (rdbImportTDS.Checked == true)
            {
                warningDed.BranchId = lorvibexDed.BranchId = SessionHelper.Current.SelectedBranchID;
                challan.BranchID = SessionHelper.Current.SelectedBranchID;
            }

            int j = 0;

            separator = new string[] { "||" };
            // Splits one line into its fields, which are read strictly by position.
            string[] arrValues = fileLines[i].Split(separator, StringSplitOptions.None);

            // j moves forward one field at a time through the body. One pass reads 21 fields plus
            // 4 skipped ones (one more for daily import). A line with fewer fields makes
            // arrValues[j] throw IndexOutOfRangeException, and nothing in this method catches it.
            while (j < arrValues.Length)
            {
                #region For Daily Import
                if (rdbDailyImport.Checked == true)
                {
                    lorvibexDed.BranchId = -1;
                    lorvibexDed.StateID = -1;

                    string branchCode = arrValues[j].Substring(1).Trim();

                    if (!string.IsNullOrEmpty(branchCode))
                    {
                        int b;
                        // The numeric check only screens the text. The lookup below compares the
                        // code as a string, so "0101" does not match a branch whose Code is "101".
                        if (!Int32.TryParse(branchCode, out b))
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, "Specify valid Branch Code."));
                        }
                        else
                        {
                            int branchIndex = branches.FindIndex(item => item.Code == branchCode);

                            if (branchIndex == -1)
                            {
                                hasError = true;
                                errorList.Add(CreateError(i + 1, j + 1, "Branch Code (" + branchCode + ") dorsn't exist"));
                            }
                            else
                            {
                                lorvibexDed.BranchCode = branchCode;
                                lorvibexDed.BranchId = branches[branches.FindIndex(item => item.Code == branchCode)].ID;
                                warningDed.BranchId = lorvibexDed.BranchId;
                            }
                        }
                    }
                    else
                    {
                        hasError = true;
                        errorList.Add(CreateError(i + 1, j + 1, "Specify Branch Code."));
                    }
                    j++;
                }
                #endregion
                // In non-daily layouts the section is the line's first field and loses its leading
                // character. Daily layouts put the branch first, so the section field is used as
                // it is.
                string section = rdbDailyImport.Checked ? arrValues[j].ToUpper().Trim() : arrValues[j].ToUpper().Substring(1).Trim();

                if (section.Length > 0)
                {
                    // The section must match a Form16A section name, ignoring case and surrounding
                    // spaces. 194A and 195 are then rejected even when they are in the list.
                    if (sectionList.FindIndex(item => item.sectionName.Trim().ToUpper() == section.Trim().ToUpper()) != -1)
                    {
                        if (section == "194A" || section == "195")
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, "Section should be other than 194A and 195."));
                        }
                        else
                        {
                            // Sets the record's form type and section id from the matching
                            // sectionList entry.
                            lorvibexDed.FormType = (Framework.FormType)sectionList[sectionList.FindIndex(item => item.sectionName.Trim().ToUpper() == section.Trim().ToUpper())].formId;
                            lorvibexDed.SectionID = sectionList[sectionList.FindIndex(item => item.sectionName.Trim().ToUpper() == section.Trim().ToUpper())].sectionId;

                        }
                    }
                    else
                    {
                        hasError = true;
                        errorList.Add(CreateError(i + 1, j + 1, "Specify valid Section"));
                    }
                }
                else
                {
                    hasError = true;
                    errorList.Add(CreateError(i + 1, j + 1, "Specify Section"));
                }
                j++;

                if ((arrValues[j]).Length > 0)
                {
                    // Only 1 and 2 are accepted after parsing, so "01" and "1" both count as
                    // company.
                    int[] isCompany = { 1, 2 }; //01 for Company and 02 for Non Company
                    int value;

                    if (Int32.TryParse(arrValues[j].Trim(), out value))
                    {
                        if (isCompany.Contains(Convert.ToInt32(arrValues[j].Trim())))
                        {
                            // The same number sets both the challan's company flag and the
                            // deductee code. Code 1 means company and code 2 means non-company.
                            challan.IsCompany = Convert.ToInt32(arrValues[j].Trim()) == 1 ? true : false;
                            lorvibexDed.DeducteeCode = Convert.ToInt32(arrValues[j].Trim()) == 1 ? 1 : 2; ;
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, "Specify Either Company/Non Company"));
                        }
                    }
                    else
                    {
                        hasError = true;
                        errorList.Add(CreateError(i + 1, j + 1, "Specify Only Numbers (01 or 02)"));
                    }
                }
                else
                {
                    hasError = true;
                    errorList.Add(CreateError(i + 1, j + 1, "Specify Company/Non Company"));
                }

                j++;
                string pan = arrValues[j];

                if (pan.Trim().Length == 0)
                {
                    lorvibexDed.DeducteePAN = "PANNOTAVBL";
                    warningDed.DeducteePAN = "PANNOTAVBL";
                }

                else if (ValidatePAN(pan).Length == 0)
                {
                    lorvibexDed.DeducteePAN = pan.Trim().ToUpper();
                    warningDed.DeducteePAN = pan.Trim().ToUpper();

                }

                else
                {
                    hasError = true;
                    errorList.Add(CreateError(i + 1, j + 1, "Specify Valid PAN"));
                }

                j++;

                string name = arrValues[j].Trim();
                if (name.Trim().Length > 0)
                {
                    if (ValidateAlphaNumeric(name))
                    {
                        // Names longer than 75 characters after trimming are rejected.
                        if (name.Trim().Length <= 75)
                        {
                            lorvibexDed.DeducteeName = name.Trim();
                            warningDed.DeducteeName = name.Trim();
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, "Deductee Name should be less than 75 chracters"));
                        }
                    }
                    else
                    {
                        hasError = true;
                        errorList.Add(CreateError(i + 1, j + 1, "Specify Valid Deductee  Name"));
                    }
                }
                else
                {
                    hasError = true;
                    errorList.Add(CreateError(i + 1, j + 1, "Specify Deductee Name"));
                }

                j++;

                string add1 = arrValues[j];
                // Address lines are optional: blank gives an empty string. Non-blank lines must
                // pass both the length and character checks. Only Address1 is also copied to
                // warningDed.
                if (add1.Trim().Length > 0)
                {
                    if (ValidateLength(add1, "Address"))
                    {
                        if (ValidateAlphaNumeric(add1))
                        {
                            lorvibexDed.Address1 = add1.Trim();
                            warningDed.Address1 = add1.Trim();
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, "Specify Valid Address 1"));
                        }
                    }
                    else
                    {
                        hasError = true;
                        errorList.Add(CreateError(i + 1, j + 1, "Address 1  should be of only 25 characters long"));
                    }
                }
                else
                {
                    lorvibexDed.Address1 = string.Empty;
                    warningDed.Address1 = string.Empty;
                }

                j++;

                string add2 = arrValues[j];
                if (add2.Trim().Length > 0)
                {
                    if (ValidateLength(add2, "Address"))
                    {
                        if (ValidateAlphaNumeric(add2))
                        {
                            lorvibexDed.Address2 = add2.Trim();
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, "Specify Valid Address 2"));
                        }
                    }
                    else
                    {
                        hasError = true;
                        errorList.Add(CreateError(i + 1, j + 1, "Address 2  should be of only 25 characters long"));
                    }
                }
                else
                {
                    lorvibexDed.Address2 = string.Empty;
                }

                j++;

                string add3 = arrValues[j];
                if (add3.Trim().Length > 0)
                {
                    if (ValidateLength(add3, "Address"))
                    {
                        if (ValidateAlphaNumeric(add3))
                        {
                            lorvibexDed.Address3 = add3.Trim();
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, "Specify Valid Address 3"));
                        }
                    }
                    else
                    {
                        hasError = true;
                        errorList.Add(CreateError(i + 1, j + 1, "Address 3  should be of only 25 characters long"));
                    }
                }
                else
                {
                    lorvibexDed.Address3 = string.Empty;
                }
                j++;

                string add4 = arrValues[j];
                if (add4.Trim().Length > 0)
                {
                    if (ValidateLength(add4, "Address"))
                    {
                        if (ValidateAlphaNumeric(add4))
                        {
                            lorvibexDed.Address4 = add4.Trim();
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, "Specify Valid Address 4"));
                        }
                    }
                    else
                    {
                        hasError = true;
                        errorList.Add(CreateError(i + 1, j + 1, "Address 4  should be of only 25 characters long"));
                    }
                }
                else
                {
                    lorvibexDed.Address4 = string.Empty;
                }

                j++;

                string city = arrValues[j];
                if (city.Trim().Length > 0)
                {
                    // Unlike the address lines, a city that fails the length check is not
                    // rejected. It is cut to its first 25 characters instead.
                    if (ValidateLength(city, "Address"))
                    {
                        lorvibexDed.City = city.Trim();
                    }
                    else
                    {
                        lorvibexDed.City = city.Trim().Substring(0, 25);
                    }
                }
                else
                {
                    lorvibexDed.City = string.Empty;
                }

                j++;

                string state = arrValues[j].Trim();

                // When the section text is 195, this field is read as a bank country code, not a
                // state number.
                if (section == "195")
                {
                    if (state.Length > 0)
                    {
                        int countryIndex = bankCountryCodeList.FindIndex(item => item.BankCountryCode.Trim().ToUpper() == state.Trim().ToUpper());

                        if (countryIndex == -1)
                        {
                            errorList.Add(CreateError(i + 1, j + 1, "Specified Country Code not mapped to NSDL Country Code."));
                            hasError = true;
                        }
                        else
                        {
                            // A mapped country code sets StateID to 99 and the CountryID from the
                            // matched bank country entry.
                            lorvibexDed.StateID = 99;
                            lorvibexDed.CountryID = bankCountryCodeList[bankCountryCodeList.FindIndex(item => item.BankCountryCode.Trim().ToUpper() == state.Trim().ToUpper())].CountryID;
                        }
                    }
                    else
                    {
                        if (section.ToUpper() == "195")
                        {
                            errorList.Add(CreateError(i + 1, j + 1, "For Section 195 Bank Country Code is mandatory."));
                            hasError = true;
                        }
                    }
                }
                else
                {
                    // For any other section, a non-blank state must be a number accepted by
                    // ValidateStateCode.
                    if (state.Length > 0)
                    {
                        int stateNo;
                        if (!Int32.TryParse(state, out stateNo))
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, "Specify Valid State Code"));
                        }
                        else if (ValidateStateCode(stateNo))
                        {
                            lorvibexDed.StateID = stateNo;
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, "Specify Valid State Code"));
                        }
                    }
                    else if (rdbDailyImport.Checked == true)
                    {
                        if (lorvibexDed.BranchId > -1)
                        {
                            int branchStateId = new DeductorFacade().GetDeductorState(lorvibexDed.BranchId);
                            if (branchStateId > 0)
                            {
                                lorvibexDed.StateID = branchStateId;
                            }
                            else
                            {
                                lorvibexDed.StateID = 15;
                            }
                        }
                    }
                    else
                    {
                        if (stateId > 0)
                        {
                            lorvibexDed.StateID = stateId;
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, "Specify State Code"));
                        }
                    }
                }

                j++;
                string pincode = arrValues[j].Trim();
                if (pincode.Length > 0)
                {
                    // Section 195 records never keep a pincode. A pincode that is not numeric is
                    // also dropped silently rather than reported.
                    if (section == "195")
                    {
                        lorvibexDed.Pincode = string.Empty;
                    }
                    else
                    {
                        int code;

                        if (!Int32.TryParse(pincode, out code))

                        {
                            lorvibexDed.Pincode = string.Empty;
                        }

                        else
                        {
                            // A numeric pincode that ValidateLength accepts is kept. One shorter
                            // than 6 characters is an error. A longer one it rejects is cut to its
                            // first 6 characters, so "1234567" becomes "123456".
                            if (ValidateLength(pincode, "Pincode"))
                            {
                                lorvibexDed.Pincode = pincode;
                            }
                            else if (pincode.Length < 6)
                            {
                                hasError = true;
                                errorList.Add(CreateError(i + 1, j + 1, "Pincode should be of 6 characters long"));
                            }
                            else
                            {
                                lorvibexDed.Pincode = pincode.Trim().Substring(0, 6);
                            }
                        }
                    }
                }
                else
                {
                    lorvibexDed.Pincode = string.Empty;
                }

                j++;

                string paymentAmount = arrValues[j].Trim();
                if (paymentAmount.Length > 0)
                {
                    double amount;
                    if (!double.TryParse(paymentAmount, out amount))
                    {
                        hasError = true;
                        errorList.Add(CreateError(i + 1, j + 1, "Specify Valid Amount of Payment"));
                    }
                    else
                    {
                        warningDed.PaymentMade = lorvibexDed.PaymentMade = amount;
                        lorvibexDed.OriginalPaymentMade = amount;
                    }
                }
                else
                {
                    hasError = true;
                    errorList.Add(CreateError(i + 1, j + 1, "Specify Amount of Payment"));
                }
                j++;
                string datePaid = arrValues[j].Trim();

                if (datePaid.Length > 0)
                {
                    DateTime creditedDate;
                    // Dates are parsed with the page's provider. NoCurrentDateDefault means a
                    // time-only value gets year 1, month 1, day 1 rather than today's date.
                    bool isValidPaidCreditedDate = DateTime.TryParse(datePaid, provider, DateTimeStyles.NoCurrentDateDefault, out creditedDate);
                    if (!isValidPaidCreditedDate)
                    {
                        hasError = true;
                        errorList.Add(CreateError(i + 1, j + 1, "Specify Valid Paid/Credited date"));
                    }
                    else if (ValidatePaidCreditedDate(creditedDate))
                    {
                        warningDed.PaymentDate = lorvibexDed.PaymentDate = creditedDate;
                    }
                    else
                    {
                        hasError = true;
                        errorList.Add(CreateError(i + 1, j + 1, "Paid/Credited date should be with in  financial year"));
                    }
                }
                else
                {
                    hasError = true;
                    errorList.Add(CreateError(i + 1, j + 1, "Specify Paid/Credited Date"));
                }

                j++;

                string taxRate = arrValues[j].Trim();

                // Only TDS and daily imports read the tax rate. It must be between 0 and 100
                // inclusive, and a blank rate means 0. Non-TDS import always uses 0.
                if (rdbImportTDS.Checked == true || rdbDailyImport.Checked == true)
                {
                    if (taxRate.Trim().Length > 0)
                    {
                        double a;
                        if (double.TryParse(taxRate, out a))
                        {
                            if (System.Convert.ToDouble(taxRate) > 100 || System.Convert.ToDouble(taxRate) < 0)
                            {
                                hasError = true;
                                errorList.Add(CreateError(i + 1, j + 1, "Specify Valid Tax Rate"));
                            }
                            else
                            {
                                lorvibexDed.TaxDeductedRate = Convert.ToDouble(taxRate);
                            }

                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, "Specify Valid Tax Rate"));

                        }
                    }
                    else
                    {
                        lorvibexDed.TaxDeductedRate = 0;
                    }
                }
                else
                {
                    lorvibexDed.TaxDeductedRate = 0;
                }
                j++;

                string ded = arrValues[j].Trim();
                // "N" marks a non-deduction entry, while "Y" or blank do not. In non-TDS import
                // the field is skipped and the property keeps its default.
                if (rdbImportTDS.Checked == true || rdbDailyImport.Checked == true)
                {
                    if (ded.ToUpper() == "N" || ded.ToUpper() == "Y" || ded == "")
                    {
                        if (ded.ToUpper() == "N")
                        {
                            lorvibexDed.NonDeductionEntry = true;
                        }
                        else
                        {
                            lorvibexDed.NonDeductionEntry = false;
                        }
                    }
                    else
                    {
                        hasError = true;
                        errorList.Add(CreateError(i + 1, j + 1, "Specify Valid Non Deduction Entry"));
                    }
                }

                j++;

                if (rdbNonImportTDS.Checked == true)
                {
                    lorvibexDed.NonDeductionReason = (int)Form16ANonDeductionReason.DonotRequiredTaxOnPayment;
                }

                string taxDeducted = arrValues[j].Trim();

                // A blank tax amount counts as 0. A non-numeric one is an error.
                if (rdbImportTDS.Checked == true || rdbDailyImport.Checked == true)
                {
                    if (taxDeducted.Trim().Length > 0)
                    {
                        double a;

                        if (double.TryParse(taxDeducted, out a))
                        {
                            if (System.Convert.ToDouble(taxDeducted) == 0)
                            {
                                lorvibexDed.TaxDeducted = 0;
                            }
                            else
                            {
                                lorvibexDed.TaxDeducted = Convert.ToDouble(taxDeducted);
                            }

                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, "Specify Valid Tax Amount"));

                        }
                    }
                    else
                    {
                        lorvibexDed.TaxDeducted = 0;
                    }
                }

                j++;
                string deductedDate = arrValues[j].Trim();

                if (rdbImportTDS.Checked == true || rdbDailyImport.Checked == true)
                {
                    if (deductedDate.Length > 0)
                    {
                        DateTime DeductDate;
                        if (!DateTime.TryParse(deductedDate, provider, DateTimeStyles.NoCurrentDateDefault, out DeductDate))
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, "Specify Valid Tax Deducted Date"));
                        }
                        else
                        {
                            // forCount counts every date that parses, even when
                            // ValidateDeductedDate then rejects it.
                            forCount++;
                            if (ValidateDeductedDate(DeductDate))
                            {
                                lorvibexDed.DeductedDate = DeductDate;
                            }
                            else
                            {
                                hasError = true;
                                errorList.Add(CreateError(i + 1, j + 1, "Tax Deducted Date should be in financial year and less than the current date"));
                            }
                        }
                    }
                    else
                    {
                        hasError = true;
                        errorList.Add(CreateError(i + 1, j + 1, "Specify Tax Deducted Date"));
                    }
                }

                j++;

                if (rdbImportTDS.Checked == true || rdbDailyImport.Checked == true)
                {
                    if (lorvibexDed.DeductedDate != Framework.Common.DefaultDate)
                    {
                        warningDed.Quarter = challan.Quarter = GetQuarter(lorvibexDed.DeductedDate);
                    }
                }
                // The certificate date is parsed with DateTime.TryParse using the current culture,
                // not the provider used for the other dates.
                if (rdbImportTDS.Checked == true)
                {
                    objForm16A.BranchID = SessionHelper.Current.SelectedBranchID;
                    DateTime certDate = new DateTime();

                    if (DateTime.TryParse(arrValues[j].Trim(), out certDate))
                    {
                        objForm16A.CertificateDate = Convert.ToDateTime(arrValues[j].Trim());
                    }
                    else
                    {
                        hasError = true;
                        errorList.Add(CreateError(i + 1, j + 1, "Specify Valid Certificate Date"));
                    }

                    objForm16A.SectionID = (int)Sections.Sec194J;
                }

                j++;

                string bsrcode = arrValues[j].Trim();
                // In TDS import this field is the bank BSR code and must be exactly 7 digits.
                if (rdbImportTDS.Checked == true)
                {
                    if (bsrcode.Length > 0)
                    {
                        int bsrNo;
                        if (Int32.TryParse(bsrcode, out bsrNo))
                        {
                            if (bsrcode.Length == 7)
                            {
                                challan.BankBSRCode = bsrcode.Trim();
                            }
                            else
                            {
                                hasError = true;
                                errorList.Add(CreateError(i + 1, j + 1, "Bank Code should be 7 characters"));
                            }
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, "Specify valid Bank Code."));
                        }
                    }
                    else
                    {
                        hasError = true;
                        errorList.Add(CreateError(i + 1, j + 1, "Specify Bank Code"));
                    }
                }
                else if (rdbDailyImport.Checked == true)
                {
                    // In daily import with the other-than-term-deposit option, the same field
                    // holds an optional non-deduction certificate number.
                    if (rdbOtherThanTermDeposit.Checked == true)
                    {
                        if (bsrcode != "")
                        {
                            string certNoError = ValidateCertificateNo(bsrcode);

                            if (certNoError != "")
                            {
                                hasError = true;
                                errorList.Add(CreateError(i + 1, j + 1, "Specify valid Non Deduction Certificate No."));
                            }
                            else
                            {
                                lorvibexDed.CertNo = bsrcode;
                            }
                        }
                    }
                }
                j++;

                string bankChallanNo = arrValues[j].Trim();
                // In TDS import this field is the bank challan number and must be exactly 5
                // digits.
                if (rdbImportTDS.Checked == true)
                {
                    if (bankChallanNo.Length > 0)
                    {
                        int bankChallanNoValue;
                        if (Int32.TryParse(bankChallanNo, out bankChallanNoValue))
                        {
                            if (bankChallanNo.Length == 5)
                            {
                                challan.BankChallanNumber = bankChallanNo.Trim();
                                challan.LastBankChallanNumber = bankChallanNo.Trim();
                            }
                            else
                            {
                                hasError = true;
                                errorList.Add(CreateError(i + 1, j + 1, "Bank challan No should be 5 characters"));
                            }
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, "Specify valid Bank Challan No."));
                        }
                    }
                    else
                    {
                        hasError = true;
                        errorList.Add(CreateError(i + 1, j + 1, "Specify Bank Challan No."));

                    }
                }
                else
                {
                    string addfield1 = arrValues[j].Trim();
                    if (rdbDailyImport.Checked == true)
                    {
                        if (addfield1.Length > 0)
                        {
                            long accNo;
                            // Daily import reads this position as a term deposit account number of
                            // exactly 16 digits. long is used because 16 digits do not fit in
                            // Int32.
                            if (long.TryParse(addfield1, out accNo))
                            {
                                if (addfield1.Length == 16)
                                {
                                    lorvibexDed.AdditionalField1 = addfield1.Trim();
                                }
                                else
                                {
                                    hasError = true;
                                    errorList.Add(CreateError(i + 1, j + 1, "Term Deposit Account No should be 16 characters"));
                                }
                            }
                            else
                            {
                                hasError = true;
                                errorList.Add(CreateError(i + 1, j + 1, "Specify valid Term Deposit Account No."));
                            }
                        }
                        else
                        {
                            lorvibexDed.AdditionalField1 = string.Empty;
                        }
                    }
                    else
                    {
                        lorvibexDed.AdditionalField1 = "";

                    }
                }
                j++;
                // In TDS import this field is the challan date, checked by ValidateChallanDate and
                // copied to both the current and last challan paid date.
                if (rdbImportTDS.Checked == true)
                {
                    string pDate = arrValues[j].Trim();
                    if (pDate.Length > 0)
                    {
                        DateTime challanDate;
                        if (!DateTime.TryParse(pDate, provider, DateTimeStyles.NoCurrentDateDefault, out challanDate))
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, "Specify Valid Paid/Credited date"));
                        }
                        else if (ValidateChallanDate(challanDate))
                        {
                            challan.ChallanPaidDate = challanDate;
                            challan.LastChallanPaidDate = challanDate;
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, " Challan  with challan  Date less than '" + maxChallanDate + "' are allowed."));
                        }
                    }
                    else
                    {
                        hasError = true;
                        errorList.Add(CreateError(i + 1, j + 1, "Specify Bank Challan Date."));
                    }
                }
                else if (rdbDailyImport.Checked == true)
                {
                    string urn = arrValues[j].Trim();
                    if (urn.Trim().Length > 0)
                    {
                        if (urn.Trim().Length > 25)
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, "URN should be only 25 characters"));
                        }
                        else
                        {
                            lorvibexDed.URN = urn;
                            warningDed.URN = urn;
                        }
                    }
                    else
                    {
                        lorvibexDed.URN = string.Empty;
                        warningDed.URN = string.Empty;
                    }
                }
                j++;
                string customerRecNumber = arrValues[j].Trim();

                if (customerRecNumber.Trim().Length > 0)
                {
                    // A customer ID of "0" is rejected, any other value of up to 20 characters is
                    // kept, and a blank one becomes an empty string.
                    if (customerRecNumber.Trim() != "0")
                    {
                        if (customerRecNumber.Trim().Length > 20)
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, j + 1, "Customer ID should be only 20 characters"));
                        }
                        else
                        {
                            lorvibexDed.CustomerID = customerRecNumber;
                            warningDed.CustomerID = customerRecNumber;
                        }
                    }
                    else
                    {
                        hasError = true;
                        errorList.Add(CreateError(i + 1, j + 1, "Specify Valid Customer ID"));
                    }
                }
                else
                {
                    lorvibexDed.CustomerID = string.Empty;
                }
                // Skips the four trailing fields of the record, which are not read.
                j += 4;

                if (rdbImportTDS.Checked == true || rdbDailyImport.Checked == true)
                {
                    double a;
                    if (double.TryParse(taxRate, out a))
                    {
                        // The rate is parsed again and turned back into text, so inputs such as
                        // "22.00" or "22.0" both reach case "22". Combined rates are split into
                        // income tax and surcharge, for example 22 becomes 20 plus 10 percent. Any
                        // other rate is treated as pure income tax.
                        switch ((System.Convert.ToDouble(taxRate)).ToString().Trim())
                        {
                            case "22":
                                lorvibexDed.IncomeTaxRate = 20.00;
                                lorvibexDed.SurchargeRate = 10.00;
                                break;
                            case "2.2":
                                lorvibexDed.IncomeTaxRate = 2.00;
                                lorvibexDed.SurchargeRate = 10.00;
                                break;
                            case "1.1":
                                lorvibexDed.IncomeTaxRate = 1.00;
                                lorvibexDed.SurchargeRate = 10.00;
                                break;
                            case "11":
                                lorvibexDed.IncomeTaxRate = 10.00;
                                lorvibexDed.SurchargeRate = 10.00;
                                break;
                            case "20":
                                lorvibexDed.IncomeTaxRate = 20.00;
                                lorvibexDed.SurchargeRate = 0.00;
                                break;
                            case "2":
                                lorvibexDed.IncomeTaxRate = 2.00;
                                lorvibexDed.SurchargeRate = 0.00;
                                break;
                            case "10":
                                lorvibexDed.IncomeTaxRate = 10.00;
                                lorvibexDed.SurchargeRate = 0.00;
                                break;
                            case "16.5":
                                lorvibexDed.IncomeTaxRate = 15.00;
                                lorvibexDed.SurchargeRate = 10.00;
                                break;
                            case "15":
                                lorvibexDed.IncomeTaxRate = 15.00;
                                lorvibexDed.SurchargeRate = 0.00;
                                break;
                            default:
                                lorvibexDed.IncomeTaxRate = Convert.ToDouble(taxRate);
                                lorvibexDed.SurchargeRate = 0;
                                break;

                        }
                    }
                }
                if (rdbImportTDS.Checked == true || rdbDailyImport.Checked == true)
                {
                    double a;
                    if (double.TryParse(taxRate, out a))
                    {
                        // A rate of 20 or more with a placeholder PAN sets the higher-rate
                        // non-deduction reason. This overrides any reason set earlier.
                        if (lorvibexDed.DeducteePAN != null && (System.Convert.ToDouble(taxRate.Trim()) >= 20))
                        {
                            if (lorvibexDed.DeducteePAN.ToUpper() == "PANAPPLIED" || lorvibexDed.DeducteePAN.ToUpper() == "PANNOTAVBL" || lorvibexDed.DeducteePAN.ToUpper() == "PANINVALID")
                            {
                                lorvibexDed.NonDeductionReason = (int)Framework.Form16ANonDeductionReason.HigherRateForPanNotAvbl;
                            }
                        }
                    }
                }
                if (rdbImportTDS.Checked == true || rdbDailyImport.Checked == true)
                {
                    // Splits TaxDeducted in proportion to the rates, flooring each part. For
                    // example, 1000 at rate 16.5 gives income tax floor(1000*15/16.5)=909 and
                    // surcharge floor(909*10/100)=90. When tax and rate are both 0, the result is
                    // NaN, which is replaced by 0.
                    lorvibexDed.IncomeTax = Math.Floor((lorvibexDed.TaxDeducted * lorvibexDed.IncomeTaxRate) / lorvibexDed.TaxDeductedRate);
                    lorvibexDed.IncomeTax = Double.IsNaN(lorvibexDed.IncomeTax) ? 0 : lorvibexDed.IncomeTax;
                    lorvibexDed.Surcharge = Math.Floor((lorvibexDed.IncomeTax * lorvibexDed.SurchargeRate) / 100);
                    lorvibexDed.Surcharge = Double.IsNaN(lorvibexDed.Surcharge) ? 0 : lorvibexDed.Surcharge;

                    // Education cess is whatever remains after income tax and surcharge, floored
                    // and never negative. In the example above it is 1000-(909+90)=1.
                    lorvibexDed.EducationCess = Math.Floor((lorvibexDed.TaxDeducted - (lorvibexDed.IncomeTax + lorvibexDed.Surcharge)) > 0 ?
                        (lorvibexDed.TaxDeducted - (lorvibexDed.IncomeTax + lorvibexDed.Surcharge)) : 0);
                }


                // A zero payment gives no warning. A negative payment, or one smaller than the tax
                // deducted (say 500 paid against 600 deducted), flags the line as a warning
                // without making it an error.
                if (lorvibexDed.PaymentMade != 0)
                {
                    if (lorvibexDed.PaymentMade < 0)
                    {
                        warnError = true;
                    }
                    else if (lorvibexDed.PaymentMade < lorvibexDed.TaxDeducted)
                    {
                        warnError = true;
                    }
                }

                // Attaches this line's challan and Form16A so they travel with the deduction into
                // the bulk import.
                lorvibexDed.challan = challan;
                lorvibexDed.Form16A = objForm16A;
            }

            // Every line is added whether or not it had errors. The error check after the loop
            // decides whether any of them are used.
            lorvibexDedList.Add(lorvibexDed);

            // Warning lines are stored as their reduced warningDed copy, and count tracks how many
            // there are.
            if (warnError == true)
            {
                count = count + 1;
                warningDedList.Add(warningDed);
            }
        } //end of for loop

        fileLines = null;

        // Any error on any line stops the import as a whole, so no partial import happens at this
        // stage.
        if (hasError == true)
        {
            // The error list is turned into a DataSet using its element type. The table is copied
            // because a DataTable that already belongs to errorDS cannot be added to another
            // DataSet.
            DataSet errorDS = Framework.Utils.ListConvertor.ConvertToDataSet(errorList.GetType().GetGenericArguments()[0], errorList);
            DataSet exlDs = new DataSet();
            DataTable resultTable = errorDS.Tables[0].Copy();
            resultTable.TableName = "Errors";
            exlDs.Tables.Add(resultTable);

            GenerateErrorFile(exlDs, path);

            ShowAlertMessage("Some Error(s) Found.Click on View Error(s) for more Details");
            return false;
        }

        if (rdbDailyImport.Checked)
        {
            // Daily records are saved in batches of five branch codes. For example, 12 distinct
            // codes give three BulkImportOther calls, covering codes 1-5, 6-10 and 11-12.
            List<string> branchCodeList = lorvibexDedList.Select(item => item.BranchCode).Distinct().ToList();
            int k = 0;
            int pad = 5;
            int totalrecords = 1;
            int totalrec = 0;
            List<LORVIBEXDeduction> alldata = null;

            while (branchCodeList.Skip(k).Take(pad).Count() > 0)
            {
                string branchlist = string.Empty;
                foreach (string b in branchCodeList.Skip(k).Take(pad))
                {
                    branchlist = branchlist + ',' + b;
                }

                // Picks every deduction whose branch code is in the current batch, joining on
                // BranchKey values that wrap the code.
                alldata = lorvibexDedList.Join(branchCodeList.Skip(k).Take(pad), deduction => new BranchKey<string>(deduction.BranchCode), branch => new BranchKey<string>(branch.ToString()), (deduction, branch) => deduction).ToList();
                totalrec += alldata.Count();

                // A failed batch ends the method with false. Batches already passed to
                // BulkImportOther are not rolled back here.
                if (!BulkImportOther(alldata, rdbImportTDS.Checked))
                {
                    return false;
                }

                k = k + pad;
                totalrecords += alldata.Count();
            }

            // Builds one summary row per branch code with its record count and total tax deducted.
            // Records with a null BranchCode are left out.
            var finalresult = lorvibexDedList.Where(item => item.BranchCode != null).GroupBy(item => item.BranchCode)

              .Select(group => new BranchSummary<string, int, double>(
                  group.Key,
                  group.Count(),
                  group.Sum(item => item.TaxDeducted))
              ).ToList();


            DataTable table = ToNullDataTable(finalresult);
            // Writes the summary next to the imported file as DailyImport_ plus today's ddMMyyyy.
            // A second run on the same day overwrites it, because this StreamWriter constructor
            // does not append.
            using (StreamWriter writer = new StreamWriter(Directory.GetParent(path).FullName + @"\DailyImport_" + DateTime.Now.ToString("ddMMyyyy") + ".txt"))
            {
                WriteDataTable(table, writer, true);
            }

            // Turns the log's physical folder into an app-relative "~" path starting at its
            // UserFiles segment. The file must therefore sit under a UserFiles directory,
            // otherwise IndexOf returns -1 and Substring throws.
            DisplayLog("~" + Directory.GetParent(path).FullName.Substring(Directory.GetParent(path).FullName.IndexOf(Path.DirectorySeparatorChar + "UserFiles")) + @"\DailyImport_" + DateTime.Now.ToString("ddMMyyyy") + ".txt");

            alldata = null;
        }
        else
        {
            // Non-daily imports call UpdateCurReqForNew for the selected branch, show "Under
            // Progress...", and disable the import button before SendMessageToQueue is called.
            new F005_ImportFacade().UpdateCurReqForNew(Framework.Common.ConvertToInt(SessionHelper.Current.SelectedBranchID));
            lblstatus.Text = "Under Progress...";
            btnImport.Enabled = false;
            SendMessageToQueue();
        }
       
        // true means the file had no errors and the branch-specific handling above finished
        // without failure.
        return true;
    }
    #endregion OTHER THAN IMPORT
}
