/*
 * Runs the Custom Import (F005) page. Page_Load applies the user's theme, handles the
 * "EmployeeCheck" confirmation postback and shows background import status. On first load it also
 * enforces license and role access. btnImport_Click saves the upload under
 * UserFiles\<FY>-<YY>\<branch>\KBImport, unpacks zip uploads and sends the file to the import
 * routine chosen by the radio buttons: Form 15G/H, TDS, daily term deposit, other or salary,
 * parked amount, CIN, or salary bulk from Excel. The handlers share page fields such as filePath,
 * hasError, HasWarningError, branches and Key with the import routines.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessObjects.Company;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.Framework;
using System.Data.OleDb;
using System.IO;
using System.Collections.Generic;
using Jalsano.TDS.BusinessObjects.Customization;
using Excel;
using Ionic.Zip;
using Jalsano.Framework.Utils;
using Jalsano;
using Jalsano.TDS.BusinessLayer;

public partial class Customization_Import_F005 : BasePage
{
    #region "Variables and Properties"

    /// <summary>
    /// Typed access to the master page, used to set the panel header.
    /// </summary>
    public SaralTDS Master
    {
        get { return (SaralTDS)base.Master; }
    }
    #endregion "Variables and Properties"

    #region "Functions"

    /// <summary>
    /// Page_Load - this method is used to check the user.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // The stylesheet link is rebuilt on every request from the theme name in session, so the
        // page keeps the user's theme across postbacks.
        Literal themeLink = new Literal()
             {
                 Text = "<link href=\"" + Page.ResolveUrl("~/App_Themes/Standard/" + Session["SelectTheme"].ToString()) + "\"  \r\n            type=\"text/css\" rel=\"stylesheet\" />"
             };
        Page.Header.Controls.Add(themeLink);

        // A client-raised postback with target "EmployeeCheck" carries the user's answer in
        // __EVENTARGUMENT. "NO" validates with HasValidData(filePath, false, false), and any other
        // answer with (true, false).
        if (Request["__EVENTTARGET"] == "EmployeeCheck")
        {
            if (Request["__EVENTARGUMENT"] == "NO")
            {
                if (HasValidData(filePath, false, false))
                {

                    // HasValidData returning true does not mean the data was clean: hasError and
                    // HasWarningError decide which message appears. When HasWarningError is set,
                    // no success message is shown.
                    if (hasError == true)
                    {
                        BasePage.ShowAlertMessage("Some Error(s) occured while validating file" + "\\nClick on View Error(s) to see error(s) in File.");
                        hlnkOpenErrors.Visible = true;
                    }
                    else
                    {
                        if (!HasWarningError)
                        {
                            BasePage.ShowAlertMessage("Data Imported Successfully");
                        }
                    }

                }
            }
            else
            {
                if (HasValidData(filePath, true, false))
                {
                    if (hasError == true)
                    {
                        BasePage.ShowAlertMessage("Some Error(s) occured while validating file" + "\\nClick on View Error(s) to see error(s) in File.");
                        hlnkOpenErrors.Visible = true;
                    }
                    else
                    {
                        if (!HasWarningError)
                        {
                            BasePage.ShowAlertMessage("Data Imported Successfully");
                        }
                    }
                }
            }
        }

        #region check file is being uploaded

        // The status display runs on every request in TDS or Form 15G/H mode. The month list stays
        // enabled only when parked amount is also selected.
        if (rdbImportTDS.Checked || rdbForm15GHFileImport.Checked)
        {
            if (!rdbParkedAmount.Checked)
            {
                ddlMonth.Enabled = false;
            }
            F005_ImportFacade importfac = new F005_ImportFacade();
            ImportStatus imp = importfac.GetCurImportDetails(Convert.ToInt32(SessionHelper.Current.SelectedBranchID));

            // With no record or a Started status, the label is blank. A Completed status, for
            // example RecCount 250, shows "Import Successfull. <br />250 records of <month> month
            // imported at <time>". Failed shows "Import Failed", and both statuses re-enable the
            // button.
            if (imp != null && imp.CurStatus != ImportStatusEnum.Started)
            {
                if (imp.CurStatus == ImportStatusEnum.Failed || imp.CurStatus == ImportStatusEnum.Completed)
                {
                    lblstatus.Text = imp.CurStatus == ImportStatusEnum.Completed ? "Import Successfull. <br />" + imp.RecCount
                                      + " records of " + (Month)imp.MonthId + " month imported at " + imp.ImportedDate : "Import Failed";
                    btnImport.Enabled = true;
                }
                else
                {
                    // Any other status keeps the button disabled. It compares CurStatus with 1 to
                    // choose between the two progress texts.
                    lblstatus.Text = (imp.CurStatus == 1) ? "Under Progress..." : "Data Getting Imported...";
                    btnImport.Enabled = false;
                }
            }
            else
            {
                lblstatus.Text = "";
            }
        }
        else if (rdbDailyImport.Checked)
        {
            hlnkImportStatus.Visible = true;
            hlnkImportStatus.Text = "Import Status";
            // Points the link at that year's DailyImport.txt. Substring(2) keeps the characters
            // from index 2 onward, so a four-digit year gives its last two digits.
            hlnkImportStatus.NavigateUrl = "~\\UserFiles\\" + SessionHelper.Current.FinYear + "-"
           + (Common.ConvertToInt((SessionHelper.Current.FinYear)) + 1).ToString().Substring(2) + "\\" + SessionHelper.Current.SelectedBranchID + "\\KBImport\\DailyImport.txt";
            lblstatus.Text = "";
        }
        else
        {
            hlnkImportStatus.Visible = false;
            hlnkImportStatus.Text = "";
        }

        #endregion

        // The two flags come from license features for the current financial year and are
        // recomputed on every request.
        isKB = (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Jalsano.WebLicense.Access.EnableKB]) ? true : false;
        isCorp = (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Jalsano.WebLicense.Access.CorpEnableKB]) ? true : false;
        if (!Page.IsPostBack)
        {
            // A new random key is made only on first load. btnImport_Click later uses it to
            // encrypt the path of the excluded-records download.
            Key = Random.GetRandomKey();
            hdnFinYear.Value = SessionHelper.Current.FinYear;
             
            // A user without either feature is redirected to Home. With security management
            // licensed, the user must also have the bulk import menu feature assigned.
            if (isKB == false && isCorp == false)
            {
                Response.Redirect("../Shared/Home.aspx");
            }
            else
            {
                if (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Jalsano.WebLicense.Access.SecurityManagement])
                {
                    UserRoles userRole = new UserRoles();
                    UserRolesFacade userRolesfacade = new UserRolesFacade();
                    userRole = userRolesfacade.GetLicences(SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserID);
                    if (!(userRole.Features.Any(item => item.FeatureName == Jalsano.TDS.BusinessObjects.Feature.Menu_Import_Export_Bulk_Import.ToString() && item.IsAssigned == true)))
                    {
                        Response.Redirect("~/Shared/Home.aspx");
                    }
                }
            }
            // Corporate users cannot see the TDS, daily, Form 15G/H or salary bulk options.
            if (isCorp == true)
            {
                rdbImportTDS.Visible = false;
                rdbDailyImport.Visible = false;
                rdbForm15GHFileImport.Visible = false;
                rdbSalaryBulkImport.Visible = false;
            }

            // Only super-admins may choose the parked amount and daily import options.
            if (!SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin == true)
            {
                rdbParkedAmount.Enabled = false;
                rdbDailyImport.Enabled = false;
            }
            else
            {
                rdbParkedAmount.Enabled = true;
                rdbDailyImport.Enabled = true;
            }

            Master.PanelHeader = "Import/Export->Custom Import(F005)";

            hdnSectionID.Value = "5";

        }
        #region "counts"
        // These counters reset on every request, including postbacks. Page_Load runs before the
        // button's click event, so each import starts from zero.
        spanReference = 0;
        sPanBranchCode = 0;
        serialno = 0;
        dedserialNo = 0;
        dedsNoBranchCode = "0";
        dedformid = 0;
        bsrcode = "";
        #endregion
    }

    /// <summary>
    /// btn Import_Click - this method is used to call the import method to import the text file.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnImport_Click(object sender, EventArgs e)
    {
        // Clears the warning flag left by any earlier request before a new import runs.
        HasWarningError = false;
        // A TDS import cannot start until the branch has at least one deductor. The count query
        // also receives the interest-calculation license flag.
        if (rdbImportTDS.Checked)
        {
            bool isInterest = Convert.ToBoolean(ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Jalsano.WebLicense.Access.InterestCalculation]);

            if (new DeductorFacade().GetDeductorCount(SessionHelper.Current.SelectedBranchID, isInterest) == 0)
            {
                ShowAlertMessage("Deductor details not found. Please provide the deductor details.");
                return;
            }
        }

        hlnkOpenWarning.Visible = false;
        hlnkOpenErrors.Visible = false;
        hlnkErrorLines.Visible = false;
        // Branch details are loaded here for every import. ImportForm15GH looks up branch codes in
        // this list.
        branches = new CompanyFacade().GetCompanyBranchesDetail();
        // Challan data is expected only for the TDS import option.
        hasChallan = rdbImportTDS.Checked;
        bool validatedChallan;
        #region Create Directory
        // Builds <app root>\UserFiles\<FY>-<last two digits of FY+1>\<branch>\KBImport and creates
        // it before any file is saved there.
        int FY = Convert.ToInt32(SessionHelper.Current.FinYear);

        String physicalPath = Server.MapPath("~");
        string myPath = string.Empty;
        myPath = physicalPath + "\\UserFiles";
        myPath = myPath + "\\" + Convert.ToString(FY) + "-" + Convert.ToString(FY + 1).Substring(2);
        myPath += "\\" + SessionHelper.Current.SelectedBranchID;
        myPath += @"\KBImport";

        CreateFolder(myPath);
        #endregion



        // Parked amount, CIN and salary bulk uploads skip this block. They are handled in the else
        // branch and the salary block at the end.
        if (rdbParkedAmount.Checked == false && rdbCINFileImport.Checked == false && rdbSalaryBulkImport.Checked == false)
        {
            if (uploadfile.FileName.Length > 0)
            {
                #region Import TDS Text / Zip File

                if (rdbTextFile.Checked)
                {
                    #region Import Text File

                    // The extension check accepts any casing of ".txt". A file with the same name
                    // already in the folder is deleted so SaveAs replaces it.
                    if (Path.GetExtension(uploadfile.FileName).ToUpper() == ".TXT" || Path.GetExtension(uploadfile.FileName).ToLower() == ".txt")
                    {

                        filePath = myPath + "\\" + uploadfile.FileName;

                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);

                        }
                        uploadfile.SaveAs(filePath);
                    }

                    #endregion
                }
                else if (rdbZipFile.Checked)
                {
                    #region Import Zip File

                    if (Path.GetExtension(uploadfile.FileName.ToLower()).Equals(".zip"))
                    {

                        filePath = myPath + "\\" + uploadfile.FileName;

                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);

                        }

                        uploadfile.SaveAs(filePath);

                        filename = string.Empty;

                        // UnZipFiles extracts into the same folder and returns the extracted names
                        // through filename. An empty return string means the zip could not be
                        // used.
                        string unzipResult = UnZipFiles(myPath + "\\" + uploadfile.FileName, myPath + "\\", "", false, out filename);

                        if (unzipResult.Equals(String.Empty))
                        {

                            BasePage.ShowAlertMessage("Invalid Zip File");
                            return;
                        }
                        else
                        {
                            if (rdbForm15GHFileImport.Checked)
                            {
                                // The names come back without extensions and comma-separated. Both
                                // "basic" and "income" must be present, and only the first two
                                // entries are checked to find which is which.
                                string[] strFilenames = filename.Split(new char[] { ',' });

                                if (strFilenames.Contains("basic") && strFilenames.Contains("income"))
                                {
                                    if (strFilenames[0] == "basic")
                                        filename = strFilenames[0] + ".txt";
                                    if (strFilenames[1] == "basic")
                                        filename = strFilenames[1] + ".txt";

                                    // Basic always goes first in the resulting path list. For
                                    // example, "income,basic" gives filePathF15GH
                                    // "<dir>\basic.txt,<dir>\income.txt".
                                    filePath = myPath + "\\" + filename + ",";

                                    if (strFilenames[0] == "income")
                                        filename = strFilenames[0] + ".txt";
                                    if (strFilenames[1] == "income")
                                        filename = strFilenames[1] + ".txt";

                                    filePathF15GH = filePath + myPath + "\\" + filename;
                                }
                                else
                                {
                                    BasePage.ShowAlertMessage("Invalid TXT Files Name. \\nFiles Name should be basic and income.");
                                    return;
                                }
                            }
                            else
                            {
                                // The other modes accept a zip only when it yields a single file,
                                // whose ".txt" path becomes filePath.
                                if (!filename.Contains(","))
                                {
                                    filename += ".txt";
                                    filePath = myPath + "\\" + filename;
                                }
                                else
                                {
                                    BasePage.ShowAlertMessage("Invalid Zip File");
                                    return;
                                }
                            }
                        }

                    }
                    else
                    {

                        BasePage.ShowAlertMessage("Select only Zip File");
                        return;
                    }
                    #endregion
                }

                #endregion
            }

            if (rdbForm15GHFileImport.Checked)
            {
                List<ErrorList> erList = new List<ErrorList>();
                #region Validate File Structure & Validate file Data
                // The structure check reports through its out flag. Only when it passes is the
                // data parsed and imported.
                ValideFileStructureF15GH(erList, filePathF15GH, out validatedChallan);
                #endregion

                if (validatedChallan)
                {
                    if (ImportForm15GH(erList, filePathF15GH))
                    {
                        // hasPanError is set by ImportForm15GH when excluded-PAN rows exist. The
                        // download link carries the zip path encrypted with the page Key.
                        if (hasPanError)
                        {
                            hlnkErrorLines.Visible = true;
                            hlnkErrorLines.Text = "Download Excluded Records";
                            hlnkErrorLines.NavigateUrl = "..\\Download\\Download.aspx?URL=" + BasePage.Encrypt_Query_String_Others(myPath + "\\errorF15GH.zip", Key, false);
                            BasePage.ShowAlertMessage("Data Imported Successfully.  \\nClick on download excluded record to see the records \\nExcluded due to customer PAN already exist.");
                        }
                        else
                        {
                            BasePage.ShowAlertMessage("Data Imported Successfully");
                        }
                    }
                    else
                    {
                        BasePage.ShowAlertMessage("Failed During Importing");
                    }
                }
                else
                {
                    // When the structure check fails with no recorded errors, no message is shown.
                    if (erList.Count > 0)
                    {
                        DataSet dsF15GH = ListConvertor.ConvertToDataSet(erList.GetType().GetGenericArguments()[0], erList);
                        DataSet dsErrorF15GH = new DataSet();
                        DataTable dataTableF15GH = dsF15GH.Tables[0].Copy();
                        dataTableF15GH.TableName = "Errors1";
                        dsErrorF15GH.Tables.Add(dataTableF15GH);
                        GenerateErrorFileF15GH(erList);
                        BasePage.ShowAlertMessage("Some Error(s) Found.Click on View Error(s) for more Details");
                    }
                }
            }
            else
            {
                // IsValidated must pass before any option other than Form 15G/H imports. A failure
                // ends the click.
                if (!IsValidated(filePath)) return;
                if (rdbImportTDS.Checked || (rdbDailyImport.Checked && rdbTermDeposit.Checked))
                {
                    #region Check File Structure - Other Than F005

                    // TDS import and daily term deposit import share the Import routine and the
                    // warning handling after it.
                    if (Import(filePath, hasChallan))
                    {

                        ShowAlertMessage("Data Imported successfully");
                        hasError = false;
                        String message = string.Empty;
                        // count counts warnings from the import. GetDeductionSerNo maps each
                        // deduction serial number to a code: 1 gives the negative-payment message,
                        // and any other value the payment-below-tax message.
                        if (count > 0)
                        {

                            F005_ImportFacade fac = new F005_ImportFacade();
                            Dictionary<string, int> deducSerNo = fac.GetDeductionSerNo(warningDedList);
                            foreach (KeyValuePair<string, int> detail in deducSerNo)
                            {
                                if (detail.Value == 1)
                                {
                                    message = "For Deduction Serial No:" + detail.Key + ", amount of payment is negative.";
                                }
                                else
                                {
                                    message = "For Deduction Serial No:" + detail.Key + ", amount of payment is less than total tax deducted.";
                                }

                                warnErrorList.Add(CreateWarning(message));
                            }
                            // Warnings are written to the error file for the uploaded path after
                            // the success alert has already been queued.
                            GenerateErrorFile(warnErrorList, filePath);
                        }

                    }
                    #endregion
                }
                else if (rdbDailyImport.Checked && rdbOtherThanTermDeposit.Checked)
                {
                    #region Check File Structure - F005
                    // The other-than-term-deposit daily import uses ImportOther but builds
                    // warnings in the same way as the TDS path.
                    if (ImportOther(filePath, hasChallan))
                    {

                        ShowAlertMessage("Data Imported successfully");
                        hasError = false;
                        String message = string.Empty;
                        if (count > 0)
                        {

                            F005_ImportFacade fac = new F005_ImportFacade();
                            Dictionary<string, int> deducSerNo = fac.GetDeductionSerNo(warningDedList);
                            foreach (KeyValuePair<string, int> detail in deducSerNo)
                            {
                                if (detail.Value == 1)
                                {
                                    message = "For Deduction Serial No:" + detail.Key + ", amount of payment is negative.";
                                }
                                else
                                {
                                    message = "For Deduction Serial No:" + detail.Key + ", amount of payment is less than total tax deducted.";
                                }

                                warnErrorList.Add(CreateWarning(message));
                            }
                            GenerateErrorFile(warnErrorList, filePath);
                        }

                    }
                    #endregion
                }
                else if (rdbDailyImport.Checked && rdbSalary.Checked)
                {
                    #region Check File Structure - DailySalary
                    // Daily salary runs HasValidData with both flags true. Its alerts depend on
                    // HasWarningError and hasError, as in the "EmployeeCheck" postback.
                    if (HasValidData(filePath, true, true))
                    {
                        if (!HasWarningError)
                        {
                            if (hasError == true)
                            {
                                BasePage.ShowAlertMessage("Some Error(s) occured while validating file" + "\\nClick on View Error(s) to see error(s) in File.");
                                hlnkOpenErrors.Visible = true;
                            }
                            else
                            {
                                BasePage.ShowAlertMessage("Data Imported Successfully");
                            }
                        }

                    }
                    else
                    {
                        if (HasWarningError)
                        {
                            BasePage.ShowAlertMessage("Failed During Importing");
                        }
                    }

                    #endregion
                }
            }
        }
        else
        {
            if ((rdbSalaryBulkImport.Checked == false) && uploadfile.FileName.Length > 0)
            {
                // Parked amount and CIN uploads must be .txt files. The saved file's full path is
                // passed to the import, while filePath keeps only the folder.
                if (!((Path.GetExtension(uploadfile.FileName).ToUpper() == ".TXT") || (Path.GetExtension(uploadfile.FileName).ToLower() == ".txt")))
                {
                    BasePage.ShowAlertMessage("Select only .txt file.");
                    return;
                }

                if (File.Exists(myPath + "\\" + uploadfile.FileName))
                {
                    File.Delete(myPath + "\\" + uploadfile.FileName);
                }
                filePath = myPath; //stores the physical path without file name
                uploadfile.SaveAs(myPath + "\\" + uploadfile.FileName);
                if (rdbParkedAmount.Checked == true)
                {
                    #region parked Amount
                    if (ImportParkedAmount(myPath + "\\" + uploadfile.FileName))
                    {
                        BasePage.ShowAlertMessage("Data Imported Successfully");
                    }
                    else
                    {
                        BasePage.ShowAlertMessage("Failed During Importing");
                    }
                    #endregion
                }

                if (rdbCINFileImport.Checked == true)
                {
                    // CIN files are read by the routine named for comma-containing amounts.
                    if (ImportCINFileWithCommaInAmount(myPath + "\\" + uploadfile.FileName))
                    {
                        BasePage.ShowAlertMessage("Data Imported Successfully");
                    }
                    else
                    {
                        BasePage.ShowAlertMessage("Failed During Importing");
                    }
                }
            }
        }

        if (rdbSalaryBulkImport.Checked)//imports salary details in file
        {
            // Salary bulk import works from an Excel file. CheckExcellProcesses runs before
            // anything is saved.
            CheckExcellProcesses();
            brimpPath = Server.MapPath("~") + "\\UserFiles" + "\\brimp.txt";

            int branchId = Convert.ToInt32(SessionHelper.Current.SelectedBranchID);
            string _FinYear = Common.ConvertToString(FY) + "-" + Common.ConvertToString(FY + 1).Substring(2);

            //excel file save
            String physicalPath_d = Server.MapPath("~");
            string myPathDaily = string.Empty;
            myPathDaily = physicalPath_d + "\\UserFiles";
            // Each level of UserFiles\<FY>-<YY>\<branch>\ExcelImport is created in turn, so a
            // missing parent folder does not stop the save.
            CreateFolder(myPathDaily);

            myPathDaily = myPathDaily + "\\" + _FinYear;
            CreateFolder(myPathDaily);
            myPathDaily = myPathDaily + "\\" + branchId;
            CreateFolder(myPathDaily);
            myPathDaily += "\\ExcelImport";
            CreateFolder(myPathDaily);

            string excelFilePath = "";
            // The file is named from the current time down to the second, for example
            // "010203040506.xls" for the ddMMyyHHmmss pattern.
            excelFilePath = myPathDaily + "\\" + System.DateTime.Now.ToString("ddMMyyHHmmss") + ".xls"; // file name is date time 

            //file validation
            if (uploadfile.FileName.Length > 0)
            {
                uploadfile.SaveAs(excelFilePath);
                DeleteErrorFile(myPathDaily);
            }
            else
            {
                // With no upload, brimp.txt in UserFiles is removed before returning.
                BasePage.ShowAlertMessage("Invalid file.");
                if (File.Exists(brimpPath))
                {
                    File.Delete(brimpPath);
                }
                return;
            }

            string errorMsg = string.Empty;
            // The Excel path is kept in ViewState so later postbacks of this page can find the
            // saved file.
            this.ViewState["filePath"] = excelFilePath;
            if (ImportSalaryDetails(excelFilePath, out salaryDetails, out errorMsg))
            {
                if (salaryDetails.Count > 0)
                {
                    // With no queue configured, salaries are imported in this request. Otherwise
                    // the branch's current request is reset and the label shows progress while the
                    // work happens elsewhere.
                    if (String.IsNullOrEmpty(queuePath))
                    {
                        ImportSalary(salaryDetails);
                    }
                    else
                    {
                        lblstatus.Text = "Under Progress...";
                        new ImportExportFacade().UpdateCurReqForNew(SessionHelper.Current.SelectedBranchID);
                    }
                }
                else
                {
                    BasePage.ShowAlertMessage("No valid records found to import.");
                }
            }
            else
            {
                BasePage.ShowAlertMessage(errorMsg);
            }
            // The parsed salary list is released and a full garbage collection is forced, so the
            // memory used by a large sheet is reclaimed before the response ends.
            salaryDetails = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
    #endregion "Functions"
}
