/*
 * Reads a text file in which each line is one deduction with fields separated by "||", checks
 * every field, and builds a LORVIBEXDeduction with its own LORVIBEXChallan and Form16A for each
 * line. The rdbImportTDS and rdbDailyImport radio buttons, with a third mode when neither is
 * checked, decide how several columns are read. The same position can hold a bank code in one mode
 * and a cess amount or a term deposit account in another. Problems go into an ErrorList list keyed
 * by 1-based line and field numbers, and rows whose payment is negative or below the tax go to the
 * page's warning list. When hasError is set, an error file is written and nothing further happens;
 * otherwise daily import saves rows in branch batches and writes a per-branch summary, and the
 * other modes call UpdateCurReqForNew and SendMessageToQueue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Data;
using Excel;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessObjects.Company;
using Jalsano.TDS.BusinessObjects.Customization;
using Jalsano.TDS.BusinessLayer.Facade;
using System.Globalization;
using System.IO;
using System.Messaging;
using Jalsano.Security;
using Ionic.Zip;
using System.Collections;
using System.Data.OleDb;
using System.Data.SqlClient;

public partial class Customization_Import_F005 : BasePage
{
    #region for Daily Import

    /// <summary>
    /// Returns false when a row set hasError or when a daily BulkImport batch fails, and true
    /// otherwise. The save and hand-off calls come only after every line has been checked, so a
    /// file with a flagged row reaches none of them.
    /// </summary>
    private bool Import(string path, bool OverrideExistingRecords)
    {
        // The whole file is held in memory; each array entry is one deduction row, and row i is
        // reported to the user as line i + 1.
        string[] fileLines = File.ReadAllLines(path);

        // Holds one deduction per file line, in file order; daily import later splits this list
        // into branch batches for BulkImport.
        List<LORVIBEXDeduction> lst = new List<LORVIBEXDeduction>();

        // Entries built by CreateError with 1-based line and field positions; they become the
        // error file when hasError is set.
        List<ErrorList> lstError = new List<ErrorList>();

        // Used only as the fallback state for rows with a blank State field outside daily import.
        // Daily import asks for branch ID 1 here and instead looks up each row's own branch state
        // later.
        int deductorState = new DeductorFacade().GetDeductorState(rdbDailyImport.Checked ? 1 : SessionHelper.Current.SelectedBranchID);

        // Last day of May in the year FinYear + 1, formatted dd/MM/yyyy; it appears only in the
        // text of the challan date error.
        string maxChallanDate = new DateTime(Convert.ToInt32(SessionHelper.Current.FinYear) + 1, 5, 31).ToString("dd/MM/yyyy");

        // StringSplitOptions.None keeps empty fields, so each column keeps its position even when
        // its value is blank.
        string[] sep = new string[] { "||" };

        if (rdbImportTDS.Checked)
        {
            // Reads the first row's Tax Deducted Date column, index 16, or 17 when a daily branch
            // code comes first, and takes the two characters at offset 3, the MM part of a
            // dd/MM/yyyy value, as monthId.
            monthId = rdbDailyImport.Checked ? Common.ConvertToInt(fileLines[0].Split(sep, StringSplitOptions.None)[17].Substring(3, 2)) : Common.ConvertToInt(fileLines[0].Split(sep, StringSplitOptions.None)[16].Substring(3, 2));

        }

        // Bank country codes consulted for section 195 rows, whose State column carries a country
        // code instead of a state number.
        List<CountryCode> lstCountryCodes = new F007_ImportFacade().GetAllBankCountryCode();

        #region Get Branch serial Numbers
        // In daily import the quarter comes from the Form15GH radios, is kept in the _quarter
        // field and is passed with the branch list to fetch serial numbers.
        int quarter = 0;
        if (rdbDailyImport.Checked)
        {
            // When none of Q1 to Q3 is checked, the quarter falls through to 4.
            quarter = rdbForm15GHQ1.Checked ? 1 : rdbForm15GHQ2.Checked ? 2 : rdbForm15GHQ3.Checked ? 3 : 4;

            _quarter = quarter;

            // A line's branch code is the text after its first "^" (the whole line when there is
            // none), up to the first "||", with its first character dropped and then trimmed.
            List<ImportBranch> allBranches = fileLines.Select(line => new ImportBranch() { BranchCode = line.Substring(line.IndexOf("^") + 1).Split(sep, StringSplitOptions.None)[0].Substring(1).Trim(), FormID = (int)FormType.Form26Q }).Distinct().ToList();

            // Builds a comma list with a leading comma: branches 101 and 205 give ",101,205",
            // which GetTextFilesDeductionSerialNo receives as is.
            string ids = "";
            foreach (ImportBranch branch in allBranches)
            {
                ids += "," + branch.BranchCode;
            }

            DataTable drSerials = new DeductionFacade().GetTextFilesDeductionSerialNo(ids, quarter);

            // Takes the first SERIALNO whose FORMID is Form26Q, or 0 when no row matches.
            int slNoForTxt = drSerials.AsEnumerable().Where(sno => sno.Field<int>("FORMID") == (int)FormType.Form26Q).Select(sno => sno.Field<int>("SERIALNO")).FirstOrDefault();
        }

        #endregion

        #region For Each Row

        // Every line adds exactly one LORVIBEXDeduction to lst, even when some of its fields fail
        // validation.
        for (int i = 0; i < fileLines.Length; i++)
        {
            // lorvibexDed is the record to save; warningDed carries the fields shown for warnings
            // and is kept only when warnError ends up true for this line.
            LORVIBEXDeduction lorvibexDed = new LORVIBEXDeduction();
            LORVIBEXDeduction warningDed = new LORVIBEXDeduction();
            // warnError is a page field, reset for each line so one line's warning does not carry
            // into the next.
            warnError = false;

            // Starting values for a new deduction: -1 for every ID that has no value yet, empty
            // contact fields, and flags for an editable original entry with no exclusion, book
            // entry or grossing up.
            lorvibexDed.DeducteeID = -1;
            lorvibexDed.DeducteePANReference = "";
            warningDed.DeducteePANReference = "";


            lorvibexDed.NonEmployeeID = lorvibexDed.EmployeeID = -1;
            lorvibexDed.PhoneNumber = string.Empty;
            lorvibexDed.EmailAddress = string.Empty;
            lorvibexDed.IsTransporter = false;
            lorvibexDed.Salutation = Salutation.None;
            lorvibexDed.IsExcluded = false;
            lorvibexDed.DeductionID = -1;
            lorvibexDed.PaymentMade = 0;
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
            // Common.DefaultDate also serves as the "not parsed" marker: the quarter recalculation
            // after the deducted date runs only when DeductedDate has moved away from it.
            lorvibexDed.DeductedDate = Common.DefaultDate;


            // Form26Q is the default; a daily row with section 195 switches lorvibexDed to
            // Form27Q, while warningDed keeps Form26Q.
            warningDed.FormType = lorvibexDed.FormType = FormType.Form26Q;

            if (rdbImportTDS.Checked || rdbDailyImport.Checked)
            {

                // Import and daily modes take the quarter from hdnQuarter; the other mode uses the
                // Form15GH radios, with Q4 when none of the first three is checked.
                lorvibexDed.Quarter = (Quarter)Convert.ToInt32(hdnQuarter.Value);
            }
            else
            {
                lorvibexDed.Quarter = rdbForm15GHQ1.Checked ? Quarter.Quarter1 : rdbForm15GHQ2.Checked ? Quarter.Quarter2 : rdbForm15GHQ3.Checked ? Quarter.Quarter3 : Quarter.Quarter4;
            }

            warningDed.Quarter = lorvibexDed.Quarter;


            // Each line gets its own challan and Form16A, which are attached to the deduction once
            // all its columns have been read.
            LORVIBEXChallan challan = new LORVIBEXChallan();
            Form16A f16a = new Form16A();

            challan.ChallanID = -1;


            // The challan starts with section ID 5, the same ID a 194A row gets, cash payment, a
            // non-nil challan and empty voucher and reference numbers.
            challan.SectionID = 5;
            challan.FormType = FormType.Form26Q;
            challan.ModeOfPayment = ModeOfPayment.Cash;
            challan.IsNillChallan = "N";
            challan.TransferVoucherNumber = "";
            challan.LastTransferVoucherNumber = "";
            challan.TVReceiptNo = "";
            challan.TransactionReferenceNumber = "";

            // Only import mode takes the branch from the session; daily import reads a branch code
            // from each line instead.
            if (rdbImportTDS.Checked)
            {


                lorvibexDed.BranchId = warningDed.BranchId = SessionHelper.Current.SelectedBranchID;
                challan.BranchID = SessionHelper.Current.SelectedBranchID;
            }

            #region For Each Cell



            // k is the column cursor: each block reads lines[k] and then advances it by one, so
            // the order of the blocks must match the column order in the file. One pass covers 26
            // positions, or 27 in daily import where the branch code comes first.
            int k = 0;
            string[] sep1 = new string[] { "||" };
            string[] lines = fileLines[i].Split(sep1, StringSplitOptions.None);

            while (k < lines.Length)
            {


                #region Daily Import

                // In daily import the first column is a branch code whose first character is
                // dropped; it must be present, numeric and found in branches, and the matching
                // branch ID is copied to both records.
                if (rdbDailyImport.Checked)
                {



                    // Reset before the lookup, so a row with a bad code keeps BranchId -1. With
                    // BranchId -1, the branch-state fallback for a blank State column is skipped.
                    lorvibexDed.BranchId = -1;
                    lorvibexDed.StateID = -1;

                    string branchCode = lines[k].Substring(1).Trim();

                    if (!string.IsNullOrEmpty(branchCode))
                    {
                        int outBranchcode;

                        if (!int.TryParse(branchCode, out outBranchcode))
                        {
                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Specify valid Branch Code."));
                        }
                        else
                        {

                            // The match compares Code as text, so "0101" does not match a branch
                            // stored as "101" even though both parse to the same number.
                            int index = branches.FindIndex(item => item.Code == branchCode);

                            if (index == -1)
                            {
                                hasError = true;
                                lstError.Add(CreateError((i + 1), (k + 1), "Branch Code (" + branchCode + ") doesn't exist"));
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
                        lstError.Add(CreateError((i + 1), (k + 1), "Specify Branch Code."));
                    }

                    k = k + 1;

                }

                #endregion


                // Daily import trims the section column as it stands; the other modes drop its
                // first character first.
                string sectionId = rdbDailyImport.Checked ? lines[k].ToUpper().Trim() : lines[k].ToUpper().Substring(1).Trim();

                #region  Section id

                // 194A maps to section ID 5 in Form26Q in every mode, while 195 maps to section ID
                // 17 in Form27Q and is accepted only in daily import. Any other value is an error
                // and leaves SectionID unset.
                if (sectionId == "194A")
                {

                    lorvibexDed.SectionID = 5;
                    lorvibexDed.FormType = FormType.Form26Q;
                }
                else if (rdbDailyImport.Checked && sectionId == "195")
                {

                    lorvibexDed.SectionID = 17;
                    lorvibexDed.FormType = FormType.Form27Q;
                }
                else
                {

                    hasError = true;
                    lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Section"));
                }

                k = k + 1;

                #endregion

                // Deductee code must parse and be 1 or 2, so "01" and "02" both pass; only 1 marks
                // the challan as a company.
                if (lines[k].Length > 0)
                {

                    #region DeducteeCode

                    int[] validValues = new int[] { 1, 2 };

                    int deducteeInt;


                    if (int.TryParse(lines[k].Trim(), out deducteeInt))
                    {

                        if (validValues.Contains(Convert.ToInt32(lines[k].Trim())))
                        {

                            challan.IsCompany = Convert.ToInt32(lines[k].Trim()) == 1 ? true : false;
                            lorvibexDed.DeducteeCode = Convert.ToInt32(lines[k].Trim()) == 1 ? 1 : 2;

                        }
                        else
                        {

                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Specify Either Company/Non Company"));
                        }

                    }
                    else
                    {

                        hasError = true;
                        lstError.Add(CreateError((i + 1), (k + 1), "Specify Only Numbers (01 or 02)"));
                    }
                    #endregion
                }
                else
                {

                    hasError = true;
                    lstError.Add(CreateError((i + 1), (k + 1), "Specify Company/Non Company"));
                }


                k = k + 1;

                #region PAN



                // The PAN never causes an error. A blank value becomes PANNOTAVBL, a value for
                // which ValidatePAN returns a non-empty message becomes PANINVALID, and a valid
                // one is stored trimmed and upper-cased. These placeholder values count again in
                // the warning block, where they can set non-deduction reason 3.
                string txtPAN = lines[k];

                if (txtPAN.Trim().Length == 0)
                {

                    lorvibexDed.DeducteePAN = "PANNOTAVBL";
                    lorvibexDed.DeducteePANReference = "";
                    warningDed.DeducteePAN = "PANNOTAVBL";

                }
                else if (ValidatePAN(txtPAN).Length == 0)
                {

                    lorvibexDed.DeducteePAN = txtPAN.Trim().ToUpper();
                    warningDed.DeducteePAN = txtPAN.Trim().ToUpper();

                }
                else
                {

                    lorvibexDed.DeducteePAN = "PANINVALID";
                    lorvibexDed.DeducteePANReference = "";
                    warningDed.DeducteePAN = "PANINVALID";

                }
                k = k + 1;
                #endregion

                #region Deductee Name

                // The name is required, must pass ValidateAlphaNumeric and may be at most 75
                // characters after trimming.
                string txtDName = lines[k].Trim();


                if (txtDName.Trim().Length > 0)
                {
                    if (ValidateAlphaNumeric(txtDName))
                    {

                        if (txtDName.Trim().Length <= 75)
                        {
                            lorvibexDed.DeducteeName = txtDName.Trim();
                            warningDed.DeducteeName = txtDName.Trim();
                        }
                        else
                        {
                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Deductee Name should be less than 75 chracters"));

                        }
                    }
                    else
                    {
                        hasError = true;
                        lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Deductee  Name"));

                    }
                }
                else
                {
                    hasError = true;
                    lstError.Add(CreateError((i + 1), (k + 1), "Specify Deductee Name"));

                }


                k = k + 1;
                #endregion

                #region Address 1

                // Address lines are optional; a non-blank one must pass ValidateLength for
                // "Address" and ValidateAlphaNumeric, and is stored trimmed. Only Address 1 is
                // also copied to warningDed.
                string txtAdd1 = lines[k];

                if (txtAdd1.Trim().Length > 0)
                {

                    if (ValidateLength(txtAdd1, "Address"))
                    {
                        if (ValidateAlphaNumeric(txtAdd1))
                        {
                            lorvibexDed.Address1 = txtAdd1.Trim();
                            warningDed.Address1 = txtAdd1.Trim();
                        }
                        else
                        {
                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Address 1"));
                        }
                    }
                    else
                    {
                        hasError = true;
                        lstError.Add(CreateError((i + 1), (k + 1), "Address 1  should be of only 25 characters long"));
                    }
                }
                else
                {

                    lorvibexDed.Address1 = string.Empty;
                    warningDed.Address1 = string.Empty;
                }

                k = k + 1;
                #endregion

                #region Address 2

                // Same rules as Address 1, but Address 2 to 4 are stored on lorvibexDed only.
                string txtAdd2 = lines[k];

                if (txtAdd2.Trim().Length > 0)
                {

                    if (ValidateLength(txtAdd2, "Address"))
                    {
                        if (ValidateAlphaNumeric(txtAdd2))
                        {

                            lorvibexDed.Address2 = txtAdd2.Trim();
                        }
                        else
                        {
                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Address 2"));
                        }
                    }
                    else
                    {
                        hasError = true;
                        lstError.Add(CreateError((i + 1), (k + 1), "Address 2  should be of only 25 characters long"));
                    }

                }
                else
                {

                    lorvibexDed.Address2 = string.Empty;

                }

                k = k + 1;
                #endregion

                #region Address 3

                string txtAdd3 = lines[k];

                if (txtAdd3.Trim().Length > 0)
                {

                    if (ValidateLength(txtAdd3, "Address"))
                    {
                        if (ValidateAlphaNumeric(txtAdd3))
                        {

                            lorvibexDed.Address3 = txtAdd3.Trim();
                        }
                        else
                        {
                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Address 3"));
                        }
                    }
                    else
                    {
                        hasError = true;
                        lstError.Add(CreateError((i + 1), (k + 1), "Address 3  should be of only 25 characters long"));
                    }
                }
                else
                {
                    lorvibexDed.Address3 = string.Empty;

                }

                k = k + 1;
                #endregion

                #region Address 4
                string txtAdd4 = lines[k];

                if (txtAdd4.Trim().Length > 0)
                {

                    if (ValidateLength(txtAdd4, "Address"))
                    {

                        if (ValidateAlphaNumeric(txtAdd4))
                        {

                            lorvibexDed.Address4 = txtAdd4.Trim();
                        }
                        else
                        {
                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Address 4"));
                        }
                    }
                    else
                    {
                        hasError = true;
                        lstError.Add(CreateError((i + 1), (k + 1), "Address 4  should be of only 25 characters long"));
                    }
                }
                else
                {

                    lorvibexDed.Address4 = string.Empty;


                }

                k = k + 1;
                #endregion


                #region City

                // City never produces an error: when ValidateLength rejects it, the first 25
                // characters are kept instead.
                string txtCity = lines[k];

                if (txtCity.Trim().Length > 0)
                {
                    if (ValidateLength(txtCity, "Address"))
                    {
                        lorvibexDed.City = txtCity.Trim();
                    }
                    else
                    {

                        lorvibexDed.City = txtCity.Trim().Substring(0, 25);
                    }
                }
                else
                {
                    lorvibexDed.City = string.Empty;
                }
                k = k + 1;

                #endregion


                #region  State

                string state = lines[k].Trim();


                // For section 195 this column holds a bank country code, matched
                // case-insensitively against lstCountryCodes. A match sets StateID 99 and the
                // mapped CountryID; an unmapped or blank code is an error.
                if (sectionId == "195")
                {
                    if (state.Length > 0)
                    {
                        int countryIndex = lstCountryCodes.FindIndex(item => item.BankCountryCode.Trim().ToUpper() == state.Trim().ToUpper());

                        if (countryIndex == -1)
                        {
                            lstError.Add(CreateError((i + 1), (k + 1), "Specified Country Code not mapped to NSDL Country Code."));
                            hasError = true;
                        }
                        else
                        {
                            lorvibexDed.StateID = 99;
                            lorvibexDed.CountryID = lstCountryCodes[lstCountryCodes.FindIndex(item => item.BankCountryCode.Trim().ToUpper() == state.Trim().ToUpper())].CountryID;
                        }


                    }
                    else if (sectionId.ToUpper() == "195")
                    {
                        lstError.Add(CreateError((i + 1), (k + 1), "For Section 195 Bank Country Code is mandatory."));
                        hasError = true;
                    }
                }
                else
                {
                    // Otherwise a given state must be an integer that ValidateStateCode accepts.
                    // When it is blank, daily import uses the branch's state, or 15 when that
                    // lookup returns 0 or less, and leaves StateID at -1 if the branch was not
                    // found. The other modes use deductorState and report an error when it is 0 or
                    // less.
                    if (state.Length > 0)
                    {

                        int stateID;

                        if (!int.TryParse(state, out stateID))
                        {
                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid State Code"));
                        }
                        else
                        {
                            if (ValidateStateCode(stateID))
                            {
                                lorvibexDed.StateID = stateID;

                            }
                            else
                            {
                                hasError = true;
                                lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid State Code"));
                            }

                        }




                    }
                    else if (rdbDailyImport.Checked)
                    {

                        if (lorvibexDed.BranchId > -1)
                        {
                            int branchState = new DeductorFacade().GetDeductorState(lorvibexDed.BranchId);

                            if (branchState > 0)
                            {
                                lorvibexDed.StateID = branchState;
                            }
                            else
                            {
                                lorvibexDed.StateID = 15;
                            }
                        }
                    }
                    else
                    {
                        if (deductorState > 0)
                        {
                            lorvibexDed.StateID = deductorState;

                        }
                        else
                        {
                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Specify State Code"));
                        }
                    }
                }

                k = k + 1;

                #endregion

                #region Pin Code

                string pinCode = lines[k].Trim();

                // Daily import never reports a pin error; section 195 rows always get an empty
                // pin. For other rows a numeric pin that passes ValidateLength is kept and a
                // non-numeric one is cleared.
                if (rdbDailyImport.Checked)
                {
                    if (pinCode.Length > 0)
                    {
                        if (sectionId == "195")
                        {

                            lorvibexDed.Pincode = string.Empty;
                        }
                        else
                        {
                            int outPinCode;


                            if (int.TryParse(pinCode, out outPinCode))
                            {

                                if (ValidateLength(pinCode, "Pincode"))
                                {

                                    lorvibexDed.Pincode = pinCode;
                                }
                                else if (pinCode.Trim().Length < 6)
                                {
                                    lorvibexDed.Pincode = string.Empty;
                                }
                                else
                                {

                                    lorvibexDed.Pincode = pinCode.Trim().Substring(0, 6);

                                }
                            }
                            else
                            {

                                lorvibexDed.Pincode = string.Empty;

                            }
                        }
                    }
                    else
                    {

                        lorvibexDed.Pincode = string.Empty;
                    }

                }
                else
                {
                    // Outside daily import the pin is strict: a non-numeric pin or one that fails
                    // ValidateLength is an error, though section 195 rows and blank pins still get
                    // an empty value.
                    if (pinCode.Length > 0)
                    {

                        if (sectionId == "195")
                        {
                            lorvibexDed.Pincode = string.Empty;
                        }
                        else
                        {
                            int outPinCode;

                            if (int.TryParse(pinCode, out outPinCode))
                            {

                                if (ValidateLength(pinCode, "Pincode"))
                                {

                                    lorvibexDed.Pincode = pinCode;
                                }
                                else
                                {
                                    hasError = true;
                                    lstError.Add(CreateError((i + 1), (k + 1), "Pincode should be of 6 characters long"));

                                }
                            }
                            else
                            {
                                hasError = true;
                                lstError.Add(CreateError((i + 1), (k + 1), "Specify valid PIN code."));
                            }
                        }
                    }
                    else
                    {

                        lorvibexDed.Pincode = string.Empty;
                    }
                }

                k = k + 1;

                #endregion

                #region Amount Paid

                // The amount paid is required and must parse as a double. It fills PaymentMade and
                // OriginalPaymentMade and drives the warning check at the end of the row.
                string txtPaymentAmount = lines[k].Trim();




                if (txtPaymentAmount.Length > 0)
                {
                    double outPaymentAmount;

                    if (!double.TryParse(txtPaymentAmount, out outPaymentAmount))
                    {

                        hasError = true;
                        lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Amount of Payment"));
                    }
                    else
                    {

                        warningDed.PaymentMade = outPaymentAmount;
                        lorvibexDed.PaymentMade = outPaymentAmount;
                        lorvibexDed.OriginalPaymentMade = outPaymentAmount;


                    }


                }
                else
                {

                    hasError = true;
                    lstError.Add(CreateError((i + 1), (k + 1), "Specify Amount of Payment"));
                }

                k = k + 1;


                #endregion

                #region Payment Date
                // Parsed with the page's provider and NoCurrentDateDefault, so a time-only value
                // does not pick up today's date; ValidatePaidCreditedDate must then accept the
                // result.
                string txtPayDate = lines[k].Trim();
                DateTime payDate;

                if (txtPayDate.Length > 0)
                {
                    bool isValidDate = DateTime.TryParse(txtPayDate, provider, DateTimeStyles.NoCurrentDateDefault, out payDate);
                    if (!isValidDate)
                    {
                        hasError = true;
                        lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Paid/Credited date"));
                    }
                    else
                    {
                        if (ValidatePaidCreditedDate(payDate))
                        {

                            lorvibexDed.PaymentDate = payDate;
                            warningDed.PaymentDate = payDate;

                        }
                        else
                        {

                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Paid/Credited date should be with in  financial year"));
                        }

                    }
                }
                else
                {
                    hasError = true;
                    lstError.Add(CreateError((i + 1), (k + 1), "Specify Paid/Credited Date"));

                }
                k = k + 1;

                #endregion

                #region Tax Rate

                // The tax rate fills TaxDeductedRate in import mode and IncomeTaxRate in daily
                // import, 0 to 100 in both, with blank meaning 0. The raw text txtTaxRate is read
                // again later by the certainty-code and warning blocks.
                string txtTaxRate = lines[k].Trim();

                if (rdbImportTDS.Checked)
                {
                    if (txtTaxRate.Trim().Length > 0)
                    {
                        double outTaxRate;

                        if (double.TryParse(txtTaxRate, out outTaxRate))
                        {

                            if (Convert.ToDouble(txtTaxRate) > 100 || Convert.ToDouble(txtTaxRate) < 0)
                            {
                                hasError = true;
                                lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Tax Rate"));
                            }
                            else
                            {
                                lorvibexDed.TaxDeductedRate = Convert.ToDouble(txtTaxRate);

                            }

                        }
                        else
                        {
                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Tax Rate"));
                        }
                    }
                    else
                    {
                        lorvibexDed.TaxDeductedRate = 0;
                    }
                }
                else if (rdbDailyImport.Checked)
                {
                    if (txtTaxRate.Trim().Length > 0)
                    {
                        double outTaxRate;

                        if (double.TryParse(txtTaxRate, out outTaxRate))
                        {

                            if (Convert.ToDouble(txtTaxRate) > 100 || Convert.ToDouble(txtTaxRate) < 0)
                            {
                                hasError = true;
                                lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Tax Rate"));
                            }
                            else
                            {

                                #region For Section 195
                                // For section 195, a rate of 30.9 with a positive value at index
                                // 19, the cess column in daily rows, is stored as income tax rate
                                // 30. The 3 percent cess rate then adds 0.9 when TaxDeductedRate
                                // is rebuilt, which gives 30.9 again.
                                if (sectionId == "195")
                                {
                                    if (Convert.ToDouble(txtTaxRate) == 30.9 && Common.ConvertToDouble(lines[19].Trim()) > 0)
                                    {
                                        lorvibexDed.IncomeTaxRate = 30;
                                    }
                                    else
                                    {
                                        lorvibexDed.IncomeTaxRate = Convert.ToDouble(txtTaxRate);
                                    }

                                }
                                else
                                {
                                    lorvibexDed.IncomeTaxRate = Convert.ToDouble(txtTaxRate);
                                }

                                #endregion
                            }

                        }
                        else
                        {
                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Tax Rate"));
                        }
                    }
                    else
                    {
                        lorvibexDed.IncomeTaxRate = 0;
                    }
                }
                else
                {
                    lorvibexDed.TaxDeductedRate = 0;
                }

                k = k + 1;

                #endregion

                #region NonDeductionEntry


                // In import mode this column is a Y/N flag: "N" sets NonDeductionEntry true, while
                // "Y" or blank set it false. In the other modes a non-blank value is a certificate
                // number, accepted when ValidateCertificateNo returns an empty message.
                string txtNonDedEntry = lines[k].Trim();

                if (rdbImportTDS.Checked)
                {
                    if (txtNonDedEntry.ToUpper() == "N" || txtNonDedEntry.ToUpper() == "Y" || txtNonDedEntry == "")
                    {
                        if (txtNonDedEntry.ToUpper() == "N")
                            lorvibexDed.NonDeductionEntry = true;
                        else
                            lorvibexDed.NonDeductionEntry = false;
                    }
                    else
                    {

                        hasError = true;
                        lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Non Deduction Entry"));
                    }
                }
                else
                {
                    if (txtNonDedEntry != "")
                    {
                        string messageCertNo = ValidateCertificateNo(txtNonDedEntry);
                        if (messageCertNo != "")
                        {
                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Specify valid Non Deduction Certificate No."));
                        }
                        else
                        {
                            lorvibexDed.CertNo = txtNonDedEntry;
                        }
                    }
                }
                k = k + 1;
                #endregion

                // Non-import rows get non-deduction reason 2. Import and daily rows keep 0 unless
                // the warning block sets 3.
                if (rdbNonImportTDS.Checked)
                {
                    lorvibexDed.NonDeductionReason = 2;
                }

                #region Tax Amount

                // The tax amount goes to TaxDeducted in import mode and to IncomeTax in daily
                // import, with blank meaning 0; the other mode does not read this column.
                string txtTaxAmount = lines[k].Trim();

                if (rdbImportTDS.Checked)
                {
                    if (txtTaxAmount.Trim().Length > 0)
                    {

                        double outTaxAmount;

                        if (double.TryParse(txtTaxAmount, out outTaxAmount))
                        {


                            if (Convert.ToDouble(txtTaxAmount) == 0)
                            {
                                lorvibexDed.TaxDeducted = 0;
                            }
                            else
                            {
                                lorvibexDed.TaxDeducted = Convert.ToDouble(txtTaxAmount);
                            }
                        }
                        else
                        {
                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Tax Amount"));
                        }
                    }
                    else
                    {
                        lorvibexDed.TaxDeducted = 0;
                    }
                }
                else if (rdbDailyImport.Checked)
                {
                    if (txtTaxAmount.Trim().Length > 0)
                    {

                        double outTaxAmount;

                        if (double.TryParse(txtTaxAmount, out outTaxAmount))
                        {
                            if (Convert.ToDouble(txtTaxAmount) == 0)
                            {
                                lorvibexDed.IncomeTax = 0;
                            }
                            else
                            {
                                lorvibexDed.IncomeTax = Convert.ToDouble(txtTaxAmount);
                            }

                        }
                        else
                        {
                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Income Tax Amount"));
                        }
                    }
                    else
                    {
                        lorvibexDed.IncomeTax = 0;
                    }
                }
                k = k + 1;
                #endregion

                #region Tax Deducted Date

                // Only import and daily modes read the deducted date, and there it is required.
                // forCount counts every date that parses, including dates that
                // ValidateDeductedDate then rejects.
                string txtTaxDate = lines[k].Trim();

                if (rdbImportTDS.Checked || rdbDailyImport.Checked)
                {
                    if (txtTaxDate.Length > 0)
                    {

                        DateTime taxDate;

                        if (!DateTime.TryParse(txtTaxDate, provider, DateTimeStyles.NoCurrentDateDefault, out taxDate))
                        {

                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Tax Deducted Date"));
                        }
                        else
                        {
                            forCount++;

                            if (ValidateDeductedDate(taxDate))
                            {

                                lorvibexDed.DeductedDate = taxDate;

                            }
                            else
                            {

                                hasError = true;
                                lstError.Add(CreateError((i + 1), (k + 1), "Tax Deducted Date should be in financial year and less than the current date"));

                            }

                        }
                    }
                    else
                    {

                        hasError = true;
                        lstError.Add(CreateError((i + 1), (k + 1), "Specify Tax Deducted Date"));

                    }
                }


                #endregion

                k = k + 1;

                // Once a deducted date has been stored, GetQuarter derives the challan and warning
                // quarters from it, replacing the quarter chosen on the page; lorvibexDed.Quarter
                // keeps its earlier value.
                if (rdbImportTDS.Checked || rdbDailyImport.Checked)
                {
                    if (lorvibexDed.DeductedDate != Common.DefaultDate)
                    {
                        warningDed.Quarter = challan.Quarter = GetQuarter(lorvibexDed.DeductedDate);
                    }
                }

                #region Certificate Date 

                // The certificate date applies to import mode only. It is parsed with
                // DateTime.TryParse without the page's provider, so it follows the current
                // culture's date format.
                if (rdbImportTDS.Checked)
                {
                    f16a.BranchID = SessionHelper.Current.SelectedBranchID;

                    DateTime certDate;

                    if (DateTime.TryParse(lines[k].Trim(), out certDate))
                    {
                        f16a.CertificateDate = Convert.ToDateTime(lines[k].Trim());
                    }
                    else
                    {

                        hasError = true;
                        lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Certificate Date"));

                    }

                    f16a.SectionID = 5;
                }

                k = k + 1;
                #endregion

                #region  Bank BSR Code

                // This column depends on the mode. In import mode it is the bank BSR code, numeric
                // and exactly 7 characters; in daily import for section 195 it is the cess amount,
                // which must be positive and sets EducationCessRate 3. All other rows get zero
                // cess. Cess errors set HasCriticalError, not hasError.
                string bsrCode = lines[k].Trim();

                if (rdbImportTDS.Checked)
                {
                    if (bsrCode.Length > 0)
                    {
                        int bsrCodeValue;

                        if (int.TryParse(bsrCode, out bsrCodeValue))
                        {

                            if (bsrCode.Length == 7)
                            {
                                challan.BankBSRCode = bsrCode.Trim();
                            }
                            else
                            {
                                hasError = true;
                                lstError.Add(CreateError((i + 1), (k + 1), "Bank Code should be 7 characters"));
                            }
                        }
                        else
                        {
                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Specify valid Bank Code."));
                        }
                    }
                    else
                    {
                        hasError = true;
                        lstError.Add(CreateError((i + 1), (k + 1), "Specify Bank Code"));
                    }
                }
                else if (rdbDailyImport.Checked && sectionId == "195")
                {

                    if (bsrCode.Length > 0)
                    {

                        double cessAmt;

                        if (!double.TryParse(bsrCode, out cessAmt))
                        {
                            lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Cess Amount"));
                            HasCriticalError = true;
                        }
                        else
                        {

                            if (Convert.ToDouble(bsrCode) <= 0)
                            {
                                lstError.Add(CreateError((i + 1), (k + 1), " Cess Amount Should be greater than 0"));
                                HasCriticalError = true;
                            }
                            else
                            {

                                lorvibexDed.EducationCess = Convert.ToDouble(bsrCode);
                                lorvibexDed.EducationCessRate = 3;
                            }

                        }
                    }
                    else
                    {
                        lorvibexDed.EducationCess = 0;
                        lorvibexDed.EducationCessRate = 0;
                    }
                }
                else
                {
                    lorvibexDed.EducationCess = 0;
                    lorvibexDed.EducationCessRate = 0;
                }


                k = k + 1;
                #endregion

                #region Bank ChallanNo

                // In import mode this column is the bank challan number, numeric and exactly 5
                // characters. In daily import it is a 16-digit term deposit account number stored
                // in AdditionalField1; it is parsed as long because 16 digits exceed the int
                // range. The other mode stores an empty AdditionalField1.
                string bankChallanNo = lines[k].Trim();

                if (rdbImportTDS.Checked)
                {
                    if (bankChallanNo.Length > 0)
                    {

                        int bankChallanNoValue;

                        if (int.TryParse(bankChallanNo, out bankChallanNoValue))
                        {

                            if (bankChallanNo.Length == 5)
                            {

                                challan.BankChallanNumber = bankChallanNo.Trim();
                                challan.LastBankChallanNumber = bankChallanNo.Trim();
                            }
                            else
                            {
                                hasError = true;
                                lstError.Add(CreateError((i + 1), (k + 1), "Bank challan No should be 5 characters"));
                            }
                        }
                        else
                        {
                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Specify valid Bank Challan No."));
                        }
                    }
                    else
                    {
                        hasError = true;
                        lstError.Add(CreateError((i + 1), (k + 1), "Specify Bank Challan No."));
                    }
                }
                else
                {
                    string txtTermNo = lines[k].Trim();

                    if (rdbDailyImport.Checked)
                    {
                        if (txtTermNo.Length > 0)
                        {

                            long termNo;

                            if (long.TryParse(txtTermNo, out termNo))
                            {

                                if (txtTermNo.Length == 16)
                                {
                                    lorvibexDed.AdditionalField1 = txtTermNo.Trim();
                                }
                                else
                                {
                                    hasError = true;
                                    lstError.Add(CreateError((i + 1), (k + 1), "Term Deposit Account No should be 16 characters"));
                                }
                            }
                            else
                            {
                                hasError = true;
                                lstError.Add(CreateError((i + 1), (k + 1), "Specify valid Term Deposit Account No."));
                            }
                        }
                        else
                        {
                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Specify Term Deposit Account No"));
                        }
                    }
                    else
                    {
                        lorvibexDed.AdditionalField1 = "";

                    }

                }



                k = k + 1;
                #endregion

                #region Bank Paid Date

                // Import mode reads the challan paid date here and checks it with
                // ValidateChallanDate, whose error text quotes maxChallanDate. Daily import reads
                // a URN instead, which may be blank or up to 25 characters.
                if (rdbImportTDS.Checked)
                {

                    string bankChallanDate = lines[k].Trim();

                    DateTime validDate;

                    if (bankChallanDate.Length > 0)
                    {

                        if (!DateTime.TryParse(bankChallanDate, provider, DateTimeStyles.NoCurrentDateDefault, out validDate))
                        {

                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Paid/Credited date"));
                        }
                        else
                        {

                            #region Validate Bank Chellan date
                            if (ValidateChallanDate(validDate))
                            {
                                challan.ChallanPaidDate = validDate;
                                challan.LastChallanPaidDate = validDate;
                            }
                            else
                            {

                                hasError = true;
                                lstError.Add(CreateError((i + 1), (k + 1), string.Concat(" Challan  with challan  Date less than '", maxChallanDate, "' are allowed.")));

                            }

                            #endregion

                        }
                    }
                    else
                    {

                        hasError = true;
                        lstError.Add(CreateError((i + 1), (k + 1), "Specify Bank Challan Date."));

                    }

                }
                else if (rdbDailyImport.Checked)
                {
                    string urn = lines[k].Trim();

                    if (urn.Trim().Length > 0)
                    {

                        if (urn.Trim().Length > 25)
                        {
                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "URN should be only 25 characters"));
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

                k = k + 1;

                #endregion



                #region Customer ID

                // Customer ID is required in every mode, must not be "0" and may be at most 20
                // characters after trimming.
                string customerID = lines[k].Trim();

                if (customerID.Trim().Length > 0)
                {

                    if (customerID.Trim() != "0")
                    {

                        if (customerID.Trim().Length > 20)
                        {
                            hasError = true;
                            lstError.Add(CreateError((i + 1), (k + 1), "Customer ID should be only 20 characters"));
                        }
                        else
                        {
                            lorvibexDed.CustomerID = customerID;
                            warningDed.CustomerID = customerID;
                        }

                    }
                    else
                    {

                        hasError = true;
                        lstError.Add(CreateError((i + 1), (k + 1), "Specify Valid Customer ID"));
                    }

                }
                else
                {

                    hasError = true;
                    lstError.Add(CreateError((i + 1), (k + 1), "Specify Customer ID"));

                }





                // The four columns after Customer ID are skipped without being read, keeping k in
                // step with the row layout.
                k = k + 1;
                k = k + 1;
                k = k + 1;
                k = k + 1;
                #endregion

                #region certainty code
                if (rdbImportTDS.Checked)
                {
                    double result;

                    if (double.TryParse(txtTaxRate, out result))
                    {

                        switch (Convert.ToDouble(txtTaxRate).ToString().Trim())
                        {
                            case "22":
                                {
                                    lorvibexDed.IncomeTaxRate = 20;
                                    lorvibexDed.SurchargeRate = 10;
                                    break;
                                }
                            case "2.2":
                                {
                                    lorvibexDed.IncomeTaxRate = 2;
                                    lorvibexDed.SurchargeRate = 10;
                                    break;
                                }
                            case "1.1":
                                {
                                    lorvibexDed.IncomeTaxRate = 1;
                                    lorvibexDed.SurchargeRate = 10;
                                    break;
                                }
                            case "11":
                                {
                                    lorvibexDed.IncomeTaxRate = 10;
                                    lorvibexDed.SurchargeRate = 10;
                                    break;
                                }
                            case "20":
                                {
                                    lorvibexDed.IncomeTaxRate = 20;
                                    lorvibexDed.SurchargeRate = 0;
                                    break;
                                }
                            case "2":
                                {
                                    lorvibexDed.IncomeTaxRate = 2;
                                    lorvibexDed.SurchargeRate = 0;
                                    break;
                                }
                            case "10":
                                {
                                    lorvibexDed.IncomeTaxRate = 10;
                                    lorvibexDed.SurchargeRate = 0;
                                    break;
                                }
                            case "16.5":
                                {
                                    lorvibexDed.IncomeTaxRate = 15;
                                    lorvibexDed.SurchargeRate = 10;
                                    break;
                                }
                            case "15":
                                {
                                    lorvibexDed.IncomeTaxRate = 15;
                                    lorvibexDed.SurchargeRate = 0;
                                    break;
                                }
                            default:
                                {
                                    lorvibexDed.IncomeTaxRate = Convert.ToDouble(txtTaxRate);
                                    lorvibexDed.SurchargeRate = 0;
                                    break;
                                }
                        }
                    }
                }

                #endregion



                #region Code Implemented for warning

                // In import and daily modes, a rate of 20 or more on a row whose PAN is
                // PANAPPLIED, PANNOTAVBL or PANINVALID sets non-deduction reason 3.
                if (rdbImportTDS.Checked || rdbDailyImport.Checked)
                {
                    double outTaxRate;

                    if (double.TryParse(txtTaxRate, out outTaxRate))
                    {
                        if (Convert.ToDouble(txtTaxRate.Trim()) >= 20)
                        {

                            if (lorvibexDed.DeducteePAN.ToUpper() == "PANAPPLIED" || lorvibexDed.DeducteePAN.ToUpper() == "PANNOTAVBL" || lorvibexDed.DeducteePAN.ToUpper() == "PANINVALID")
                            {
                                lorvibexDed.NonDeductionReason = 3;
                            }

                        }
                    }
                }

                #endregion


                // Import mode splits the total into parts: IncomeTax = floor(TaxDeducted ×
                // IncomeTaxRate / TaxDeductedRate), Surcharge = floor(IncomeTax × SurchargeRate /
                // 100), and the remainder, never below 0, is cess. With TaxDeducted 2200 at rate
                // 22, IncomeTax is 2000, Surcharge 200 and cess 0. A zero TaxDeductedRate skips
                // the division and treats the whole amount as income tax.
                if (rdbImportTDS.Checked)
                {
                    lorvibexDed.IncomeTax = lorvibexDed.TaxDeductedRate == 0 ? lorvibexDed.TaxDeducted : Math.Floor((lorvibexDed.TaxDeducted * lorvibexDed.IncomeTaxRate) / lorvibexDed.TaxDeductedRate);
                    lorvibexDed.Surcharge = Math.Floor((lorvibexDed.IncomeTax * lorvibexDed.SurchargeRate) / 100);
                    lorvibexDed.EducationCess = Math.Floor((lorvibexDed.TaxDeducted - (lorvibexDed.IncomeTax + lorvibexDed.Surcharge)) > 0 ? lorvibexDed.TaxDeducted - (lorvibexDed.IncomeTax + lorvibexDed.Surcharge) : 0);
                }
                else if (rdbDailyImport.Checked)
                {
                    // Daily import builds the total from the parts instead: TaxDeducted =
                    // IncomeTax + EducationCess, and the rate is IncomeTaxRate plus
                    // EducationCessRate percent of it, computed in decimal. With rate 30 and cess
                    // rate 3 this gives 30 + 30 / 100 × 3 = 30.9.
                    lorvibexDed.TaxDeducted = lorvibexDed.IncomeTax + lorvibexDed.EducationCess;
                    lorvibexDed.TaxDeductedRate = Common.ConvertToDouble(Convert.ToDecimal(lorvibexDed.IncomeTaxRate) + Convert.ToDecimal(lorvibexDed.IncomeTaxRate) / 100 * Convert.ToDecimal(lorvibexDed.EducationCessRate));
                }



                // A zero payment raises no warning. A negative payment, or one smaller than the
                // tax deducted, flags the row, so warningDed is added to warningDedList and count
                // goes up.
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



                // Attached only now because several of the blocks above fill in fields of the
                // challan and Form16A.
                lorvibexDed.challan = challan;
                lorvibexDed.Form16A = f16a;
            }

            lst.Add(lorvibexDed);

            if (warnError)
            {
                count++;
                warningDedList.Add(warningDed);
            }

            #endregion
        }

        #endregion

        // Drops the method's reference to the file text before the error report or the save step.
        fileLines = null;


        // In this method hasError is only ever set to true, so a single flagged row blocks the
        // whole file. The ErrorList entries are converted with ListConvertor using the list's
        // element type, copied into a table named Errors, and passed with the input path to
        // GenerateErrorFile.
        if (hasError)
        {
            DataSet finaldsError = Jalsano.Framework.Utils.ListConvertor.ConvertToDataSet(lstError.GetType().GetGenericArguments()[0], lstError);

            DataSet exportError = new DataSet();

            DataTable errorTable = finaldsError.Tables[0].Copy();

            errorTable.TableName = "Errors";

            exportError.Tables.Add(errorTable);

            GenerateErrorFile(exportError, path);
            BasePage.ShowAlertMessage("Some Error(s) Found.Click on View Error(s) for more Details");


            return false;

        }

        // Daily import saves rows grouped by branch: the distinct branch codes are taken 20 at a
        // time, and each batch's rows, ordered by branch code, go to BulkImport. Forty-five codes,
        // for example, give batches of 20, 20 and 5. A failed batch returns false at once, after
        // earlier batches have already been passed to BulkImport.
        if (rdbDailyImport.Checked)
        {
            List<string> branchCodes = lst.Select(item => item.BranchCode).Distinct().ToList();


            int loop = 0;
            int limit = 20;
            int totalImported = 1;
            int updateCount = 0;
            List<LORVIBEXDeduction> importedDed = null;
            while (branchCodes.Skip(loop).Take(limit).Count() > 0)
            {
                IEnumerable<string> branchBatch = branchCodes.Skip(loop).Take(limit);

                string idsQuery = string.Empty;

                foreach (string code in branchCodes.Skip(loop).Take(limit))
                {
                    idsQuery = idsQuery + "," + code;
                }


                // Keeps only rows whose BranchCode is in this batch; because the codes are
                // distinct, each row lands in exactly one batch.
                importedDed = (from all in lst
                               join branch in branchBatch on all.BranchCode equals branch
                               select all).OrderBy(item => item.BranchCode).ToList();

                // updateCount adds up the rows sent to BulkImport across all batches.
                updateCount += importedDed.Count();
                if (!BulkImport(importedDed, rdbImportTDS.Checked))
                    return false;

                loop = loop + limit;

                totalImported = totalImported + importedDed.Count();
            }

            // Per-branch summary: key is the branch code, value the number of rows and Amt the sum
            // of TaxDeducted.
            var result = lst.Where(item => item.BranchCode != null)
                  .GroupBy(item => item.BranchCode)
                  .Select(group => new { key = group.Key, value = group.Count(), Amt = group.Sum(item => item.TaxDeducted) }).ToList();

            DataTable summaryTable = ToNullDataTable(result);


            // The summary is written next to the input file as DailyImport_ followed by today's
            // date in ddMMyyyy. DisplayLog receives the same file as a path that starts at the
            // UserFiles folder, prefixed with "~".
            using (var tw = new StreamWriter(Directory.GetParent(path).FullName + @"\DailyImport_" + DateTime.Now.ToString("ddMMyyyy") + ".txt"))
            {
                WriteDataTable(summaryTable, tw, true);
            }
            DisplayLog("~" +
                Directory.GetParent(path).FullName.Substring(Directory.GetParent(path).FullName.IndexOf(Path.DirectorySeparatorChar + "UserFiles")) + @"\DailyImport_" + DateTime.Now.ToString("ddMMyyyy") + ".txt");

            importedDed = null;

        }
        else
        {
            // Outside daily import, lst is not saved here. UpdateCurReqForNew is called for the
            // selected branch, the page shows "Under Progress..." with btnImport disabled, and
            // SendMessageToQueue is called.
            new F005_ImportFacade().UpdateCurReqForNew(Common.ConvertToInt(SessionHelper.Current.SelectedBranchID));
            lblstatus.Text = "Under Progress...";
            btnImport.Enabled = false;
            SendMessageToQueue();
        }






        return true;
    }

    #endregion
}
