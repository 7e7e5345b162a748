/*
 * Supports a salary import page by reading a sheet of an uploaded Excel workbook into a DataTable,
 * checking values and building error records, then passing salary records on for import.
 * CreateError's column numbering depends on the salary bulk import radio button. ImportSalary
 * reports the outcome as an alert and then clears the import records kept in ViewState.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using Excel;
using System.Collections.Generic;
using Jalsano.TDS.BusinessObjects;

public partial class Customization_Import_F005 : BasePage
{
    #region Methods

    #region "Excel to DataTable"
    /// <summary>
    /// Loads the whole workbook with the binary reader in loose mode and returns the sheet at
    /// zero-based index workSheetNo, or null when there are no sheets or the index is past the last
    /// one; for example, a two-sheet file with index 2 gives null.
    /// </summary>
    public DataTable ConvertToDataTable(string filePath, int workSheetNo)
    {
        DataSet result;
        using (FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.Read))
        {
            IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream, Excel.ReadOption.Loose);
            result = excelReader.AsDataSet();
            excelReader.IsFirstRowAsColumnNames = true;
            excelReader.Close();
            excelReader.Dispose();
        }

        if (result.Tables.Count == 0)
        {
            return null;
        }

        if (result.Tables.Count <= workSheetNo)
        {
            return null;
        }
        return result.Tables[workSheetNo];
    }
    #endregion

    #region "Bank Branch Bulk Import"
    /// <summary>
    /// Returns true only when the trimmed text parses as an unsigned 64-bit value above zero, so "
    /// 42 " passes, while "0", "-5" and "4.2" fail.
    /// </summary>
    private bool ValidateNumber(string numberToCheck)
    {
        ulong valueToCheck = 0;

        if (ulong.TryParse(numberToCheck.Trim(), out valueToCheck))
        {
            if (valueToCheck > 0)
            {
                return true;
            }

            return false;
        }
        else
        {
            return false;
        }
    }

    private Jalsano.TDS.BusinessObjects.ErrorList CreateError(int rowID, int columnID, string columnName, string description)
    {
        Jalsano.TDS.BusinessObjects.ErrorList errorList = new Jalsano.TDS.BusinessObjects.ErrorList();

        if (rdbSalaryBulkImport.Checked)
        {
            // In salary bulk import mode, indexes below 94 are shifted up by one and the rest are
            // kept, so 10 is reported as 11 and 94 stays 94.
            if (columnID < 94)
            {
                errorList.ColumnID = columnID + 1;
            }
            else
            {
                errorList.ColumnID = columnID;
            }
        }
        else
        {
            errorList.ColumnID = columnID;
        }
        errorList.RowNo = rowID;
        errorList.ColName = columnName;
        errorList.Description = description;

        return errorList;
    }

    #endregion


    #region "Salary Import"

    private void ImportSalary(List<ImportExportSalary> salaryDetails)
    {
        // A false result from ImportSalaryDetails is shown as success and a true result as an
        // error.
        if (!ImportSalaryDetails(salaryDetails, false))
        {
            BasePage.ShowAlertMessage("Data imported successfully.");
        }
        else
        {
            BasePage.ShowAlertMessage("Error occurred during importing.");
        }
        // Runs on both outcomes, so the stored import records are dropped even after a failed
        // import.
        this.ViewState["importRecords"] = null;
    }

    #endregion "Salary Import"
    #endregion
}
