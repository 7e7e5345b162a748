/*
 * Imports two kinds of uploaded text data and reports problems as an HTML error list.
 * ImportParkedAmount reads pipe-separated lines into ParkedAmount objects for the month chosen in
 * ddlMonth. ImportCINFile reads comma-separated 281 records, adds unknown bank codes and updates
 * challan CIN details. Both collect ErrorList entries into a DataSet; GenerateErrorFile writes
 * Errors.xml, transforms it with an XSL stylesheet, then UpdateErrorLink shows or hides the
 * hyperlinks. The static zip helpers extract an upload only when it holds one or two entries, one
 * with a TXT extension, and every entry stays inside the target folder.
 */
using System;
using System.Collections;
using System.IO;
using System.Data;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessLayer.Facade;
using System.Collections.Generic;
using Jalsano.Framework;
using Jalsano.Framework.Utils;
using Ionic.Zip;
using Jalsano.Security;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Globalization;
using System.Linq;

public partial class Customization_Import_F005 : BasePage
{
    /// <summary>
    /// To Generate Error HTML File
    /// </summary>
    /// <param name="errorset"></param>
    /// <param name="filepath"></param>
    void GenerateErrorFile(DataSet errorset, string filepath)
    {
        // The error files are written into the same folder as the uploaded file, so every import
        // run overwrites the previous Errors.xml there.
        DirectoryInfo dirInfo = Directory.GetParent(filepath);
        string folderPath = dirInfo.FullName;
        // WriteXml uses the DataSetName as the root element of Errors.xml, so the stylesheet sees
        // the rows under DocumentElement.
        errorset.DataSetName = "DocumentElement";
        errorset.WriteXml(folderPath + "\\Errors.xml");

        // Warnings get a separate file name so a warning report does not overwrite an error report
        // in the same folder.
        string errorFileName = HasWarningError == true ? "ErrorsEmployeeDetail.html" : "Errors.html";
        // If the stylesheet is absent, no HTML is produced, and link visibility then depends only
        // on whether an HTML file already exists from an earlier run.
        string xslPath = Server.MapPath("~") + "\\Customization\\F005_ErrorList.xsl";
        if (File.Exists(xslPath))
        {
            if (File.Exists(folderPath + "\\Errors.xml"))
            {
                using (XmlWriter writer = XmlWriter.Create(folderPath + "\\" + errorFileName))
                {
                    // XmlWriter.Create has already created the file at this point, so this check
                    // passes whenever the writer opened.
                    if (File.Exists(folderPath + "\\" + errorFileName))
                    {
                        XslCompiledTransform transform = new XslCompiledTransform();
                        XsltSettings setting = new XsltSettings();
                        // EnableScript lets the stylesheet run embedded script blocks during the
                        // transform.
                        setting.EnableScript = true;
                        transform.Load(xslPath, setting, null);
                        XPathDocument xmlDocument = new XPathDocument(folderPath + "\\Errors.xml");
                        transform.Transform(xmlDocument, writer);
                    }
                }
            }
        }
        // Runs whether or not the transform happened; UpdateErrorLink decides visibility from the
        // file's existence.
        UpdateErrorLink(folderPath + "\\" + errorFileName);
    }

