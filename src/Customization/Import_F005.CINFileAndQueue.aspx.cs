/*
 * Validates and imports a comma-separated challan file, queues background import requests, and
 * supplies page helpers for option toggling, error files, text reports and a per-branch lock file.
 * The file import reads every line and tags it with a row number through GetRowNo. It checks field
 * counts and characters, creates any unknown banks, and maps each "281," line to a Challan. It
 * reports challan IDs the database does not return, then passes the list to the import facade.
 * SendMessageToQueue builds a caret-delimited request from the session, form controls and
 * configuration, sends it to the local private queue holding the fewest messages, and saves an
 * ImportStatus keyed by the message id. The class fields rowNo, hasError, monthId, _quarter,
 * excelProcesses and brimpPath carry state between these methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Messaging;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessLayer.Facade;
using Ionic.Zip;
using System.Data.SqlClient;
using Jalsano.Framework;

using Jalsano.Framework.Utils;
using Microsoft.Win32;


public partial class Customization_Import_F005 : BasePage
{
    #region CIN Comma

    /// <summary>
    /// Returns true only when UpdateCINDetails reports success. Field-count or character errors
    /// stop the import before any database change. Challan IDs missing from the database only
    /// produce an error file and download link, and the update still runs.
    /// </summary>
    public bool ImportCINFileWithCommaInAmount(string filePath)
    {
        try
        {
            string[] contents = File.ReadAllLines(filePath); //Import complete text of the Sourcefile into an array
            // Splits on commas outside double quotes: a comma splits only if an even number of
            // quotes follows it. For example, a,"1,000",b gives three fields, a, "1,000" and b.
            Regex CSVParser = new Regex(",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
            List<ErrorList> lstErrors = new List<ErrorList>();
            // Reset so GetRowNo numbers the lines of this file from 1.
            rowNo = 0;
            // If no line starts with "281,", indexing element 0 throws, and the catch below
            // reports the import as failed.
            string[] cinLines = (from all in contents.Where(x => x.ToString().StartsWith("281,")) select all).ToArray();
            // A first data line that ends with a comma and holds an =UPPER(" formula is handed to
            // ImportCINFile instead of this parser.
            if (cinLines[0].EndsWith(",") && cinLines[0].Contains("=UPPER(\""))
                return ImportCINFile(filePath);
            contents = (from all in contents select all + "," + GetRowNo()).ToArray();

            contents = (from all in contents.Where(x => x.ToString().StartsWith("281,")) select all).ToArray();

            for (int rowIndex = 0; rowIndex < contents.Length; rowIndex++)
            {
                // 26 is the 25 data fields plus the appended row number, which is why the message
                // reports the count minus one.
                if (CSVParser.Split(contents[rowIndex]).Count() != 26)
                {
                    // The row reported is taken from the last split field, which is the appended
                    // file line number.
                    lstErrors.Add(CreateError(Common.ConvertToInt((CSVParser.Split(contents[rowIndex]))[(CSVParser.Split(contents[rowIndex]).Count()) - 1]), 0, "Invalid no. of parameters present in Row No." + Common.ConvertToInt((CSVParser.Split(contents[rowIndex]))[(CSVParser.Split(contents[rowIndex]).Count()) - 1]) + ". Excepted parameters are 25. No. of parameters present:" + (CSVParser.Split(contents[rowIndex]).Count() - 1)));
                    hasError = true;
                }
                // Flags any character outside space through DEL, such as tabs or non-ASCII text.
                // This message uses the position among "281," lines, not the appended number.
                if (Regex.IsMatch(contents[rowIndex], @"[^\u0020-\u007F]"))
                {
                    lstErrors.Add(CreateError(rowIndex + 1, 0, " Unknown characters found"));
                    hasError = true;
                }
            }

            // The error list is written through GenerateErrorFile and false is returned before any
            // bank or challan is saved.
            if (hasError)
            {
                DataSet dataSetError = ListConvertor.ConvertToDataSet(lstErrors.GetType().GetGenericArguments()[0], lstErrors);
                DataSet dataSetExportError = new DataSet();
                DataTable errorTable = dataSetError.Tables[0].Copy();
                errorTable.TableName = "Errors";
                dataSetExportError.Tables.Add(errorTable);

                GenerateErrorFile(dataSetExportError, filePath);
                ShowAlertMessage("Some Error(s) Found.Click on View Error(s) for more Details");
                return false;
            }
            List<Bank> bankLIst = new BankFacade().GetBanksDetail();
            // Field 24 packs three values by position: characters 0–6 are the bank code, 7–14 are
            // a ddMMyyyy date and 15–19 are the bank challan number. A field shorter than 20
            // characters makes Substring throw, which ends in the catch.
            foreach (string BSRCode in contents.Select(row => CSVParser.Split(row)[24].Substring(0, 7)).Distinct())
            {
                // An unknown code is saved as a bank whose name, branch and code are all that
                // code. The list is reloaded after each save so the challan mapping below can find
                // the new BankId.
                if (bankLIst.FindIndex(item => item.BankCode == BSRCode) == -1)
                {
                    Bank bankDetail = new Bank();
                    bankDetail.BankId = -1;
                    bankDetail.BankName = BSRCode;
                    bankDetail.BranchName = BSRCode;
                    bankDetail.BankCode = BSRCode;
                    new BankFacade().SaveBankDetail(bankDetail);
                    bankLIst = new BankFacade().GetBanksDetail();
                }
            }

            // Each line becomes one Challan, with ChallanID taken from field 20. The BankID lookup
            // depends on the loop above having added every code, and ParseExact throws on an
            // invalid date, which ends in the catch.
            List<Challan> challanList = (from row in contents
                                         select new Challan
                                         {
                                             ChallanID = Common.ConvertToInt(CSVParser.Split(row)[20])
                                          ,
                                             BankID = (bankLIst[bankLIst.FindIndex(item => item.BankCode == CSVParser.Split(row)[24].Substring(0, 7))].BankId)
                                          ,
                                             ChallanPaidDate = (Common.ConvertToDateTime((DateTime.ParseExact(CSVParser.Split(row)[24].Substring(7, 8), "ddMMyyyy", CultureInfo.InvariantCulture))))
                                          ,
                                             BankChallanNumber = CSVParser.Split(row)[24].Substring(15, 5)
                                         }).ToList<Challan>();

            // Builds a comma-led ID list, so IDs 5 and 9 give ",5,9". The same string is sent to
            // both GetCINTable and UpdateCINDetails.
            string challanIds = "";

            foreach (Challan _challan in challanList)
            {
                challanIds += "," + _challan.ChallanID;
            }

            DataTable dtDBChallanIDs = new F007_ImportFacade().GetCINTable(challanIds);
            // The returned table must have an int column named CHALLANID.
            var dbChallanIds = dtDBChallanIDs.AsEnumerable().Select(challan => new { ChallanID = challan.Field<int>("CHALLANID") }).ToList();

            var fileChallanIds = from challan in challanList select new { challan.ChallanID };
            // Except compares the anonymous objects by their ChallanID value, leaving the distinct
            // file IDs the database did not return.
            var missingChallanIds = fileChallanIds.Except(dbChallanIds);

            if (missingChallanIds.Count() > 0)
            {
                // Joins the missing IDs back to their lines. The substring stops after the last
                // comma, so ",7" is stripped back to "," and the appended row number is removed.
                var errorLines = (from line in contents
                                   join missing in missingChallanIds on new { ChallanID = Common.ConvertToInt(CSVParser.Split(line)[20]) } equals new { missing.ChallanID }
                                   where line.ToString().StartsWith("281,")
                                   select line.Substring(0, line.LastIndexOf(",") + 1)).ToArray();
                if (errorLines.Count() > 0)
                {
                    //challan exists but not mapped with project
                    lstErrors.Add(CreateError(0, 0, "Given Challan ID does not exist. Click on download to get filtered Error Lines and update the records manually"));
                    hasError = true;
                    // The filtered lines go next to the uploaded file, and the download link below
                    // points at that same path.
                    File.WriteAllLines(Directory.GetParent(filePath) + @"\CINErrorLines.txt", errorLines);
                    hlnkErrorLines.Visible = true;
                    hlnkErrorLines.Text = "Download";
                    hlnkErrorLines.NavigateUrl = @"..\Download\Download.aspx?URL=" + Directory.GetParent(filePath) + @"\CINErrorLines.txt";
                }
                else
                {
                    hlnkErrorLines.Visible = false;
                }
            }

            // Unlike the first check, this one does not return, so the error file is produced and
            // the update below still runs.
            if (hasError)
            {
                DataSet dataSetError = ListConvertor.ConvertToDataSet(lstErrors.GetType().GetGenericArguments()[0], lstErrors);
                DataSet dataSetExportError = new DataSet();
                DataTable errorTable = dataSetError.Tables[0].Copy();
                errorTable.TableName = "Errors";
                dataSetExportError.Tables.Add(errorTable);
                GenerateErrorFile(dataSetExportError, filePath);
            }

            // The challan list is converted by ToNullDataTable before saving, and the facade
            // result decides the return value.
            if (new F007_ImportFacade().UpdateCINDetails(ToNullDataTable(challanList), challanIds))
                return true;
            return false;
        }
        catch (Exception)
        {
            // Any exception from parsing, indexing, bank lookup or the facades reaches here and
            // returns false.
            ShowAlertMessage("Import Failed. Upolad valid file.");
            return false;
        }
    }

    /// <summary>
    /// Returns an empty string when the number passes; otherwise returns the heading line plus one
    /// reason. Length is checked on the trimmed value, so padded input can pass that test and then
    /// fail the blank-space test. The regex then requires ten consecutive letters or digits, so a
    /// symbol such as '-' anywhere fails.
    /// </summary>
    private string ValidateCertificateNo(string certNo)
    {
        string error = string.Empty;
        string fourthChar;
        string validation = "Non Deduction Certificate No. entered is not correct." + "\n";
        if (certNo.Trim().Length != 10)
        {
            return validation + "Non Deduction Certificate No. should be of 10 characters.";
        }
        else if (certNo.Contains(" "))
        {
            return validation + "Non Deduction Certificate No. should not contain blank space(s).";
        }
        Regex RegExp = new Regex(@"[0-9A-Za-z]{10}");
        if (!RegExp.IsMatch(certNo))
        {
            error = "Should be alphanumeric of 10 digits.";
        }
        fourthChar = certNo.Substring(3, 1);

        if (!string.IsNullOrEmpty(error))
        {
            error = validation + error;
        }
        return error;
    }

    /// <summary>
    /// Pre-increments the shared counter, so the first call after a reset to 0 returns 1.
    /// </summary>
    private int GetRowNo()
    {
        rowNo++;
        return rowNo;
    }

    #endregion CIN Comma

    #region

    /// <summary>
    /// The quarter comes from the hidden field for a TDS import; otherwise it comes from the
    /// quarter radio buttons, defaulting to 4 when none of the first three is checked.
    /// </summary>
    private void SendMessageToQueue()
    {
        int quarter;
        if (rdbImportTDS.Checked) quarter = Convert.ToInt32(hdnQuarter.Value);
        else quarter = rdbForm15GHQ1.Checked ? 1 : rdbForm15GHQ2.Checked ? 2 : rdbForm15GHQ3.Checked ? 3 : 4;
        var serverFolder = Server.MapPath("~");
        var branchId = Convert.ToInt32(SessionHelper.Current.SelectedBranchID);
        var year = Common.ConvertToInt(SessionHelper.Current.FinYear);
        // Year 1999 gives "1999-00", because only the last two digits of the following year are
        // kept.
        var fullyear = Common.ConvertToString(year) + "-" + Common.ConvertToString(year + 1).Substring(2);
        var importFilePath = "";
        // Creates UserFiles, the year folder, the branch folder and KBImport in turn, so each
        // parent exists before its child.
        importFilePath = serverFolder + "\\UserFiles";
        CreateFolder(importFilePath);
        importFilePath = importFilePath + "\\" + fullyear;
        CreateFolder(importFilePath);
        importFilePath += "\\" + branchId;
        CreateFolder(importFilePath);
        importFilePath += "\\KBImport";
        CreateFolder(importFilePath);

        MessageQueue myQueue = null;
        Message messageObj = null;

        // The priority travels only inside the message text; it is not set on the Message object.
        int priorityValue = 2;
        string branchName = SessionHelper.Current.BranchName;

        #region ConnectionString through Encrypted Password.

        string connString = System.Configuration.ConfigurationManager.ConnectionStrings["System.Data.SqlClient"].ConnectionString;
        SqlConnectionStringBuilder connBuilder = new SqlConnectionStringBuilder(connString);

        if (System.Configuration.ConfigurationManager.AppSettings["ConnectionStringEncrypted"] != null)
        {
            string conStringEncrypted = System.Configuration.ConfigurationManager.AppSettings["ConnectionStringEncrypted"];
            // With the setting at "1", the stored password is Base64 text decoded as ASCII. The
            // rebuilt connection string keeps only the listed keys, so any other keys in the
            // configured string are dropped.
            if (conStringEncrypted == "1")
            {
                byte[] EncodedPassword = System.Convert.FromBase64String(connBuilder.Password);
                connBuilder.Password = System.Text.ASCIIEncoding.ASCII.GetString(EncodedPassword);
                connString = "Data Source=" + connBuilder.DataSource
                                                    + ";Max Pool Size=" + connBuilder.MaxPoolSize
                                                    + ";User Id=" + connBuilder.UserID
                                                    + ";Pwd=" + connBuilder.Password
                                                    + ";MultipleActiveResultSets=TRUE"
                                                    + ";initial catalog=" + connBuilder.InitialCatalog;
            }
        }

        #endregion ConnectionString through Encrypted Password.

        var clientID = SessionHelper.Current.ClientName;

        // The receiver must split on '^' in this exact field order. A caret inside a branch name
        // or file name would shift every later field.
        string msmqData = importFilePath + '^' + branchId.ToString() + '^' + priorityValue.ToString() + '^' +
            branchName + '^' + quarter.ToString() + '^' + connString + '^' +
            SessionHelper.Current.FinYear + '^' + clientID.ToString() + '^' + rdbImportTDS.Checked.ToString() + '^' +
            rdbNonImportTDS.Checked.ToString() + '^' + (rdbTextFile.Checked ? uploadfile.FileName : filename) + '^' + hdnSectionID.Value.ToString() + '^' + monthId.ToString();
        // Matching below lowercases this setting and drops its first character. An empty or
        // missing setting matches no queue.
        string queuepath = Common.ConvertToString(ConfigurationManager.AppSettings["MSMQCImportName"]);
        messageObj = new Message(msmqData);

        // log.txt is overwritten on each request.
        var storePath = new StreamWriter(importFilePath + "\\log.txt");

        Dictionary<string, int> queueLengths = new Dictionary<string, int>();
        try
        {
            storePath.Write("queuepath :" + queuepath);
            MessageQueue[] allQueues = MessageQueue.GetPrivateQueuesByMachine(".");
            storePath.Write("QueueList :" + allQueues.Count());
            IEnumerable<dynamic> lstQueues = from queue in allQueues
                                             where (!string.IsNullOrEmpty(queuepath) && queue.Path.ToLower().Contains(queuepath.ToLower().Substring(1)))
                                             select new { queue.Path };
            storePath.Write("allQueues :" + lstQueues.Count());

            // With no matching queue, the log is closed and nothing is sent or recorded.
            if (lstQueues.Count() == 0)
            {
                ShowAlertMessage("No Queues found.");
                storePath.Close();
                return;
            }

            // Each path is reduced to ".\" plus the text after its first backslash, so the queue
            // is opened on the local machine. The current message count is stored under that path.
            foreach (var item in lstQueues)
            {
                storePath.WriteLine("queue : .\\" + item.Path.Substring(item.Path.IndexOf("\\") + 1));
                myQueue = new MessageQueue(".\\" + item.Path.Substring(item.Path.IndexOf("\\") + 1));
                storePath.WriteLine("Length : " + myQueue.GetAllMessages().Length);
                queueLengths.Add(".\\" + item.Path.Substring(item.Path.IndexOf("\\") + 1), myQueue.GetAllMessages().Length);
                myQueue.Dispose();
            }
            // Keeps every queue whose count equals the minimum. First takes the earliest of any
            // ties in dictionary order.
            IEnumerable<KeyValuePair<string, int>> shortestQueues =
                from item in queueLengths
                where item.Value == queueLengths.Min(entry => entry.Value)
                select item;
            queuepath = shortestQueues.Select(queue => queue.Key).First();
            storePath.Write("queuepath : " + queuepath);
            myQueue = new MessageQueue(queuepath);
            // After Send, messageObj.Id is filled in, and the text after its last backslash
            // becomes the QueueId saved below.
            myQueue.Send(messageObj);
            myQueue.Dispose();

            ImportStatus importStatus = new ImportStatus();
            importStatus.BranchID = branchId;
            importStatus.MonthId = monthId;
            // The request is recorded as active and not yet valid, with CurStatus 1, for the
            // Custom Import screen to check later.
            importStatus.IsValid = false;
            importStatus.IsRequestActive = true;
            importStatus.QueueId = messageObj.Id.Substring(messageObj.Id.LastIndexOf("\\") + 1);
            importStatus.CurStatus = 1;
            new F005_ImportFacade().SaveImportStatusDetail(importStatus);

            ShowAlertMessage("Importing request has been initiated. \\nKindly revisit the Custom Import screen after some time.");
        }
        catch (Exception ex)
        {
            // The exception message is written to the same log.txt before the alert.
            storePath.Write("queuepath : " + ex.Message.ToString());
            ShowAlertMessage("Failed During Importing.");
        }
        // The log is closed here on both the success and exception paths; the early return above
        // closes it itself.
        storePath.Close();
        storePath.Dispose();
    }

    /// <summary>
    /// Builds an ErrorList entry that carries the branch code along with the row and description.
    /// </summary>
    private ErrorList CreateErrors(int rowNo, string branchCode, string description)
    {
        ErrorList objError = new ErrorList
        {
            RowNo = rowNo,
            BranchCode = branchCode,
            Description = description
        };
        return objError;
    }

    /// <summary>
    /// Writes the errors as Errors plus branchCode .xml in the folder of filePath. The root is
    /// named DocumentElement for the stylesheet. ParkedAmount.xsl, loaded with script enabled, then
    /// renders Errors.html. When the stylesheet is absent, only the XML is written and the link is
    /// not updated.
    /// </summary>
    private void GenerateErrorFile(DataSet dataSet, string filePath, string branchCode, bool IsNewBranch)
    {
        string xslPath = "";

        DirectoryInfo parentDirectory = Directory.GetParent(filePath);
        string errorFilePath = parentDirectory.FullName;
        dataSet.DataSetName = "DocumentElement";
        dataSet.WriteXml(errorFilePath + "\\Errors" + branchCode + ".xml");

        xslPath = this.Server.MapPath("~") + "\\Customization\\ParkedAmount.xsl";

        if (File.Exists(xslPath))
        {
            if (File.Exists(errorFilePath + "\\Errors" + branchCode + ".xml"))
            {
                using (XmlWriter errorWriter = XmlWriter.Create(errorFilePath + "\\Errors.html"))
                {
                    if (File.Exists(errorFilePath + "//Errors.html"))
                    {
                        XslCompiledTransform transformator = new XslCompiledTransform();
                        XsltSettings xsltSettings = new XsltSettings { EnableScript = true };
                        transformator.Load(xslPath, xsltSettings, null);
                        XPathDocument myXPathDoc = new XPathDocument(errorFilePath + "\\Errors" + branchCode + ".xml");
                        transformator.Transform(myXPathDoc, errorWriter);
                    }
                }
            }
            UpdateErrorLink(errorFilePath + "//Errors.html");
        }
    }

    #endregion

    /// <summary>
    /// Parked amount allows only text files and enables the month list. Form 15G/H allows only zip
    /// files and shows the quarter row. Daily and CIN allow both formats with the month disabled,
    /// showing the daily and quarter rows only for daily. Every path re-checks rdbTermDeposit.
    /// </summary>
    protected void rdbDailyImport_CheckedChanged(object sender, EventArgs e)
    {
        if (rdbDailyImport.Checked || rdbParkedAmount.Checked || rdbCINFileImport.Checked || rdbForm15GHFileImport.Checked)
        {
            if (rdbParkedAmount.Checked)
            {
                ddlMonth.Enabled = true;
                rdbZipFile.Enabled = false;
                rdbZipFile.Checked = false;
                rdbTextFile.Enabled = true;
                rdbTextFile.Checked = true;
                rowDailyImport.Style.Add("display", "none");
                rowForm15GHQ.Style.Add("display", "none");
                rdbTermDeposit.Checked = true;
            }
            else if (rdbForm15GHFileImport.Checked)
            {
                rdbZipFile.Enabled = true;
                rdbZipFile.Checked = true;
                rdbTextFile.Enabled = false;
                rdbTextFile.Checked = false;
                rowDailyImport.Style.Add("display", "none");
                rowForm15GHQ.Style.Add("display", "");
                rdbTermDeposit.Checked = true;
                ddlMonth.Enabled = false;
                hlnkImportStatus.Visible = false;
            }
            else
            {
                if (rdbDailyImport.Checked)
                {
                    rowDailyImport.Style.Add("display", "");
                    rowForm15GHQ.Style.Add("display", "");
                    rdbTermDeposit.Checked = true;
                }
                else
                {
                    rowDailyImport.Style.Add("display", "none");
                    rowForm15GHQ.Style.Add("display", "none");
                    rdbTermDeposit.Checked = true;
                }
                rdbZipFile.Enabled = true;
                rdbTextFile.Enabled = true;
                ddlMonth.Enabled = false;
            }
            lblstatus.Text = "";
        }
        else
        {
            hlnkImportStatus.Visible = false;
            rowDailyImport.Style.Add("display", "none");
            rowForm15GHQ.Style.Add("display", "none");
            rdbTermDeposit.Checked = true;
            rdbZipFile.Enabled = true;
            rdbTextFile.Enabled = true;
        }
    }

    /// <summary>
    /// Writes a fixed-width report that needs at least three columns, with columns 1 and 2
    /// summable. The line break after the optional header is written even when headers are off.
    /// </summary>
    public static void WriteDataTable(DataTable sourceTable, TextWriter writer, bool includeHeaders)
    {
        if (includeHeaders)
        {
            List<string> headerValues = new List<string>();

            foreach (DataColumn column in sourceTable.Columns)
            {
                writer.Write(column.ColumnName);
                writer.Write("  ");
            }
        }
        writer.WriteLine("");

        string[] values = null;
        foreach (DataRow row in sourceTable.Rows)
        {
            values = (from o
                         in row.ItemArray
                      select o.ToString()).ToArray();
            // The second value is padded so the first two together fill 26 characters, and the
            // third fills 15. For example, "TDS" and "12" become "TDS" plus "12" right-aligned in
            // 23. A first value longer than 26 characters gives a negative width, and PadLeft
            // throws.
            writer.WriteLine(values[0] + values[1].PadLeft(26 - values[0].Length, ' ') + values[2].PadLeft(15, ' '));
        }
        writer.WriteLine("-----------------------------------------");
        string totalCount = null, totalAmount = null;
        // Compute with an empty filter sums over every row.
        totalCount = Common.ConvertToString(sourceTable.Compute("Sum(" + sourceTable.Columns[1].ColumnName + ")", ""));
        totalAmount = Common.ConvertToString(sourceTable.Compute("Sum(" + sourceTable.Columns[2].ColumnName + ")", ""));
        // "TOTAL" is five characters, so padding to 21 keeps the count aligned with the
        // 26-character row column.
        writer.WriteLine("TOTAL" + totalCount.PadLeft(21, ' ') + totalAmount.PadLeft(15, ' '));
        writer.Flush();
    }

    /// <summary>
    /// Copies the log into the branch's KBImport folder as DailyImport.txt, overwriting any earlier
    /// copy, and points the link at that copy.
    /// </summary>
    public void DisplayLog(string DetailsPath)
    {
        hlnkImportStatus.Visible = true;
        hlnkImportStatus.Text = "Import Details";
        File.Copy(Server.MapPath(DetailsPath), Server.MapPath("~/UserFiles\\" + SessionHelper.Current.FinYear + "-" + Convert.ToString((Common.ConvertToInt(SessionHelper.Current.FinYear)) + 1).Substring(2) + "\\" + SessionHelper.Current.SelectedBranchID + "\\KBImport\\DailyImport.txt"), true);
        hlnkImportStatus.NavigateUrl = "~\\UserFiles\\" + SessionHelper.Current.FinYear + "-" + Convert.ToString((Common.ConvertToInt(SessionHelper.Current.FinYear)) + 1).Substring(2) + "\\" + SessionHelper.Current.SelectedBranchID + "\\KBImport\\DailyImport.txt";
    }

    /// <summary>
    /// Returns null for null; otherwise returns the same value.
    /// </summary>
    private int? GetNullableInt(int? value)
    {
        if ((value != null))
        {
            return (Convert.ToInt32(value));
        }
        else
            return null;
    }

    /// <summary>
    /// Returns null for null; otherwise returns the same value.
    /// </summary>
    private double? GetNullableDouble(double? value)
    {
        if ((value != null))
        {
            return (Convert.ToDouble(value));
        }
        else
            return null;
    }

    /// <summary>
    /// Returns null for null; otherwise returns the same value.
    /// </summary>
    private Decimal? GetNullableDecimal(Decimal? value)
    {
        if ((value != null))
        {
            return (Convert.ToDecimal(value));
        }
        else
            return null;
    }

    /// <summary>
    /// Returns null for null; otherwise returns the same value.
    /// </summary>
    private DateTime? GetNullableDate(DateTime? date)
    {
        if ((date != null))
        {
            return (Convert.ToDateTime(date));
        }
        else
            return null;
    }

    /// <summary>
    /// Looks up the state for the branch and _quarter, with stateid read as a byte column. First
    /// throws when no row matches the branch code.
    /// </summary>
    private int GetDeductorStateID(string branchCode)
    {
        DataTable dtState = new F006_ImportFacade().GetDeductorStateIDTable(branchCode, Convert.ToInt16(_quarter));
        var enumerableState = from state in dtState.AsEnumerable()
                              where state.Field<string>("BRANCHCODE") == branchCode
                              select new { state = state.Field<byte>("stateid") };
        return (Convert.ToInt32(enumerableState.First().state));
    }

    /// <summary>
    /// Reports only whether the text parses exactly in the format under the invariant culture; the
    /// parsed value is discarded.
    /// </summary>
    private bool TryParseExactFormat(string date, string format)
    {
        DateTime dt;
        return DateTime.TryParseExact(date, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
    }

    /// <summary>
    /// Snapshots running excel processes into excelProcesses, mapping each process id to its
    /// position in the returned array.
    /// </summary>
    private void CheckExcellProcesses()
    {
        Process[] AllProcesses = Process.GetProcessesByName("excel");

        excelProcesses = new Hashtable();
        int iCount = 0;

        foreach (Process ExcelProcess in AllProcesses)
        {
            excelProcesses.Add(ExcelProcess.Id, iCount);
            iCount = iCount + 1;
        }
    }

    #region DeleteErrorFile

    /// <summary>
    /// Deletes every .html and .xml file directly in the folder, clearing read-only first, and
    /// calls UpdateErrorLink after each deletion. Any per-file failure is swallowed and the loop
    /// continues.
    /// </summary>
    private void DeleteErrorFile(string errorFilePath)
    {
        string errURL = "";
        errURL = errorFilePath;
        if (Directory.Exists(errURL))
        {
            string[] filelist = Directory.GetFiles(errURL);
            foreach (string sFile in filelist)
            {
                try
                {
                    FileInfo fileInfo = new FileInfo(sFile);

                    if (fileInfo.Extension == ".html" || fileInfo.Extension == ".xml")
                    {
                        if (fileInfo.IsReadOnly == true)
                            fileInfo.IsReadOnly = false;
                        File.Delete(sFile);
                        UpdateErrorLink(errorFilePath);
                    }
                }
                catch
                {
                }
            }
        }
    }

    #endregion DeleteErrorFile

    /// <summary>
    /// Uses the file at brimpPath as a lock that holds the owning branch code. An empty result
    /// means this branch has just taken the lock; any other result is the alert text to show.
    /// </summary>
    private string CheckImportProcessInUse()
    {
        string message = string.Empty;
        var branchCode = new CompanyFacade().GetCompanyBranch(SessionHelper.Current.SelectedBranchID).Code;
        if (File.Exists(brimpPath))
        {
            var brimp = File.ReadAllText(brimpPath);
            if (branchCode == brimp)
            {
                message = "Import is in process.";
            }
            else
            {
                message = "Import is in use by another Branch.\\nTry again after some time.";
            }
        }
        else
        {
            try
            {
                // CreateNew fails if the file already exists, so another request that created it
                // after the Exists check gets an IOException, reported as in use.
                using (StreamWriter outfile = new StreamWriter(new FileStream(brimpPath, FileMode.CreateNew)))
                {
                    outfile.Write(branchCode);
                }
                message = "";
            }
            catch (IOException)
            {
                message = "Import is in use by another Branch.\\nTry again after some time.";
            }
        }
        return message;
    }
}
