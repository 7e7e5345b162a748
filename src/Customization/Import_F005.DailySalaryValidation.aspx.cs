/*
 * Validates a "||"-delimited import file of per-branch payment rows, then, once the user confirms,
 * imports the rows in batches and writes a per-branch summary file. All the work is done by one
 * method that runs in up to three passes chosen by its flags. The validate pass reads the file,
 * checks branches, deductors and existing records against the database, and then checks the fields
 * of every row. A pass without confirmation reloads the earlier results and rewrites the error
 * file, and a confirm pass imports. Findings go to two lists, hard errors that set hasError and
 * warnings that set HasWarningError and HasCriticalError; when warnings exist, the validate pass
 * parks its state in Session under keys the later passes read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Data;
using Excel;
using Jalsano.TDS.BusinessObjects;
using Jalsano.Framework;
using Jalsano.TDS.BusinessLayer.Facade;

public partial class Customization_Import_F005 : BasePage
{
    /// <summary>
    /// Returns false only when an import batch fails; validation errors never change the result and
    /// are reported through the error file instead. With validate true the file at filePath is
    /// checked, with validate false the state saved in Session by an earlier validate call is used,
    /// and with confirm true the rows are imported if no hard errors and no pending warnings
    /// remain. Both flags can be true in one call.
    /// </summary>
    private bool HasValidData(string filePath, bool confirm, bool validate)
    {
        // Stays true unless ImportData reports a failure, so a call that only validates returns
        // true even when errors were found.
        bool isSuccess = true;
        IEnumerable<Branch> distinctCodes = null;
        // Each line is one record whose fields are separated by the two-character token "||"; the
        // field indexes used below (0 to 24) refer to this split.
        string[] seperator = new string[] { "||" };
        string[] allLines = null;
        string[] allRows = null;

        // Hard errors. Any entry here sets hasError, which blocks both the import and the summary
        // file.
        var errorList = new List<ErrorList>();
        if (validate)
        {
            // hasError is a page field that the later passes restore from Session, so it is reset
            // before each fresh validation.
            hasError = false;
            // Numbers rows from 1. The Select below increments it once per line while ToList
            // materialises the query, so lineNo matches the i + 1 used by the per-row checks.
            int count = 1;
            double taxDeducted = 0.0;
            double amountPayment = 0.0;
            // Becomes a comma-separated list of the file's distinct branch codes, which is passed
            // to the two database lookups below.
            string BranchCodesToDeductors = "";
            var allBankCountryCodes = new F007_ImportFacade().GetAllBankCountryCode();

            // Reads the whole file into memory. allRows starts as the same array and is later
            // filtered for import, while allLines keeps every line.
            allLines = System.IO.File.ReadAllLines(filePath);
            allRows = allLines;

            #region Check whether PAN is specified for a particular PAN Reference No

            // allPANRefNo maps a "branchCode-referenceNo" key to the PAN held in master, and
            // allPan holds "branchCode-pan" values; both are compared with each row's PAN further
            // down.
            var allPANRefNo = new F006_ImportFacade().GetAllPANRefNo();
            var allPan = new F006_ImportFacade().GetAllPan();
            // These are filled while rows are scanned, so a row is only compared with the rows
            // above it. The first maps "branchCode-referenceNo" to the first PAN seen, and the
            // second records each "branchCode-pan" pair already seen.
            var allBranchTransactionPANInfo = new Dictionary<string, string>();
            var allBranchTransactionPANRefInfo = new Dictionary<string, string>();
            #endregion

            // Warnings, kept apart from errorList (the two names differ only in case). Entries set
            // HasWarningError and HasCriticalError rather than hasError, and they get their own
            // error file when validation ends.
            var ErrorList = new List<ErrorList>();

            // Kept in a page field; its BRANCHCODE column supplies the known branches for the
            // check below.
            branchTable = new F006_ImportFacade().BranchTable();

            // Any selection other than the first three quarter radios falls through to quarter 4.
            _quarter = (rdbForm15GHQ1.Checked) ? 1 : ((rdbForm15GHQ2.Checked) ? 2 : ((rdbForm15GHQ3.Checked) ? 3 : 4));

            #region Branch Check
            // The branch code is field 0 minus its first character, so a first field of "X1001"
            // gives "1001". Distinct and the Except below depend on how Branch compares instances.
            var distinctBranchCodes = allLines.Select(line => new Branch() { BranchCode = line.Split(seperator, StringSplitOptions.None)[0].Substring(1) }).Distinct().ToArray();
            var existingBranches = (from branch in branchTable.AsEnumerable()
                                    select new Branch()
                                    {
                                        BranchCode = branch.Field<string>("BRANCHCODE")
                                    }).ToArray();

            // Holds the codes in the file that are missing from the branch table; existingBranches
            // is dropped right after because only this difference is needed.
            var NotFoundBranches = distinctBranchCodes.Except(existingBranches);
            existingBranches = null;

            // Holds one entry per line with its row number, its branch code and a form flag that
            // is 0 when field 1 is exactly "NA" and 1 otherwise. The flag is later matched against
            // FORMID in the existing-record check.
            var releatedNonDeductorData = allLines.Select(line => new { lineNo = count++, branchCode = line.Split(seperator, StringSplitOptions.None)[0].Substring(1), formId = line.Split(seperator, StringSplitOptions.None)[1] == "NA" ? 0 : 1 }).ToList();

            #region Checking Branches
            // Each unknown branch is reported once, on the first row where it appears, with column
            // 1.
            if (NotFoundBranches.Count() > 0)
            {
                var errorBranches = (from b in releatedNonDeductorData
                                     join c in NotFoundBranches on b.branchCode equals c.BranchCode
                                     group b by new { b.branchCode } into branchGroup
                                     select new
                                     {
                                         ErrorCode = branchGroup.Key.branchCode,
                                         ErrorRow = branchGroup.Min(item => item.lineNo)

                                     }).ToList();

                foreach (var err in errorBranches)
                {
                    hasError = true;
                    errorList.Add(CreateError(err.ErrorRow, 1, "Branch Code (" + err.ErrorCode + ") doesn't exists."));
                }
                errorBranches = null;
            }
            #endregion

            #endregion

            #region Deductor Check
            // Runs only when every branch exists. The later stages use the same guard, so one kind
            // of failure is reported before the next is looked for.
            if (errorList.Count == 0)
            {
                // Putting a comma before every code and dropping the first character gives
                // "A,B,C". With no lines at all the string is empty and Substring(1) throws.
                foreach (var branch in distinctBranchCodes)
                {
                    BranchCodesToDeductors += "," + branch.BranchCode;
                }

                BranchCodesToDeductors = BranchCodesToDeductors.Substring(1);
                // A second leading comma appears when a branch code is empty: codes "" and "B1"
                // give ",,B1", then ",B1" after Substring(1), then "B1" here.
                // BranchCodesToDeductors itself keeps that comma for the next lookup.
                var existingDeductors = new F006_ImportFacade().BranchDeductorList(BranchCodesToDeductors.StartsWith(",") ? BranchCodesToDeductors.Remove(0, 1) : BranchCodesToDeductors,
                                                 Convert.ToInt16(_quarter)); //Quarter

                // Each file branch whose code appears in the returned list is reported once, on
                // its first row, with column 0.
                var errorDeductors = (from di in releatedNonDeductorData
                                      join e in existingDeductors on di.branchCode equals e.ToString()
                                      group di by new { di.branchCode } into branchGroup
                                      select new { ErrorCode = branchGroup.Key.branchCode, ErrorRow = branchGroup.Min(item => item.lineNo) }).ToList();//Deductor check
                existingDeductors = null;

                foreach (var err in errorDeductors)
                {
                    hasError = true;
                    errorList.Add(CreateError(err.ErrorRow, 0, "Deductor Details are not available for the selected month of quarter for BranchCode (" + err.ErrorCode + ")."));
                }
            }
            #endregion

            #region Non Deductors Record Check
            // Also requires an empty errorList, so deductor problems suppress this database check.
            if (errorList.Count == 0)
            {
                // Returns rows with BRANCHCODE and FORMID for the selected month. A file row
                // clashes when both its branch code and its form flag match one of these rows.
                var existingNonDeductors = new F011_ImportFacade().GetDeductionCount(BranchCodesToDeductors, Convert.ToInt32(ddlMonth.SelectedValue));

                var matchingRecords = (from b in releatedNonDeductorData
                                       join nonDeductor in existingNonDeductors.AsEnumerable() on new { BranchCode = b.branchCode, FormId = b.formId } equals new { BranchCode = nonDeductor.Field<string>("BRANCHCODE"), FormId = nonDeductor.Field<int>("FORMID") }
                                       select new
                                       {
                                           lineNo = b.lineNo,
                                           BranchCode = b.branchCode
                                       }).ToList();

                // Kept only to be stored in Session, so the later passes have the branches with
                // clashing records.
                distinctCodes = matchingRecords.Select(code => new Branch() { BranchCode = code.BranchCode }).Distinct().ToList();

                foreach (var nonDeductor in matchingRecords)
                {
                    // errorList is empty when this loop starts, so this guard only stops a row
                    // from being reported twice when it matches more than one returned record.
                    if (!errorList.Exists(err => err.RowNo == nonDeductor.lineNo))
                    {
                        hasError = true;
                        errorList.Add(CreateError(nonDeductor.lineNo, 0, "Records found for section 92B in Branch Code (" + nonDeductor.BranchCode + ") for the selected month."));
                    }
                }
                releatedNonDeductorData = null;
                matchingRecords = null;
            }
            #endregion

            #region For Each Row
            // Field-level checks run only if the branch, deductor and existing-record checks all
            // passed. The checks below collect every problem on a row instead of stopping at the
            // first one.
            if (!hasError)
            {
                for (int i = 0; i < allLines.Length; i++)
                {
                    // Indexing up to field 24 assumes each line has at least 25 fields; a shorter
                    // line throws IndexOutOfRangeException here or below.
                    string[] currentLine = allLines[i].Split(seperator, StringSplitOptions.None);
                    // Reset for each row, so one row's amounts never feed the IT amount, deducted
                    // date or cess checks of the next row.
                    amountPayment = 0.0;
                    taxDeducted = 0.0;
                    var pan = currentLine[3].Trim();
                    // Trimmed before the first character is removed, whereas the earlier branch
                    // checks did not trim, so leading spaces can give a different code here.
                    var branchCode = currentLine[0].Trim().Substring(1);
                    var referenceNo = currentLine[22].Trim();
                    // An empty PAN becomes the placeholder PANNOTAVBL. This makes the next test
                    // always true and sends the row to the "Specify valid PAN" error below.
                    if (pan.Length == 0)
                    {
                        pan = "PANNOTAVBL";
                    }
                    if (pan.Length > 0)
                    {
                        // Only a real PAN, not one of the three placeholder values, is checked for
                        // format and duplicates; the comparison ignores case.
                        if (pan.ToUpper() != "PANAPPLIED" && pan.ToUpper() != "PANINVALID" && pan.ToUpper() != "PANNOTAVBL")
                        {
                            // ValidatePAN returns an empty string for a good PAN and a message
                            // otherwise. Column 4 is field 3 plus one, the convention every
                            // per-row error follows.
                            var validationMessage = ValidatePAN(pan).Trim();
                            if (validationMessage.Length > 0)
                            {
                                errorList.Add(CreateError(i + 1, 4, validationMessage));
                                hasError = true;
                            }
                            else
                            {
                                // If some key containing "D_" already maps to this branchCode-pan
                                // value, the PAN is accepted against master and no conflict is
                                // reported.
                                var matchingRecords = allPan.Where(q => q.Key.Contains("D_") && q.Value == branchCode + "-" + pan).Select(q => q.Value).ToArray();

                                if (matchingRecords.Count() == 0)
                                {
                                    // Otherwise every master entry holding that value is reported,
                                    // and the second '-'-separated part of its key is shown as the
                                    // existing reference number.
                                    if (allPan.ContainsValue(branchCode + "-" + pan))
                                    {
                                        var panMatches = allPan.Where(q => q.Value == branchCode + "-" + pan);
                                        foreach (var match in panMatches)
                                        {
                                            var result = match.Key.Split('-');
                                            errorList.Add(CreateError(i + 1, 4, "Given PAN " + pan + " is already specified for " + result[1] + " 'Reference No.' in master.  'Reference No.' given in Import file is " + referenceNo + "."));
                                            hasError = true;
                                        }
                                    }
                                }
                                // The same test is run against the pairs collected from earlier
                                // rows of this file, so a PAN repeated within one branch is
                                // reported on each later row.
                                var importMatchingRecords = allBranchTransactionPANRefInfo.Where(q => q.Key.Contains("D_") && q.Value == branchCode + "-" + pan).Select(q => q.Value).ToArray();
                                if (importMatchingRecords.Count() == 0)
                                {
                                    if (allBranchTransactionPANRefInfo.ContainsValue(branchCode + "-" + pan))
                                    {
                                        var panMatches = allBranchTransactionPANRefInfo.Where(q => q.Value == branchCode + "-" + pan);
                                        foreach (var match in panMatches)
                                        {
                                            var result = match.Key.Split('-');
                                            errorList.Add(CreateError(i + 1, 4, "Given PAN " + pan + " is already specified for " + result[1] + " 'Reference No.' in import file for same branch.  'Reference No.' given in Import file is " + referenceNo + "."));
                                            hasError = true;
                                        }
                                    }
                                    else
                                    {
                                        // This branch and PAN are seen for the first time in the
                                        // file, so the pair is recorded and later rows are
                                        // compared with it.
                                        if (!allBranchTransactionPANRefInfo.ContainsKey(branchCode + "-" + pan))
                                        {
                                            allBranchTransactionPANRefInfo.Add(branchCode + "-" + pan, branchCode + "-" + pan);
                                        }

                                    }
                                }
                            }
                        }
                        else
                        {
                            // Reached for PANAPPLIED, PANINVALID and PANNOTAVBL, including an
                            // empty PAN, so each of these is a hard error on the row.
                            errorList.Add(CreateError(i + 1, 4, "Specify valid PAN"));
                            hasError = true;
                        }
                        if (pan.ToUpper() != "PANAPPLIED" && pan.ToUpper() != "PANINVALID" && pan.ToUpper() != "PANNOTAVBL")
                        {

                            // A reference number that master already ties to a different PAN is
                            // only a warning. It goes to ErrorList and does not stop the row's
                            // other checks.
                            if (allPANRefNo.ContainsKey(branchCode + "-" + referenceNo) && allPANRefNo[branchCode + "-" + referenceNo] != pan)
                            {
                                ErrorList.Add(CreateError(i + 1, 4, "For given Reference No., the PAN given in file is " + pan + ". PAN present in master is " + allPANRefNo[branchCode + "-" + referenceNo]));
                                HasWarningError = true;
                                HasCriticalError = true;
                            }

                            // Within the file, the first PAN given for a branch and reference
                            // number wins. A later row with a different PAN is warned about, and a
                            // row with the same PAN adds nothing.
                            if (allBranchTransactionPANInfo.ContainsKey(branchCode + "-" + referenceNo))
                            {

                                if (allBranchTransactionPANInfo[branchCode + "-" + referenceNo] != pan)
                                {
                                    ErrorList.Add(CreateError(i + 1, 4, "For given Reference No., the PAN given in file is " + pan + ". PAN already present in import file for same branch is " + allBranchTransactionPANInfo[branchCode + "-" + referenceNo]));
                                    HasWarningError = true;
                                    HasCriticalError = true;
                                }
                            }
                            else if (!allBranchTransactionPANInfo.ContainsKey(branchCode + "-" + referenceNo))
                            {
                                allBranchTransactionPANInfo.Add(branchCode + "-" + referenceNo, pan);
                            }
                        }
                    }
                    var deducteeName = currentLine[4].Trim();
                    // An empty name is replaced and skips both checks, while a non-empty name may
                    // fail both and get two errors. A name of exactly 75 characters passes.
                    if (deducteeName.Length == 0)
                    {
                        deducteeName = "NO NAME";
                    }
                    else
                    {
                        if (!ValidateAlphaNumeric(deducteeName))
                        {
                            errorList.Add(CreateError(i + 1, 5, "Specify Valid Deductee Name"));
                            hasError = true;
                        }
                        if (deducteeName.Length > 75)
                        {
                            errorList.Add(CreateError(i + 1, 5, "Deductee Name Should be less than 75 characters"));
                            hasError = true;
                        }
                    }
                    var deducteeAddress1 = currentLine[5].Trim();
                    // Each of the four address fields is optional. When one is present,
                    // ValidateLength decides the length limit, and the character check runs only
                    // if the length passes, so a row gets at most one error per address.
                    if (deducteeAddress1.Trim().Length > 0)
                    {
                        if (ValidateLength(deducteeAddress1, "Address"))
                        {

                            if (!ValidateAlphaNumeric(deducteeAddress1))
                            {
                                errorList.Add(CreateError(i + 1, 6, "Specify Valid Address1"));
                                hasError = true;
                            }
                        }
                        else
                        {
                            errorList.Add(CreateError(i + 1, 6, "Address1 length should be less than 25 characters"));
                            hasError = true;
                        }


                    }
                    var deducteeAddress2 = currentLine[6].Trim();
                    if (deducteeAddress2.Trim().Length > 0)
                    {
                        if (ValidateLength(deducteeAddress2, "Address"))
                        {


                            if (!ValidateAlphaNumeric(deducteeAddress2))
                            {
                                errorList.Add(CreateError(i + 1, 7, "Specify Valid Address2"));
                                hasError = true;
                            }
                        }
                        else
                        {
                            errorList.Add(CreateError(i + 1, 7, "Address2 length should be less than 25 characters"));
                            hasError = true;
                        }
                    }
                    var deducteeAddress3 = currentLine[7].Trim();
                    if (deducteeAddress3.Trim().Length > 0)
                    {
                        if (ValidateLength(deducteeAddress3, "Address"))
                        {

                            if (!ValidateAlphaNumeric(deducteeAddress3))
                            {
                                errorList.Add(CreateError(i + 1, 8, "Specify Valid Address3"));
                                hasError = true;
                            }
                        }
                        else
                        {
                            errorList.Add(CreateError(i + 1, 8, "Address3 length should be less than 25 characters"));
                            hasError = true;
                        }
                    }
                    var deducteeAddress4 = currentLine[8].Trim();
                    if (deducteeAddress4.Trim().Length > 0)
                    {
                        if (ValidateLength(deducteeAddress4, "Address"))
                        {

                            if (!ValidateAlphaNumeric(deducteeAddress4))
                            {
                                errorList.Add(CreateError(i + 1, 9, "Specify Valid Address4"));
                                hasError = true;
                            }
                        }
                        else
                        {
                            errorList.Add(CreateError(i + 1, 9, "Address4 length should be less than 25 characters"));
                            hasError = true;
                        }
                    }
                    var cityTown = currentLine[9].Trim();

                    var stateCode = currentLine[10].Trim();
                    // The state code is optional; a non-empty value is converted with
                    // Common.ConvertToInt before ValidateStateCode checks it.
                    if (stateCode.Length > 0)
                    {
                        if (!ValidateStateCode(Common.ConvertToInt(stateCode)))
                        {
                            errorList.Add(CreateError(i + 1, 11, "Specify Valid State Code."));
                            hasError = true;
                        }

                    }
                    var countryCode = currentLine[11].Trim();

                    var amountOfPayment = currentLine[12].Trim();
                    // Required. A value that parses but is 0 or less is rejected, and
                    // amountPayment is set only for a positive value, so "1500.50" sets it to
                    // 1500.5.
                    if (amountOfPayment.Length > 0)
                    {
                        double amount;
                        if (!double.TryParse(amountOfPayment, out amount))
                        {
                            errorList.Add(CreateError(i + 1, 13, "Specify Valid Amount of payment"));
                            hasError = true;
                        }
                        else
                        {
                            if (Convert.ToDouble(amountOfPayment) <= 0)
                            {
                                errorList.Add(CreateError(i + 1, 13, "Amount of payment should be greater than zero."));
                                hasError = true;
                            }
                            else
                            { amountPayment = amount; }

                        }
                    }
                    else
                    {
                        errorList.Add(CreateError(i + 1, 13, "Specify Amount of payment"));
                        hasError = true;
                    }
                    var paidCreditedDate = currentLine[13].Trim();
                    if (paidCreditedDate.Length > 0)
                    {
                        var paidDate = new DateTime();
                        // NoCurrentDateDefault makes a time-only value take the date 1 January
                        // 0001 instead of today, so such a value fails the financial-year test
                        // that follows.
                        var result = DateTime.TryParse(paidCreditedDate, provider, System.Globalization.DateTimeStyles.NoCurrentDateDefault, out paidDate);
                        if (!result)
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, 14, "Specify Valid Paid/Credited date"));
                        }
                        else if (!ValidatePaidCreditedDate(paidDate))
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, 14, "Paid/Credited date should be with in  financial year"));
                        }
                    }
                    else
                    {
                        hasError = true;
                        errorList.Add(CreateError(i + 1, 14, "Specify Paid/Credited Date"));
                    }
                    // Required and not case-sensitive: "m" and "F" pass, while "X" or an empty
                    // field fail.
                    var gender = currentLine[14].Trim();
                    if (gender.Length > 0)
                    {
                        if ((gender.ToUpper() != "M") && (gender.ToUpper() != "F"))
                        {
                            errorList.Add(CreateError(i + 1, 15, "Specify Valid Gender."));
                            hasError = true;
                        }


                    }
                    else
                    {
                        errorList.Add(CreateError(i + 1, 15, "Specify Gender."));
                        hasError = true;
                    }

                    var nondeductionEntry = currentLine[16].Trim();
                    // The non-deduction entry is checked only in these two import modes, where N,
                    // Y (any case) or an empty value are accepted.
                    if (rdbImportTDS.Checked || rdbDailyImport.Checked)
                    {
                        if (nondeductionEntry.ToUpper() != "N" && nondeductionEntry.ToUpper() != "Y" && nondeductionEntry != "")
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, 17, "Specify Valid Non Deduction Entry"));
                        }
                    }
                    var itAmount = currentLine[17].Trim();
                    // Required, and limited by this row's amount of payment: with a payment of
                    // 1000, an IT amount of 1200 fails. If the payment was missing or invalid,
                    // amountPayment is still 0, so any positive IT amount fails.
                    if (itAmount.Length > 0)
                    {
                        double amount;
                        if (!double.TryParse(itAmount, out amount))
                        {
                            errorList.Add(CreateError(i + 1, 18, "Specify Valid IT Amount"));
                            hasError = true;

                        }
                        else
                        {
                            var isValid = true;
                            if (Convert.ToDouble(itAmount) < 0)
                            {
                                errorList.Add(CreateError(i + 1, 18, " IT Amount can't be negative"));
                                isValid = false;
                                hasError = true;
                            }
                            if (Convert.ToDouble(itAmount) > amountPayment)
                            {
                                errorList.Add(CreateError(i + 1, 18, " IT Amount can't be greater than Amount of Payment"));
                                isValid = false;
                                hasError = true;
                            }
                            // taxDeducted stays 0 unless the IT amount is valid, and the
                            // deducted-date and cess checks demand their fields only when it is
                            // above 0.
                            if (isValid == true)
                            {
                                taxDeducted = amount;
                            }
                        }
                    }
                    else
                    {
                        errorList.Add(CreateError(i + 1, 18, "Specify IT Amount"));
                        hasError = true;
                    }

                    var taxDeductedDate = currentLine[18].Trim();
                    // In these two modes the deducted date is optional when no tax was deducted; a
                    // date that is given must parse and pass ValidateDeductedDate.
                    if (rdbImportTDS.Checked || rdbDailyImport.Checked)
                    {
                        if (taxDeductedDate.Length > 0)
                        {
                            var deductDate = new DateTime();
                            var result = DateTime.TryParse(taxDeductedDate, provider, System.Globalization.DateTimeStyles.NoCurrentDateDefault, out deductDate);
                            if (!result)
                            {
                                hasError = true;
                                errorList.Add(CreateError(i + 1, 19, "Specify Valid Tax Deducted Date"));
                            }
                            else if (!ValidateDeductedDate(deductDate))
                            {
                                hasError = true;
                                errorList.Add(CreateError(i + 1, 19, "Tax Deducted Date should be in financial year and less than the current date"));
                            }
                        }
                        else if (taxDeducted > 0)
                        {
                            hasError = true;
                            errorList.Add(CreateError(i + 1, 19, "Specify Tax Deducted Date"));
                        }
                    }
                    var educationCess = currentLine[20].Trim();
                    // Cess problems are warnings, not hard errors, and an empty cess is accepted
                    // when taxDeducted is 0.
                    if (educationCess.Length > 0)
                    {
                        double cess;
                        if (!double.TryParse(educationCess, out cess))
                        {
                            ErrorList.Add(CreateError(i + 1, 21, "Specify Valid Cess Amount"));
                            HasWarningError = true;
                            HasCriticalError = true;
                        }
                        else
                        {
                            if (Convert.ToDouble(educationCess) < 0)
                            {
                                ErrorList.Add(CreateError(i + 1, 21, " Cess Amount can't be negative"));
                                HasWarningError = true;
                                HasCriticalError = true;
                            }

                        }
                    }
                    else if (taxDeducted > 0)
                    {
                        ErrorList.Add(CreateError(i + 1, 21, "Specify Cess Amount"));
                        HasWarningError = true;
                        HasCriticalError = true;
                    }
                    var deducteeReferenceNo = currentLine[22].Trim();
                    // Optional. The character check runs first, so an over-long value with bad
                    // characters is reported only for its characters; 20 characters pass.
                    if (deducteeReferenceNo.Length > 0)
                    {
                        if (!ValidateAlphaNumeric(deducteeReferenceNo))
                        {
                            errorList.Add(CreateError(i + 1, 23, "Specify valid Deductee Reference No."));
                            hasError = true;
                        }
                        else if (deducteeReferenceNo.Length > 20)
                        {
                            errorList.Add(CreateError(i + 1, 23, "Deductee Reference No. Should be less than or equal to 20."));
                            hasError = true;
                        }

                    }
                    var employementFromDate = currentLine[23].Trim();
                    // Employment dates are required and must match dd/MM/yyyy exactly, so a day or
                    // month written without its leading zero fails.
                    if (employementFromDate.Length > 0)
                    {
                        if (!TryParseExactFormat(employementFromDate, "dd/MM/yyyy"))
                        {
                            errorList.Add(CreateError(i + 1, 24, "Eployment From date should be in DD/MM/YYYY format"));
                            hasError = true;
                        }

                    }
                    else
                    {
                        errorList.Add(CreateError(i + 1, 24, "Eployment From Deducted date should be in DD/MM/YYYY format"));
                        hasError = true;
                    }
                    var employementToDate = currentLine[24].Trim();
                    if (employementToDate.Length > 0)
                    {
                        if (!TryParseExactFormat(employementToDate, "dd/MM/yyyy"))
                        {
                            errorList.Add(CreateError(i + 1, 25, "Eployment To date should be in DD/MM/YYYY format"));
                            hasError = true;
                        }

                    }
                    else
                    {
                        errorList.Add(CreateError(i + 1, 25, "Eployment To date should be in DD/MM/YYYY format"));
                        hasError = true;

                    }
                }
            }

            #endregion

            // Stored whether true or false, so a clean run clears any warning flag left in this
            // session by an earlier validation.
            Session["HasWarningError"] = HasWarningError;
            // Warnings pause the flow. The warning file is written, the hard errors and file state
            // are parked in Session under the keys the non-validate passes read, and the
            // client-side EmployeeCheck function is registered to run at page startup.
            if (HasWarningError)
            {
                GenerateErrorFile(ErrorList, filePath);
                ErrorList = null;
                Session["errorList"] = errorList;
                Session["filePath"] = filePath;
                Session["allLines"] = allLines;
                Session["allRows"] = allRows;
                Session["distinctCodes"] = distinctCodes;
                Session["hasError"] = hasError;
                ScriptManager.RegisterStartupScript(this, GetType(), "EmployeeCheck", "EmployeeCheck();", true);
            }
        }
        // Reloaded on every call. On a validate call it equals the value just stored; on a later
        // call it is whatever the last validation left.
        HasWarningError = Session["HasWarningError"] != null ? Convert.ToBoolean(Session["HasWarningError"]) : false;

        #region Confirm Check
        if (validate)
        {
            // do nothing;
        }
        else
        {
            #region Confirm not clicked

            // Called without confirmation: the earlier results are rebuilt from Session, the error
            // file is rewritten from the hard errors, and the method returns true without
            // importing. This relies on a prior validate call having stored errorList in Session.
            if (!confirm)
            {
                errorList = Session["errorList"] != null ? (List<ErrorList>)Session["errorList"] : null;
                filePath = Session["filePath"] != null ? Session["filePath"].ToString() : string.Empty;
                allLines = Session["allLines"] != null ? Session["allLines"] as string[] : null;
                allRows = Session["allRows"] != null ? Session["allRows"] as string[] : null;
                distinctCodes = Session["distinctCodes"] != null ? (IEnumerable<Branch>)Session["distinctCodes"] : null;
                hasError = Session["hasError"] != null ? Convert.ToBoolean(Session["hasError"]) : false;

                if (errorList.Count > 0)
                {
                    // When hard errors exist, the warning flag is cleared for the rest of the
                    // request, so they are reported as errors rather than as a pending
                    // confirmation.
                    if (hasError)
                    {
                        HasWarningError = false;
                    }
                    GenerateErrorFile(errorList, filePath);
                    errorList = null;

                }
                return true;
            }
            #endregion
            #region Confirm clicked

            // Confirmed: the parked state is restored and the warning flag cleared, so the user's
            // confirmation lets rows that carry only warnings be imported.
            if (confirm)
            {
                errorList = Session["errorList"] != null ? (List<ErrorList>)Session["errorList"] : null;
                filePath = Session["filePath"] != null ? Session["filePath"].ToString() : string.Empty;
                allLines = Session["allLines"] != null ? Session["allLines"] as string[] : null;
                allRows = Session["allRows"] != null ? Session["allRows"] as string[] : null;
                distinctCodes = Session["distinctCodes"] != null ? (IEnumerable<Branch>)Session["distinctCodes"] : null;
                hasError = Session["hasError"] != null ? Convert.ToBoolean(Session["hasError"]) : false;
                HasWarningError = false;
            }
            #endregion
        }
        #endregion

        #region Data Import

        if (confirm)
        {

            int j = 0;
            // Rows go to ImportData in batches of 10000, and the loop stops at the first batch
            // that fails.
            int importRecordCount = 10000;
            if (!hasError && !HasWarningError)
            {
                // Rows whose branch code is empty after the first character is dropped are left
                // out of both the import and the summary.
                allRows = allRows.Where(f => f.Split(seperator, StringSplitOptions.None)[0].Substring(1) != "").ToArray();
                // The bound uses allLines, not the filtered allRows. With 25000 lines, batches
                // start at 0, 10000 and 20000; with exactly 20000 lines, the third call gets an
                // empty batch.
                while (j <= allLines.Count())
                {
                    if (ImportData(allRows.Skip(j).Take(importRecordCount).ToArray())) { isSuccess = true; j = j + 10000; }
                    else { isSuccess = false; break; }

                }
            }
            // The summary is written whenever there are no hard errors, including a
            // validate-and-confirm call whose import was held back by warnings.
            if (!hasError)
            {
                // Groups the kept rows by branch code, counting rows and summing field 12, the
                // amount of payment. For example, rows B1 100, B1 50 and B2 20 give B1 with 2 rows
                // and 150, and B2 with 1 row and 20.
                var branchSummaries = allRows.Where(line => line.Split(seperator, StringSplitOptions.None)[0].Substring(1) != "")
                                             .GroupBy(line => line.Split(seperator, StringSplitOptions.None)[0].Substring(1))
                                             .Select(gr => new
                                             {
                                                 BranchCode = gr.Key,
                                                 RecordCount = gr.Count(),
                                                 TotalAmount = gr.Sum(line => Convert.ToDouble(line.Split(seperator, StringSplitOptions.None)[12]))
                                             }).ToList();

                var updateFile = ToNullDataTable(branchSummaries);
                // There is one summary file per day, named DailyImport_ plus the ddMMyyyy date and
                // placed beside the uploaded file; a second run on the same day overwrites it.
                using (var scFile = new StreamWriter(Directory.GetParent(filePath).FullName + "\\DailyImport_" + DateTime.Now.ToString("ddMMyyyy") + ".txt"))
                {
                    WriteDataTable(updateFile, scFile, true);
                }
                // Builds an app-relative link from the "\UserFiles" part of the folder path
                // onward. The uploaded file must sit under a UserFiles directory, or IndexOf
                // returns -1 and Substring throws.
                var _link = "~" + Directory.GetParent(filePath).FullName.Substring(Directory.GetParent(filePath).FullName.IndexOf(Path.DirectorySeparatorChar + "UserFiles")) + "\\DailyImport_" + DateTime.Now.ToString("ddMMyyyy") + ".txt";
                DisplayLog(_link);
            }
        }

        #endregion

        // Hard errors, from this validation or restored from Session, are written to the error
        // file last. In a validate call with warnings, this comes after the warning file written
        // above.
        if (errorList.Count > 0)
        {
            GenerateErrorFile(errorList, filePath);
            errorList = null;

        }
        return isSuccess;
    }
}