    /// <summary>
    /// Setting the Link Text and Navigate URL
    /// </summary>
    /// <param name="errorfilePath">To be Error FIle Name and path</param>
    private void UpdateErrorLink(string errorfilePath)
    {
        int branchId = SessionHelper.Current.SelectedBranchID;
        string finyear = SessionHelper.Current.FinYear;
        // Builds the financial-year folder label: the year, a dash, then the following year with
        // its first two characters cut off, so a four-digit year is followed by the next year's
        // last two digits. Convert.ToInt32 throws if FinYear is not numeric.
        string financialYear = finyear + "-" + (Convert.ToString(Convert.ToInt32(finyear) + 1).Substring(2));
        // Only the existence of errorfilePath is checked here. The NavigateUrl values are rebuilt
        // from session and radio-button state, not from the path passed in.
        if (File.Exists(errorfilePath))
        {
            if(HasWarningError == true)
            {
                hlnkOpenWarning.Visible = true;
                hlnkOpenWarning.Text = "Warning(s)";
                // The salary bulk import option points to the ExcelImport folder, using
                // Errors.html even for warnings. Other imports use the KBImport folder.
                if (rdbSalaryBulkImport.Checked)
                    hlnkOpenWarning.NavigateUrl = "~\\UserFiles\\" + financialYear + "\\" + branchId + "\\ExcelImport\\Errors.html";
                else
                    hlnkOpenWarning.NavigateUrl = "~\\UserFiles\\" + financialYear + "\\" + branchId + "\\KBImport\\ErrorsEmployeeDetail.html";
            }
            else
            {
                hlnkOpenErrors.Visible = true;
                hlnkOpenErrors.Text = "View Error(s)";
                if (rdbSalaryBulkImport.Checked)
                    hlnkOpenErrors.NavigateUrl = "~\\UserFiles\\" + financialYear + "\\" + branchId + "\\ExcelImport\\Errors.html";
                else
                    hlnkOpenErrors.NavigateUrl = "~\\UserFiles\\" + financialYear + "\\" + branchId + "\\KBImport\\Errors.html";
            }
        }
        else
        {
            // With no report file, both links are hidden and cleared so a link from an earlier
            // postback does not linger.
            hlnkOpenWarning.Visible = false;
            hlnkOpenWarning.Text = string.Empty;
            hlnkOpenWarning.NavigateUrl = string.Empty;

            hlnkOpenErrors.Visible = false;
            hlnkOpenErrors.Text = string.Empty;
            hlnkOpenErrors.NavigateUrl = string.Empty;
        }
    }

    //Method to unzip the zip file on the server
    public static string UnZipFiles(string zipPathAndFile, string outputFolder, string password, bool deleteZipFile, out string fileName)
    {
        string result = string.Empty;
        // CheckExtension opens the archive once to validate it and fills fileName. When it fails,
        // the result stays empty and the zip is not deleted, because the finally block sits inside
        // this branch.
        if (CheckExtension(zipPathAndFile, "txt", out fileName))
        {
            try
            {
                using (ZipFile zip = ZipFile.Read(zipPathAndFile))
                {
                    int fileCount = zip.Entries.Count;
                    // Extraction is refused entirely if any entry would land outside outputFolder.
                    // The result is then empty.
                    if (!EntriesStayInside(zip, outputFolder))
                    {
                        result = string.Empty;
                    }
                    else if (fileCount == 1)
                    {
                        // A one-entry archive is extracted and replaces any existing files of the
                        // same name without prompting.
                        zip.ExtractAll(outputFolder, ExtractExistingFileAction.OverwriteSilently);
                        result = "sucess";
                    }
                    else if (fileCount == 2)
                    {
                        // Two-entry archives are handled the same way. Any other count leaves the
                        // result empty, though CheckExtension already rejects other counts.
                        zip.ExtractAll(outputFolder, ExtractExistingFileAction.OverwriteSilently);
                        result = "sucess";
                    }
                }
            }
            catch (Exception ex)
            {
                // The caller gets "sucess" on extraction, an empty string on refusal, or the full
                // exception text.
                result = ex.ToString();
            }
            finally
            {
                // Deletion runs even when reading or extraction threw, as long as the extension
                // check passed.
                if (deleteZipFile)
                {
                    File.Delete(zipPathAndFile);
                }
            }
        }
        return result;
    }

    //Checks that every entry of the zip file resolves to a path inside the output folder
    private static bool EntriesStayInside(ZipFile zip, string outputFolder)
    {
        // A null or empty folder means the current directory. Trailing separators are trimmed and
        // exactly one is added back, so "C:\out" and "C:\out\" both become "C:\out\", and the
        // prefix test cannot match a sibling such as "C:\outer".
        string basePath = Path.GetFullPath(string.IsNullOrEmpty(outputFolder) ? "." : outputFolder)
            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        foreach (ZipEntry entry in zip.Entries)
        {
            // GetFullPath resolves ".." segments, so an entry named "../x.txt" resolves above
            // basePath and fails the check. A rooted entry name makes Path.Combine return the
            // entry path itself, which also fails.
            string target = Path.GetFullPath(Path.Combine(basePath, entry.FileName));
            // Compared case-insensitively, matching how Windows paths resolve.
            if (!target.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                return false;
        }
        return true;
    }

    //Method to check whether the TXT file contains the required file format.
    public static bool CheckExtension(string zipPathAndFile, string ext, out string fileName)
    {
        // The out parameter is assigned first so it has a value on every exit, including when an
        // exception is swallowed.
        fileName = string.Empty;
        bool isValid = false;
        try
        {
            using (ZipFile zip = ZipFile.Read(zipPathAndFile))
            {
                int fileCount = zip.Entries.Count;
                if (fileCount == 1)
                {
                    // The entry name is split on dots. The first piece becomes the name and the
                    // last piece the extension: "data/abc.txt" gives name "data/abc" and extension
                    // "txt", while "a.b.txt" gives name "a". A name with no dot is compared whole
                    // against "TXT".
                    string[] fileExt = zip.Entries.ElementAt<ZipEntry>(0).FileName.Split('.');
                    int lenExt = fileExt.Length;
                    fileName = fileExt[0].ToString();
                    // _fileName keeps the text before the first slash, so "data/abc" yields
                    // "data". A root-level entry yields its whole name.
                    _fileName = fileName.Split('/')[0];
                    if (fileExt[lenExt - 1].ToUpper() == "TXT")
                        isValid = true;
                }
                else if (fileCount == 2)
                {
                    // With two entries, the names are joined with trailing commas, for example
                    // "a,b,". The archive is valid if either entry ends in TXT.
                    foreach (ZipEntry fName in zip.Entries)
                    {
                        string[] fileExt = fName.FileName.Split('.');
                        int lenExt = fileExt.Length;
                        fileName += fileExt[0].ToString() + ",";
                        // Recomputed from the accumulated string on each pass, so after the loop
                        // it holds the text before the first slash of the joined names.
                        _fileName = fileName.Split('/')[0];
                        if (fileExt[lenExt - 1].ToUpper() == "TXT")
                            isValid = true;
                    }
                }
            }
        }
        catch (Exception exp)
        {
        }
        // Any exception while reading the archive leaves isValid false and fileName possibly
        // partly filled.
        return isValid;
    }

    /// <summary>
    /// Maps a month number to a quarter of an April-to-March year: 4–6 gives 1, 7–9 gives 2, 10–12
    /// gives 3, and 1–3 gives 4. Only unpadded strings match, so "04" or "13" fall through and
    /// return the initial 1.
    /// </summary>
    private short GetQuarter(string month)
    {
        short result = 1;
        switch (month)
        {
            case "4":
            case "5":
            case "6":
                result = 1;
                break;
            case "7":
            case "8":
            case "9":
                result = 2;
                break;
            case "10":
            case "11":
            case "12":
                result = 3;
                break;
            case "1":
            case "2":
            case "3":
                result = 4;
                break;
        }
        return result;
    }

    /// <summary>
    /// To Import Parked Amounts
    /// </summary>
    /// <param name="filePath">Passing File path as parameters</param>
    /// <returns>Boolean Status</returns>
    public bool ImportParkedAmount(String filePath)
    {
        StreamReader reader = null;
        try
        {
            List<ParkedAmount> lstAmt = new List<ParkedAmount>();
            List<ErrorList> lstErrors = new List<ErrorList>();

            // All branches are loaded once so every line's branch code can be checked in memory.
            List<UserBranch> UserBranchList = new CompanyFacade().GetAllBranchesForImport();

            int branchId = 0;
            string branchCode = string.Empty;

            string text = string.Empty;
            string[] Lines;
            // An empty path gives zero lines. The method then goes on to save an empty list.
            if (filePath.Length > 0)
            {
                reader = File.OpenText(filePath);
                text = reader.ReadToEnd();
                // Splitting only on "\n" leaves a "\r" at the end of Windows lines. Trim at 259
                // and 261 removes it, and 302 strips it before the character check.
                Lines = Regex.Split(text, "\n");
            }
            else
            {
                Lines = new string[0];
            }
            bool hasMissingBranch = false;
            for (int i = 0; i < Lines.Length; i++)
            {
                ParkedAmount amt = new ParkedAmount();
                String input = Lines[i];
                // Blank lines are skipped, but i still advances, so the line numbers in messages
                // match the file.
                if (input.Trim() != string.Empty)
                {
                    string[] allValues = input.Trim().Split('|');

                    // Non-corporate lines need branch|amount|GL (3 fields) and corporate lines
                    // need a fourth form-type field. The first malformed line aborts the whole
                    // import before anything is saved.
                    if (!isCorp && allValues.Length != 3)
                    {
                        BasePage.ShowAlertMessage("Invalid file.  Parameters not proper in line " + (i + 1));
                        return false;
                    }
                    if (isCorp && allValues.Length != 4)
                    {
                        BasePage.ShowAlertMessage("Invalid file.  Parameters not proper in line " + (i + 1));
                        return false;
                    }

                    if (isCorp)
                    {
                        if (!(allValues[3].Trim().ToUpper().ToString() == "24Q"
                            || allValues[3].Trim().ToUpper().ToString() == "26QI"
                            || allValues[3].Trim().ToUpper().ToString() == "26QV"
                            || allValues[3].Trim().ToUpper().ToString() == "27Q"))
                        {
                            BasePage.ShowAlertMessage("Invalid file.  Correct Formtype required in line " + (i + 1));
                            return false;
                        }
                        // For corporate imports the third field (GL code) must be present, because
                        // 321 derives the 26QV form type from it.
                        if (allValues[2].Trim().ToString()=="")
                        {
                            BasePage.ShowAlertMessage("Invalid file.  GL code is required in line " + (i + 1));
                            return false;
                        }
                    }

                    string Month = (ddlMonth.SelectedValue);
                    int addyr = 0;
                    // Months January to March belong to the next calendar year of the financial
                    // year, so one is added to FinYear.
                    if (Month == "1" || Month == "2" || Month == "3")
                    {
                        addyr = 1;
                    }
                    // MonthYear is the month digits followed directly by the year, unpadded. Month
                    // "1" gives a five-digit value and month "10" a six-digit one. The
                    // zero-padding below happens after this and does not affect it.
                    int MonthYear = Common.ConvertToInt(Month + (Common.ConvertToInt(SessionHelper.Current.FinYear) + addyr).ToString());
                    if (Month.Length < 2)
                        Month = "0" + Month;

                    branchCode = allValues[0].Trim().ToString();                
                    // Any character outside space to DEL aborts the import, for example a tab or
                    // an accented letter.
                    if (Regex.IsMatch(input.Replace("\r", ""), @"[^\u0020-\u007F]"))
                    {
                        BasePage.ShowAlertMessage("Unknown characters found in Row No." + (i + 1).ToString());
                        return false;
                    }
                    else
                    {
                        // A missing branch does not stop the loop, so every unknown code in the
                        // file is listed before the import is rejected at 345.
                        if (!UserBranchList.Exists(item => item.BranchCode == allValues[0].Trim().ToString()))
                        {
                            hasMissingBranch = true;
                            lstErrors.Add(CreateErrors(i + 1,  branchCode,  "Branch Code does not Exist in Branch Master"));
                        }
                        else
                        {
                            // Find returns the first branch with this code.
                            branchId = UserBranchList.Find(f => f.BranchCode == branchCode).BranchID;

                            amt.MonthYear = MonthYear;
                            amt.BranchID = branchId;
                            if (isCorp)
                                amt.F1FormType = (allValues[3].Trim().ToUpper().ToString() == "26QV") ? "26" + allValues[2].Trim().Substring(allValues[2].Trim().Length - 3) : allValues[3].Trim().ToUpper().ToString();
                            else
                                amt.F1FormType = "";
                            amt.F1AccountNumber = allValues[2].Trim().ToString();
                            amt.F1Amount = Common.ConvertToDouble(allValues[1].Trim().ToString());
                            lstAmt.Add(amt);
                        }
                    }
                }
            }

            Lines = null;
            // Entries are only added for missing branches, so whenever this block runs,
            // hasMissingBranch is also true.
            if (lstErrors.Count > 0)
            {
                // The element type of the list (ErrorList) is read by reflection to build the
                // DataSet. Its first table is copied and renamed "Errors" in a new DataSet.
                DataSet errorDataSet = Jalsano.Framework.Utils.ListConvertor.ConvertToDataSet(lstErrors.GetType().GetGenericArguments()[0], lstErrors);
                DataSet ds = new DataSet();
                DataTable dtErr = errorDataSet.Tables[0].Copy();
                dtErr.TableName = "Errors";
                ds.Tables.Add(dtErr);
                GenerateErrorFile(ds, filePath, string.Empty,false);
                ds.Dispose();
                errorDataSet.Dispose();
            }
            
            // A single unknown branch rejects the whole file; nothing is saved.
            if (hasMissingBranch)
            {
                ShowAlertMessage("Some Error(s) Found.Click View Error(s) for More Details");
                return false;
            }

            // All collected amounts are saved in one facade call, and its result is the method's
            // result.
            bool isSaved = new TextImportFacade().ImportParkedAmountCB(lstAmt);
            if (isSaved)
            {
                if (lstErrors.Count > 0)
                {
                    ShowAlertMessage("Imported with Error(s).Click View Error(s) for More Details");
                }

                lstErrors = null;
                return true;
            }
            return false;

        }
        catch (Exception ex)
        {
            // Any exception, including parsing or Substring failures, ends in this one generic
            // alert.
            ShowAlertMessage("Invalid Text in File");
            return false;
        }
        finally
        {
            // The reader is disposed on every exit, including the early validation returns.
            if (reader != null)
                reader.Dispose();
        }
    }

    /// <summary>
    /// Import 281 file
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public bool ImportCINFile(string filePath)
    {
        //udate cin details
        string[] Lines = File.ReadAllLines(filePath);

        string[] seperator = { "," };
        List<ErrorList> errorlist = new List<ErrorList>();
        // rowNo is reset and GetRowNo's value is appended directly to each line before filtering,
        // so it joins the text of the last comma-separated field. Errors read that field back as
        // the row number.
        rowNo = 0;
        //Create rowNumber for each line
        Lines = Lines.Select((all) =>
        {
            return all + GetRowNo().ToString();
        }).ToArray();
        // Only records starting with "281," are kept; all other record types are ignored.
        Lines = Lines.Where((all) => all.ToString().StartsWith("281,")).ToArray();
        //Validation for Parameters and UnKnown Characters
        for (int i = 0; i < Lines.Length; i++)
        {
            // Exactly 27 comma-separated fields are required, counting the field that carries the
            // appended row number.
            if (Lines[i].Split(seperator, StringSplitOptions.None).Count() != 27)
            {
                errorlist.Add(CreateError(Common.ConvertToInt(Lines[i].Split(seperator, StringSplitOptions.None)[Lines[i].Split(seperator, StringSplitOptions.None).Count() - 1]), 0, "Invalid no. of parameters present in Row No." + Common.ConvertToInt(Lines[i].Split(seperator, StringSplitOptions.None)[Lines[i].Split(seperator, StringSplitOptions.None).Count() - 1]) + ". Excepted parameters(excluding ,) are 27." + "No. of parameters present:" + Lines[i].Split(seperator, StringSplitOptions.None).Count()));
                hasError = true;
            }
            // ReadAllLines already removed line breaks, so no "\r" stripping is needed before this
            // check.
            if (Regex.IsMatch(Lines[i], @"[^\u0020-\u007F]"))
            {
                errorlist.Add(CreateError(Common.ConvertToInt(Lines[i].Split(seperator, StringSplitOptions.None).Last()), 0, " Unknown characters found"));
                hasError = true;
            }
        }

        // hasError is set in this method but never cleared here, so a true value on entry also
        // stops the import.
        if (hasError)
        {
            DataSet errorDataSet = Jalsano.Framework.Utils.ListConvertor.ConvertToDataSet(errorlist.GetType().GetGenericArguments()[0], errorlist);
            DataSet ds = new DataSet();
            DataTable dtErr = errorDataSet.Tables[0].Copy();
            dtErr.TableName = "Errors";
            ds.Tables.Add(dtErr);
            GenerateErrorFile(ds, filePath);
            ShowAlertMessage("Some Error(s) Found.Click on View Error(s) for more Details");
            // Validation failures return before any bank is added or any challan is updated.
            return false;
        }
        //If Bank does not exist already, insert it
        List<Bank> bankLIst = new BankFacade().GetBanksDetail();

        // Field 25 holds a block starting after ("; from there, 7 characters are the BSR code,
        // offset +9 holds 8 characters of date in ddMMyyyy, and offset +17 holds a 5-character
        // bank challan number. Each distinct BSR code is checked once.
        foreach (string BSRCode in Lines.Select(line => line.Split(seperator, StringSplitOptions.None)[25].Substring(line.Split(seperator, StringSplitOptions.None)[25].IndexOf("(\"") + 2, 7).ToString()).Distinct())
        {
            // An unknown BSR code is saved as a bank whose name, branch and code are all the code
            // itself. The list is reloaded after each insert so the lookups below find the new
            // BankId.
            if (bankLIst.FindIndex(item => item.BankCode == BSRCode) == -1)
            {
                Jalsano.TDS.BusinessObjects.Bank b = new Jalsano.TDS.BusinessObjects.Bank();
                b.BankId = -1;
                b.BankName = BSRCode;
                b.BranchName = BSRCode;
                b.BankCode = BSRCode;
                new BankFacade().SaveBankDetail(b);
                bankLIst = new BankFacade().GetBanksDetail();
            }
        }
        //Get the challan id list
        List<Challan> ChallanDetailsList = Lines
                .Select(row => new Challan
                {
                    ChallanID = Common.ConvertToInt(row.Split(seperator, StringSplitOptions.None)[21]),
                    BankID = bankLIst[bankLIst.FindIndex(item => item.BankCode == row.Split(seperator, StringSplitOptions.None)[25].Substring(row.Split(seperator, StringSplitOptions.None)[25].IndexOf("(\"") + 2, 7).ToString())].BankId,
                    ChallanPaidDate = Common.ConvertToDateTime(DateTime.ParseExact(row.Split(seperator, StringSplitOptions.None)[25].Substring(row.Split(seperator, StringSplitOptions.None)[25].IndexOf("(\"") + 9, 8).ToString(), "ddMMyyyy", CultureInfo.InvariantCulture)),
                    BankChallanNumber = row.Split(seperator, StringSplitOptions.None)[25].Substring(row.Split(seperator, StringSplitOptions.None)[25].IndexOf("(\"") + 17, 5).ToString()
                }).ToList();
        // Builds a comma-led ID list such as ",12,15", which is passed to both GetCINTable and
        // UpdateCINDetails.
        string ChallanIDList = "";

        foreach (Challan challan in ChallanDetailsList)
        {
            ChallanIDList += "," + challan.ChallanID;
        }
        DataTable dbChallanTable = new F007_ImportFacade().GetCINTable(ChallanIDList);

        // File and database IDs are wrapped in the same key type so Except can find file IDs
        // absent from the database. Except also yields each missing ID only once.
        System.Collections.Generic.IEnumerable<ChallanIDKey<int>> dbChallanIds = dbChallanTable.AsEnumerable().Select(challan => new ChallanIDKey<int>(challan.Field<int>("CHALLANID"))).ToList();

        IEnumerable<ChallanIDKey<int>> fileChallanIds = ChallanDetailsList.Select(challan => new ChallanIDKey<int>(challan.ChallanID));
        IEnumerable<ChallanIDKey<int>> missingChallanIds = fileChallanIds.Except(dbChallanIds);
        if (missingChallanIds.Count() > 0)
        {
            // Lines whose challan ID is missing are joined back to their text. Each is cut after
            // its last comma, dropping the final field that carries the appended row number, so
            // the download holds the records as they appeared in the file.
            string[] filteredLines = Lines.Join(missingChallanIds, (line) => new ChallanIDKey<int>(Common.ConvertToInt(line.Split(seperator, StringSplitOptions.None)[21])), (missing) => new ChallanIDKey<int>(missing.ChallanID), (line, missing) => new JoinedRow<string, ChallanIDKey<int>>(line, missing)).Where(joined => (joined.line.ToString().StartsWith("281,"))).Select(joined => joined.line.Substring(0, joined.line.LastIndexOf(",") + 1)).ToArray();
            if (filteredLines.Count() > 0)
            {
                errorlist.Add(CreateError(0, 0, "Given Challan ID does not exist. Click on download to get filtered Error Lines and update the records manually"));
                hasError = true;
                // The unmatched records are written next to the uploaded file. The download link
                // passes that path encrypted with Key through Download.aspx.
                File.WriteAllLines(Directory.GetParent(filePath) + "\\CINErrorLines.txt", filteredLines);
                hlnkErrorLines.Visible = true;
                hlnkErrorLines.Text = "Download";
                hlnkErrorLines.NavigateUrl = "..\\Download\\Download.aspx?URL=" + Encrypt_Query_String_Others(Directory.GetParent(filePath) + "\\CINErrorLines.txt", Key, false);
            }
            else
            {
                hlnkErrorLines.Visible = false;
            }
        }
        
        // Unlike the validation step, missing challans do not stop the import: the error file is
        // regenerated and the update below still runs.
        if (hasError)
        {
            DataSet errorDataSet = Jalsano.Framework.Utils.ListConvertor.ConvertToDataSet(errorlist.GetType().GetGenericArguments()[0], errorlist);
            DataSet ds = new DataSet();
            DataTable dtErr = errorDataSet.Tables[0].Copy();
            dtErr.TableName = "Errors";
            ds.Tables.Add(dtErr);
            GenerateErrorFile(ds, filePath);
        }
        //update CINdetails
        bool isSaved = new F007_ImportFacade().UpdateCINDetails(ToNullDataTable<Challan>(ChallanDetailsList), ChallanIDList);

        if (isSaved)
        {
            return true;
        }
        return false;
    }
}
