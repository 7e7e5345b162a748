/*
 * Reads an uploaded salary workbook into a DataTable and walks its data rows, turning each row
 * into an employee record and a salary record while checking every cell and the arithmetic between
 * cells. Branches, existing employees, states and salary sections are loaded once before the loop
 * and shared by all rows. Every failed check adds an entry, carrying a row number, column and
 * message, to one error list that spans the whole file. A row's record is kept only while no error
 * flag has been raised. After the loop, any error sends the list to GenerateErrorFile and fails
 * the import. Otherwise the kept records are checked against each other by
 * ValidateDuplicateRecords before the method reports success.
 */
using System;
using System.Data;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessObjects;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Globalization;
using Excel;
using Jalsano.Framework.Utils;
using Jalsano.Framework;
using System.Linq;

public partial class Customization_Import_F005 : BasePage
{
     /// <summary>
     /// Returns true only when all of these hold: the file loads, at least one row is read, no cell
     /// or cross-cell check fails and ValidateDuplicateRecords finds nothing. In that case
     /// salaryDetails holds one ImportExportSalary per row and errorMessage is empty. On any
     /// failure it returns false with a short errorMessage, and salaryDetails may still hold rows
     /// built before the first error. Cell errors never stop the scan, so one upload reports every
     /// bad cell at once.
     /// </summary>
     private bool ImportSalaryDetails(string filepath, out List<ImportExportSalary> salaryDetails, out string errorMessage)
    {
        // Assigned before anything else so the out parameter is already set when the method
        // returns early with "Invalid file.".
        salaryDetails = new List<ImportExportSalary>();
        // Collects failures from every row. At the end, its count alone decides whether the import
        // fails, so an entry added without setting isError still blocks the import.
        List<ErrorList> errors = new List<ErrorList>();

        // en-GB with user overrides, used only to parse the superannuation contribution dates, so
        // text such as 01/04/2019 there is read day first as 1 April 2019. The employment dates go
        // through Convert.ToDateTime and so follow the thread's current culture instead.
        System.IFormatProvider provider = new System.Globalization.CultureInfo("en-GB", true);
        string errorText = string.Empty;
        string val1 = string.Empty;
        string val2 = string.Empty;
        string val3 = string.Empty;
        string val = string.Empty;
        int branchCode;
        int stateID;
        decimal amountInCell;
        // Index of the first data row. Rows 0 to 2 are not read as data, and row 1 is also read as
        // a header by the two layout tests below.
        int i = 3;
        // Added to the table index to give the row number shown in each error, so table row 3 is
        // reported as row 4.
        int no = 1;
        // Declared once for the whole import and set by the checks that reject a cell. A row is
        // added to salaryDetails only while it is still false.
        bool isError = false;

        // The empty table made here is always replaced, either by the converter's result or by
        // null.
        DataTable dtSalaryDetail = new DataTable("salaryDetails");
        try
        {
            // Any exception thrown while reading the workbook is swallowed and turned into null,
            // which the next check reports as an invalid file.
            dtSalaryDetail = ConvertToDataTable(filepath, 1);
        }
        catch (Exception)
        {
            dtSalaryDetail = null;
        }
        if (dtSalaryDetail == null)
        {
            errorMessage = "Invalid file.";
            return false;
        }

        #region Get BranchCode

        // Builds a comma-separated list of every valid branch code in Column1, from row 3 to the
        // last row of the table. It keeps a trailing comma and any duplicates: codes 101, 102, 101
        // give "101,102,101,". This scan runs past the first blank row that ends the main loop, so
        // codes on later rows are included as well.
        string branchCodes = "";
        for (int crow = 3; crow < dtSalaryDetail.Rows.Count; crow++)
        {
            val = dtSalaryDetail.Rows[crow]["Column1"].ToString();
            if (ValidateBranchCode(val, out branchCode))
            {
                branchCodes = branchCodes + branchCode + ",";
            }
        }
        // All four lookups below are loaded once, before the row loop, so each row's checks search
        // in-memory lists instead of making a query per row.
        List<CompanyBranch> branches = new CompanyFacade().GetCompanyBranchesDetail();
        // Existing employees for the collected branch codes. The reference-number, name, PAN and
        // serial-number matches further down all search this one list.
        List<Employee> employees = new DeducteeFacade().GetEmployeesDetail(0, branchCodes);

        // Maps state name to ID with the default case-sensitive comparer, so a State cell must
        // match a stored name exactly, letter case included. ToDictionary throws if two states
        // share a name.
        var states = new StateFacade().GetStates().ToDictionary(n => n.StateName, n => n.StateID);
        // Maps section name to ID for both the Section 10 triplets and the Chapter VIA triplets.
        // Lookups are exact and case-sensitive, and duplicate section names would make
        // ToDictionary throw.
        var salarySections = new SalaryDetailsFacade().GetSalarySections().ToDictionary(sec => sec.SectionName, sec => sec.SectionID);
        #endregion

        // In each row this is replaced either by a fresh Deduction or by the stored TDS details of
        // a matched employee.
        Deduction dedExisting = null;
        ImportExportSalary currentSalary = null;
        ImportEmployee currentEmployee = null;
        // panRef is a page field rather than a local, and it is cleared before any row is read.
        panRef = "";
        // Fetched once for all collected branches. It is passed unchanged to GetMaxPanReference
        // for every row whose PAN cell holds one of the three placeholder values.
        string nextPanRef = new DeducteeFacade().GetMaxBranchidsPanReference(branchCodes);
        // Reads rows until the table ends or until a row whose columns 0, 1 and 3 (branch code,
        // reference number and name) are all blank. Rows after the first such gap are never read,
        // even if they hold data.
        while (i < dtSalaryDetail.Rows.Count && (Convert.ToString(dtSalaryDetail.Rows[i][0]).Trim() != "" || Convert.ToString(dtSalaryDetail.Rows[i][1]).Trim() != "" || Convert.ToString(dtSalaryDetail.Rows[i][3]).Trim() != ""))
        {
            // Each row gets new objects, so no value in currentSalary or currentEmployee carries
            // over from the previous row.
            currentSalary = new ImportExportSalary();
            currentEmployee = new ImportEmployee();
            // RowNo keeps the raw table index, not the i + no number used in error messages.
            currentEmployee.RowNo = i;
            // -1 marks the employee as not matched to a stored deductee. Only a stored record that
            // passes the reference checks below overwrites it.
            currentEmployee.DeducteeID = -1;
            int iRemove = 0;

            // Column shift for the later part of the layout: row 1, column 95 reading "Tax
            // Deducted" gives -5, and anything else gives -1. Every cell from nominal column 93
            // onward is read at its nominal index plus this shift. With -5, Gross Total Income
            // (nominal 94) is read from column 89; with -1 it is read from column 93. The header
            // cell is the same for every row, so the shift never changes during one import.
            if (Convert.ToString(dtSalaryDetail.Rows[1][95].ToString()) == "Tax Deducted")
            {
                iRemove = -5;
            }
            else
            {
                iRemove = -1;
            }

            #region Emp Details

            //[Branch code]
            val = Convert.ToString(dtSalaryDetail.Rows[i][0]).Trim();
            // ValidateBranchCode parses the cell into branchCode. That same variable is read again
            // near the end of the row to set salaryDetail.BranchID.
            if (ValidateBranchCode(val, out branchCode))
            {
                currentEmployee.BranchID = Convert.ToInt32(branchCode);
            }
            else
            {
                isError = true;
                // Each error takes the reported row number, a column index, the column's display
                // name from SalaryDetailBulkColumnList and the message text.
                errors.Add(CreateError(i + no, 0, SalaryDetailBulkColumnList.ColumnNames[0], "Specify Valid Branch Code."));
            }

            //[Ref.No.]
            val = Convert.ToString(dtSalaryDetail.Rows[i][1]).Trim();
            // The reference number must pass ValidateNumber, whose message asks for a number above
            // zero. What happens next depends on whether the number already belongs to an employee
            // in the loaded list.
            if (ValidateNumber(val))
            {
                // The raw, untrimmed cell text is compared here while val itself is trimmed, so a
                // stored reference must equal the cell text exactly.
                if (employees.Any(emp => emp.ReferenceNumber == Convert.ToString(dtSalaryDetail.Rows[i][1])))
                {
                    #region Chk PAN with name
                    //chk name and pan details with input given
                    string chkRefNo = Convert.ToString((dtSalaryDetail.Rows[i][1]));
                    // This row's name and upper-cased PAN are compared with the name and PAN of
                    // the first stored employee carrying the same reference.
                    string chkDname = Convert.ToString(dtSalaryDetail.Rows[i][3]).Trim();
                    string chkDpan = Convert.ToString(dtSalaryDetail.Rows[i][4]).Trim().ToUpper();
                    // Takes the first match; the Any test above guarantees that at least one
                    // exists.
                    var nameex = employees.Where(emp => emp.ReferenceNumber == chkRefNo).Select(emp => emp.DeducteeName).First().ToString();// only first must be read bcz ref string will be unique
                    var panex = employees.Where(emp => emp.ReferenceNumber == chkRefNo).Select(emp => emp.PAN).First().ToString();
                    // Placeholder PANs (PANAPPLIED, PANINVALID, PANNOTAVBL): both name and PAN
                    // must equal the stored ones after trimming and upper-casing. A changed name
                    // is therefore never accepted under a placeholder PAN.
                    if (chkDpan.Trim().ToUpper() == "PANAPPLIED" || chkDpan.Trim().ToUpper() == "PANINVALID" || chkDpan.Trim().ToUpper() == "PANNOTAVBL")
                    {
                        if (chkDname.Trim().ToUpper() == nameex.Trim().ToUpper() && chkDpan.Trim().ToUpper() == panex.Trim().ToUpper())
                        {
                            //chk if the present row exisit in DB
                            if (employees.Any(emp => emp.ReferenceNumber == chkRefNo && emp.DeducteeName.Trim().ToUpper() == chkDname.ToUpper() && emp.PAN == chkDpan && emp.BranchID == currentEmployee.BranchID))
                            {
                                // Only a stored record in this same branch with matching
                                // reference, name and PAN supplies the deductee ID. A match that
                                // exists only in another branch leaves the -1 marker.
                                currentEmployee.DeducteeID = employees.Where(emp => emp.ReferenceNumber == chkRefNo && emp.DeducteeName.Trim().ToUpper() == chkDname.ToUpper() && emp.PAN == chkDpan && emp.BranchID == currentEmployee.BranchID).First().DeducteeID;
                            }
                            else
                            {
                                currentEmployee.DeducteeID = -1;
                            }
                            // The serial number is the reference number parsed as an integer. Near
                            // the end of the row it is used to find the employee whose stored TDS
                            // is added to TotalTDS.
                            currentEmployee.SerialNumber = Convert.ToInt32(val);
                            currentEmployee.ReferenceNumber = val.ToString();
                        }
                        else
                        {
                            // This rejection adds an error without setting isError. The import
                            // still fails, because the final decision looks at the error count.
                            errors.Add(CreateError(i + no, 1, SalaryDetailBulkColumnList.ColumnNames[1], "Specified Reference No doesn't match with given Name and PAN."));
                        }
                    } if (!(chkDpan.Trim().ToUpper() == "PANAPPLIED" || chkDpan.Trim().ToUpper() == "PANINVALID" || chkDpan.Trim().ToUpper() == "PANNOTAVBL"))
                    {
                        // Real PAN: the PAN must equal the stored one, but the name may differ.
                        // Names are compared with spaces removed, so "AB CD" and "ABCD" count as
                        // the same name and take the second branch. A truly different name with
                        // the same PAN takes this first branch and is still accepted.
                        if (chkDname.Trim().ToUpper().Replace(" ", "") != nameex.Trim().ToUpper().Replace(" ", "") && chkDpan.Trim().ToUpper() == panex.Trim().ToUpper())
                        {
                            if (employees.Any(emp => emp.ReferenceNumber == chkRefNo && emp.DeducteeName.Trim().ToUpper() == chkDname.ToUpper() && emp.PAN == chkDpan && emp.BranchID == currentEmployee.BranchID))
                            {
                                // Here the lookup that supplies the ID ignores the name and
                                // matches on reference, PAN and branch only.
                                currentEmployee.DeducteeID = employees.Where(emp => emp.ReferenceNumber == chkRefNo && emp.PAN == chkDpan && emp.BranchID == currentEmployee.BranchID).First().DeducteeID;
                            }
                            else
                            {
                                currentEmployee.DeducteeID = -1;
                            }
                            currentEmployee.SerialNumber = Convert.ToInt32(val);
                            currentEmployee.ReferenceNumber = val.ToString();
                        }
                        else if (chkDname.Trim().ToUpper().Replace(" ", "") == nameex.Trim().ToUpper().Replace(" ", "") && chkDpan.Trim().ToUpper() == panex.Trim().ToUpper())
                        {
                            // chk if exisiting records are avail
                            if (employees.Any(emp => emp.ReferenceNumber == chkRefNo && emp.DeducteeName.Trim().ToUpper() == chkDname.ToUpper() && emp.PAN == chkDpan && emp.BranchID == currentEmployee.BranchID))
                            {
                                // Same lookup as the first branch, except that spaces are removed
                                // from both names before they are compared.
                                currentEmployee.DeducteeID = employees.Where(emp => emp.ReferenceNumber == chkRefNo && emp.DeducteeName.Trim().ToUpper().Replace(" ", "") == chkDname.ToUpper().Replace(" ", "") && emp.PAN == chkDpan && emp.BranchID == currentEmployee.BranchID).First().DeducteeID;
                            }
                            else
                            {
                                currentEmployee.DeducteeID = -1;
                            }
                            currentEmployee.SerialNumber = Convert.ToInt32(val);
                            currentEmployee.ReferenceNumber = val.ToString();
                        }
                        else
                        {
                            // A real PAN that differs from the stored PAN is rejected, whatever
                            // the name.
                            errors.Add(CreateError(i + no, 1, SalaryDetailBulkColumnList.ColumnNames[1], "Specified Reference No doesn't match with given Name and PAN."));
                        }
                    }
                    #endregion
                }
                else
                {

                    // New reference number: the row is rejected if an employee with the same
                    // trimmed, case-insensitive name and PAN already exists in this branch under
                    // some other reference.
                    if (employees.Any(emp => emp.DeducteeName.Trim().ToUpper() == Convert.ToString(dtSalaryDetail.Rows[i][3]).Trim().ToUpper() && emp.PAN.Trim().ToUpper() == Convert.ToString(dtSalaryDetail.Rows[i][4]).Trim().ToUpper() && emp.BranchID == currentEmployee.BranchID))
                    {
                        errors.Add(CreateError(i + no, 3, SalaryDetailBulkColumnList.ColumnNames[3], "Specified Employee with given Name, PAN and Branch Code exists Already."));
                    }
                    else
                    {
                        // On the new-reference path, the serial number is set only when no such
                        // existing employee was found.
                        currentEmployee.SerialNumber = Convert.ToInt32(val);
                    }
                }
                // ReferenceNumber is set for every row whose reference passed ValidateNumber,
                // including rows rejected by the matching checks above.
                currentEmployee.ReferenceNumber = val.ToString();

            }
            else
            {
                isError = true;
                errors.Add(CreateError(i + no, 1, SalaryDetailBulkColumnList.ColumnNames[1], "Specify only numbers and must be greater than 0."));
            }

            //[Salutation]
            val = Convert.ToString(dtSalaryDetail.Rows[i][2]).Trim();
            {
                // Salutation is optional and kept as typed. A blank cell becomes an empty string
                // rather than null.
                if (val.Length > 0)
                {
                    currentEmployee.TitleExport = val;
                }
                else
                {
                    currentEmployee.TitleExport = "";
                }
            }


            //[Employee Name]
            val = Convert.ToString(dtSalaryDetail.Rows[i][3]).Trim();
            // ValidateLength limits the name to 75 characters and supplies its own message. The
            // length test and the delimiter test are separate, so one name can raise two errors.
            if (!ValidateLength(val, 75, true, out errorText))
            {
                isError = true;
                errors.Add(CreateError(i + no, 3, SalaryDetailBulkColumnList.ColumnNames[3], errorText));
            }
            // ValidateDelimiter decides whether the name is stored. The address checks below
            // report the same test as "Character '^' not allowed".
            if (ValidateDelimiter(val))
            {
                currentEmployee.DeducteeName = val;
            }
            else
            {
                isError = true;
                errors.Add(CreateError(i + no, 3, SalaryDetailBulkColumnList.ColumnNames[3], "Specify valid Name."));
            }

            //[PAN No]
            val = Convert.ToString(dtSalaryDetail.Rows[i][4]).Trim().ToUpper();

            // Placeholder PANs are stored as given and receive a PAN reference. A real PAN must
            // pass ValidatePAN, which returns an empty string when the PAN is valid and an error
            // message otherwise; that message is reported as is.
            if (val == "PANAPPLIED" || val == "PANINVALID" || val == "PANNOTAVBL")
            {
                currentEmployee.PAN = val;
                // Every placeholder row calls GetMaxPanReference with the same nextPanRef value
                // fetched before the loop.
                currentEmployee.PANReference = GetMaxPanReference(nextPanRef);
            }
            else
            {
                val1 = ValidatePAN(val);
                if (val1.Length == 0)
                {
                    currentEmployee.PAN = val;
                    currentEmployee.PANReference = "";
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 4, SalaryDetailBulkColumnList.ColumnNames[4], val1));
                }
            }

            //[Designation]
            val = Convert.ToString(dtSalaryDetail.Rows[i][5]).Trim();
            // Designation is limited to 20 characters and must pass ValidateAlphaNumeric. As with
            // the name, the two failures are reported separately.
            if (!ValidateLength(val, 20, false, out errorText))
            {
                isError = true;
                errors.Add(CreateError(i + no, 5, SalaryDetailBulkColumnList.ColumnNames[5], errorText));
            }
            if (ValidateAlphaNumeric(val))
            {
                currentEmployee.Designation = val;
            }
            else
            {
                isError = true;
                errors.Add(CreateError(i + no, 5, SalaryDetailBulkColumnList.ColumnNames[5], "Specify valid Designation"));
            }

            //[Gender]
            val = Convert.ToString(dtSalaryDetail.Rows[i][6]).Trim();
            {
                // A blank gender sets Gender.Male through the typed property. Any text is handed
                // to GenderExport as typed, with no check here.
                if (val.Length > 0)
                {
                    currentEmployee.GenderExport = val;
                }
                else
                {
                    currentEmployee.Gender = Gender.Male;
                }
            }

            //[Senior Citizen]
            int finyear = Convert.ToInt32(SessionHelper.Current.FinYear);
            // finyear is compared as a plain number, so FinYear 2010 rejects "Very Senior Citizen"
            // and 2011 accepts it. Any other text is passed to SeniorCitizenExport unchecked, and
            // a blank cell sets SeniorCitizen to 0.
            val = Convert.ToString(dtSalaryDetail.Rows[i][7]).Trim();
            {
                if (val.Length > 0)
                {
                    if (finyear < 2011 & val == "Very Senior Citizen")
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 8, SalaryDetailBulkColumnList.ColumnNames[7], "Very Senior Citizen Option is Not Applicable for this Fin Year"));
                    }
                    else
                    {
                        currentEmployee.SeniorCitizenExport = val;
                    }
                }
                else
                {
                    currentEmployee.SeniorCitizen = 0;
                }
            }

            //[Employment From]
            val = dtSalaryDetail.Rows[i][8].ToString();
            // A cell that arrives as a double is taken as an OLE Automation date and turned into
            // dd/MM/yyyy text, so typed dates and date-formatted cells go through the same
            // validation: 43556 becomes "01/04/2019". Other cells are used as trimmed text.
            if (dtSalaryDetail.Rows[i][8].GetType().ToString().ToUpper() == "SYSTEM.DOUBLE")
            {
                val = DateTime.FromOADate(Common.ConvertToDouble(val)).ToString("dd/MM/yyyy");
            }
            else
            {
                val = Convert.ToString(dtSalaryDetail.Rows[i][8]).Trim();
            }
            // Employment From is required, and a blank cell gets its own "Specify date" error.
            if (val.Length > 0)
            {
                if (ValidateDate(val))
                {
                    // Convert.ToDateTime parses with the thread's current culture, after
                    // ValidateDate has accepted the text.
                    currentEmployee.EmploymentFrom = Convert.ToDateTime(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 8, SalaryDetailBulkColumnList.ColumnNames[8], "Specify valid date"));
                }
            }
            else
            {
                isError = true;
                errors.Add(CreateError(i + no, 8, SalaryDetailBulkColumnList.ColumnNames[8], "Specify date"));
            }

            //[Employment To]
            val = dtSalaryDetail.Rows[i][9].ToString();
            // Same double-to-text date conversion as Employment From, applied to column 9.
            if (dtSalaryDetail.Rows[i][9].GetType().ToString().ToUpper() == "SYSTEM.DOUBLE")
            {
                val = DateTime.FromOADate(Common.ConvertToDouble(val)).ToString("dd/MM/yyyy");
            }
            else
            {
                val = Convert.ToString(dtSalaryDetail.Rows[i][9]).Trim();
            }
            if (val.Length > 0)
            {
                if (ValidateDate(val))
                {
                    // Three checks run in order: the text is a valid date, the date lies inside
                    // the financial year (as the message below states), then the from/to order
                    // check, whose message asks for To after From. The last check compares against
                    // EmploymentFrom as already stored on the employee.
                    if (ValidateDate(val, true))
                    {
                        if (ValidateDate(currentEmployee.EmploymentFrom.ToString(), val))
                        {
                            currentEmployee.EmploymentTo = Convert.ToDateTime(val);
                        }
                        else
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, 9, SalaryDetailBulkColumnList.ColumnNames[9], "To date should be greater than from date"));
                        }
                    }
                    else
                    {
                        isError = true;
                        // The range in the message is built from hdnFinYear: "2019" gives
                        // 01/04/2019 to 31/03/2020.
                        errors.Add(CreateError(i + no, 9, SalaryDetailBulkColumnList.ColumnNames[9], "To date should be in current Financial Year i.e 01/04/" + hdnFinYear.Value + " to 31/03/" + Convert.ToString(Common.ConvertToInt(hdnFinYear.Value) + 1)));
                    }
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 9, SalaryDetailBulkColumnList.ColumnNames[9], "Specify valid date"));
                }
            }
            else
            {
                isError = true;
                errors.Add(CreateError(i + no, 9, SalaryDetailBulkColumnList.ColumnNames[9], "Specify date"));
            }

            //[Address]-Doorno
            val = Convert.ToString(dtSalaryDetail.Rows[i][10]).Trim();
            // Each of the five address lines (columns 10 to 14) is optional, and a blank cell
            // stores "". A filled cell must pass ValidateLength(val, "Address") and then
            // ValidateDelimiter. The length messages below all state 25 characters.
            if (val.Length > 0)
            {
                if (ValidateLength(val, "Address"))
                {
                    if (ValidateDelimiter(val))
                    {
                        currentEmployee.Address1 = val;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 10, SalaryDetailBulkColumnList.ColumnNames[10], "Character '^' not allowed."));
                    }
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 10, SalaryDetailBulkColumnList.ColumnNames[10], "Flat/DoorNo. should be of 25 characters."));
                }
            }
            else
            {
                currentEmployee.Address1 = "";
            }

            //[Address]-Building name
            val = Convert.ToString(dtSalaryDetail.Rows[i][11]).Trim();
            // Building name follows the same rules as the door-number line and is stored in
            // Address2.
            if (val.Length > 0)
            {
                if (ValidateLength(val, "Address"))
                {
                    if (ValidateDelimiter(val))
                    {
                        currentEmployee.Address2 = val;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 11, SalaryDetailBulkColumnList.ColumnNames[11], "Character '^' not allowed."));
                    }
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 11, SalaryDetailBulkColumnList.ColumnNames[11], "Name of building should be of 25 characters."));
                }
            }
            else
            {
                currentEmployee.Address2 = "";
            }

            //[Address]-Street Road No
            val = Convert.ToString(dtSalaryDetail.Rows[i][12]).Trim();
            // Street or road follows the same rules and is stored in Address3.
            if (val.Length > 0)
            {
                if (ValidateLength(val, "Address"))
                {
                    if (ValidateDelimiter(val))
                    {
                        currentEmployee.Address3 = val;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 12, SalaryDetailBulkColumnList.ColumnNames[12], "Character '^' not allowed."));
                    }
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 12, SalaryDetailBulkColumnList.ColumnNames[12], "Street Road Name should be of 25 characters."));
                }
            }
            else
            {
                currentEmployee.Address3 = "";
            }

            //[Address]-Area
            val = Convert.ToString(dtSalaryDetail.Rows[i][13]).Trim();
            // Area follows the same rules and is stored in Address4.
            if (val.Length > 0)
            {
                if (ValidateLength(val, "Address"))
                {
                    if (ValidateDelimiter(val))
                    {
                        currentEmployee.Address4 = val;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 13, SalaryDetailBulkColumnList.ColumnNames[13], "Character '^' not allowed."));
                    }
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 13, SalaryDetailBulkColumnList.ColumnNames[13], "Area should be of 25 characters."));
                }
            }
            else
            {
                currentEmployee.Address4 = "";
            }

            //[Address]-City\Town
            val = Convert.ToString(dtSalaryDetail.Rows[i][14]).Trim();
            // City or town follows the same rules and is stored in Address5.
            if (val.Length > 0)
            {
                if (ValidateLength(val, "Address"))
                {
                    if (ValidateDelimiter(val))
                    {
                        currentEmployee.Address5 = val;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 14, SalaryDetailBulkColumnList.ColumnNames[14], "Character '^' not allowed."));
                    }
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 14, SalaryDetailBulkColumnList.ColumnNames[14], "City should be of 25 characters."));
                }
            }
            else
            {
                currentEmployee.Address5 = "";
            }

            //[State]
            val = Convert.ToString(dtSalaryDetail.Rows[i][15]).Trim();
            // State is required and must be a key of the states dictionary exactly as typed.
            // StateName is stored even when the lookup fails, but StateID is then not assigned.
            if (val.Length > 0)
            {
                currentEmployee.StateName = val;
                if (states.TryGetValue(currentEmployee.StateName, out stateID))
                {
                    currentEmployee.StateID = stateID;
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 15, SalaryDetailBulkColumnList.ColumnNames[15], "Specify State from list"));
                }
            }
            else
            {
                isError = true;
                errors.Add(CreateError(i + no, 15, SalaryDetailBulkColumnList.ColumnNames[15], "Specify State from list"));
            }

            //[PIN Code]
            val = Convert.ToString(dtSalaryDetail.Rows[i][16]).Trim();
            // PIN code is optional. A filled cell must be numeric, pass ValidateLength with a
            // limit of 7 and then be exactly 6 characters long. "56001" gets past the first two
            // steps and fails the last with "Pincode should have 6 digits".
            if (val.Length > 0)
            {
                if (ValidateNumber(val))
                {
                    if (ValidateLength(val, 7, false, out errorText))
                    {
                        // The exact-length test is the only check here that rejects short values.
                        if (val.Length == 6)
                        {
                            currentEmployee.PinCode = val;
                        }
                        else
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, 16, SalaryDetailBulkColumnList.ColumnNames[16], "Pincode should have 6 digits"));
                        }
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 16, SalaryDetailBulkColumnList.ColumnNames[16], "Specify Only Numbers"));
                    }
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 16, SalaryDetailBulkColumnList.ColumnNames[16], "Specify Valid Pincode."));
                }
            }
            else
            {
                currentEmployee.PinCode = "";
            }

            //[Phone Number]
            val = Convert.ToString(dtSalaryDetail.Rows[i][17]).Trim();
            // Phone is optional. A filled value must pass ValidatePhoneNumber and an 11-character
            // ValidateLength limit, whose own message is reported.
            if (val.Length > 0)
            {
                if (ValidatePhoneNumber(val))
                {
                    if (ValidateLength(val, 11, false, out errorText))
                    {
                        currentEmployee.PhoneNumber = val;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 17, SalaryDetailBulkColumnList.ColumnNames[17], errorText));
                    }
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 17, SalaryDetailBulkColumnList.ColumnNames[17], "Specify Only Numbers"));
                }

            }
            else
            {
                currentEmployee.PhoneNumber = "";
            }

            //[Email ID]
            val = Convert.ToString(dtSalaryDetail.Rows[i][18]).Trim();
            // Email is optional and is checked only by ValidateEmail.
            if (val.Length > 0)
            {
                if (ValidateEmail(val))
                {
                    currentEmployee.EmailAddress = val;
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 18, SalaryDetailBulkColumnList.ColumnNames[18], "Specify Valid Email"));
                }

            }
            else
            {
                currentEmployee.EmailAddress = "";
            }

            //[EMPLOYEE DETAILS]
            currentSalary.employee = currentEmployee;

            // All amounts from here on go into one SalaryDetails per row. CreditUS87A starts at 0
            // and is set again by the rebate check for financial years after 2012.
            SalaryDetails salaryDetail = new SalaryDetails();
            salaryDetail.CreditUS87A = 0;

            //[Basic Salary]
            val = Convert.ToString(dtSalaryDetail.Rows[i][19]).Trim();
            // This pattern is used for most amount columns. An empty cell is parsed as "0". A
            // value that does not parse, or parses above zero, goes to ValidateDecimalNumber; a
            // value that parses to zero or less is stored as 0 with no error. So "abc" is
            // rejected, "25000" is stored, and "-500" silently becomes 0.
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.BasicSalary = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 19, SalaryDetailBulkColumnList.ColumnNames[19], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.BasicSalary = 0;
            }

            //[Taxable Allowance]
            val = Convert.ToString(dtSalaryDetail.Rows[i][20]).Trim();
            // Taxable Allowance follows the same amount pattern and is one of the three parts that
            // Gross Income must add up from.
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.TaxableAllowance = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 20, SalaryDetailBulkColumnList.ColumnNames[20], "Specify Valid Amount"));
                }

            }
            else
            {
                salaryDetail.TaxableAllowance = 0;
            }

            //[Taxable Perquisites]
            val = Convert.ToString(dtSalaryDetail.Rows[i][21]).Trim();
            // Taxable Perquisites must later equal the sum of seven perquisite columns, from Value
            // of perquisites through Excess interest credited.
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.TaxablePerquisites = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 21, SalaryDetailBulkColumnList.ColumnNames[21], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.TaxablePerquisites = 0;
            }

            //[Section 10]

            int salarySectionCode = 0;

            int j = 0;
            int section = 22;
            double amount = 0;
            string remarks = string.Empty;
            // The list is attached before it is filled, so entries added inside the loop are
            // already part of salaryDetail.
            List<Section10Details> section10Details = new List<Section10Details>();
            salaryDetail.Section10Details = section10Details;
            // Section 10 exemptions occupy 20 triplets of section name, amount and remarks,
            // starting at column 22. section advances by 3 on each pass, so the last triplet is
            // columns 79 to 81, just before Gross Income at column 82. These columns are not
            // shifted by iRemove.
            for (j = 0; j < 20; j++)
            {
                val = Convert.ToString(dtSalaryDetail.Rows[i][section]).Trim();
                // An amount that is not a number is taken as -1, which the amount check below reports.
                amount = (dtSalaryDetail.Rows[i][section + 1]).ToString().Trim() == "" ? 0 : (double.TryParse(dtSalaryDetail.Rows[i][section + 1].ToString(), out amount) ? amount : -1);
                remarks = Convert.ToString(dtSalaryDetail.Rows[i][section + 2]).Trim();
                // A triplet whose amount is blank or zero is skipped entirely, even if its section
                // or remarks are filled.
                if (amount != 0)
                {
                    // With a nonzero amount, a blank section name becomes "10OTHERS". amount is a
                    // double, so its text is never empty and this replacement happens for every
                    // blank name.
                    if (val.Trim() == "" || val.Trim() == string.Empty)
                        if (amount.ToString().Trim() != "")
                            val = "10OTHERS";
                    if (val.Length > 0)
                    {
                        if (amount.ToString().Length > 0)
                        {
                            Section10Details section10Detail = new Section10Details();
                            // The name must be a key of salarySections. On a miss the entry gets
                            // no section, but it is still added to the list below.
                            if (salarySections.TryGetValue(val, out salarySectionCode))
                            {
                                section10Detail.SalarySectionName = val;
                                section10Detail.SalarySectionID = salarySectionCode;
                            }
                            else
                            {
                                isError = true;
                                errors.Add(CreateError(i + no, section + 1, "Section 10 Section " + j.ToString(), "Select valid section"));
                            }

                            // An unparsed cell arrives here as -1 and is rejected whichever way
                            // ValidateDecimalNumber answers, because either the check fails or the
                            // amount is not above zero.
                            if (ValidateDecimalNumber(amount.ToString()))
                            {
                                // The amount must be above zero and its text at most 10
                                // characters: 1234567.5 (9 characters) passes, while 12345678.905
                                // (12 characters) fails.
                                if (amount <= 0 || amount.ToString().Length > 10)
                                {
                                    isError = true;
                                    errors.Add(CreateError(i + no, section + 2, "Section 10 Amount " + Common.ConvertToInt(j+1) , "Specify Valid Amount"));
                                }
                                else
                                {
                                    section10Detail.Amount = Convert.ToDouble(amount);
                                }
                            }
                            else
                            {
                                isError = true;
                                errors.Add(CreateError(i + no, section + 2, "Section 10 Amount " + (j + 1).ToString(), "Specify Valid Amount"));
                            }

                            // Remarks are required for every triplet with an amount and are
                            // limited to 255 characters. On either failure Remarks is set to null.
                            if (remarks.Length > 0)
                            {
                                if (!ValidateLength(remarks, 255, true, out errorText))
                                {
                                    isError = true;
                                    errors.Add(CreateError(i + no, section + 3, "Section 10 Remarks " + j.ToString() + 2, "Section 10 Remarks cannot be more than 255 characters length"));
                                    section10Detail.Remarks = null;
                                }
                                else
                                {
                                    section10Detail.Remarks = remarks;
                                }
                            }
                            else
                            {
                                isError = true;
                                errors.Add(CreateError(i + no, j + 3, "Section 10 Remarks " + j.ToString() + 2, "Remarks cannot be blank"));
                                section10Detail.Remarks = null;
                            }

                            // The entry is added even when its section, amount or remarks failed.
                            // The row's errors then keep the import from succeeding.
                            salaryDetail.Section10Details.Add(section10Detail);
                        }
                        else if (val.Trim() == "" || val.Trim() == string.Empty)
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, j + 1, "Section 10 Section " + j.ToString(), "Section cannot be blank"));
                        }
                        else if (amount.ToString().Trim() == "" || amount.ToString().Trim() == string.Empty)
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, j + 2, "Section 10 Amount " + j.ToString() + 1, "Amount cannot be blank"));
                        }
                        else if (remarks.ToString().Trim() == "" || remarks.ToString().Trim() == string.Empty)
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, j + 3, "Section 10 Remarks " + j.ToString() + 2, "Remarks cannot be blank"));
                        }
                    }
                    else if (remarks.Trim().Length > 0)
                    {
                        if (val.Trim() == "" || val.Trim() == string.Empty)
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, j + 1, "Section 10 Section " + j.ToString(), "Section cannot be blank"));
                        }
                        else if (amount.ToString().Trim() == "" || amount.ToString().Trim() == string.Empty)
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, j + 2, "Section 10 Amount " + j.ToString() + 1, "Amount cannot be blank"));
                        }
                    }
                }
                section = section + 3;
            }

            //[Gross Income]
            val = Convert.ToString(dtSalaryDetail.Rows[i][82]).Trim();
            // Gross Income (column 82) uses the usual amount pattern and is later checked against
            // Basic Salary + Taxable Allowance + Taxable Perquisites.
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.GrossSalary = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 82, SalaryDetailBulkColumnList.ColumnNames[82], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.GrossSalary = 0;
            }

            // Section 16 entries are built from columns 83 to 85. A cell creates an entry only
            // when it does not parse or parses above zero, and the entries' amounts must add up to
            // column 86.
            List<Section16Details> section16Details = new List<Section16Details>();
            salaryDetail.Section16Details = section16Details;

            //[Standard Deduction]
            val = Convert.ToString(dtSalaryDetail.Rows[i][83]).Trim();
            // Standard Deduction caps by FinYear: 2018 allows up to 40000, 2019 and later allow up
            // to 50000, and any positive amount before 2018 is rejected. FinYear 2019 with 45000
            // passes, while FinYear 2018 with 45000 fails.
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                Section16Details section16 = new Section16Details();
                if (ValidateDecimalNumber(val))
                {
                    if (Convert.ToInt32(SessionHelper.Current.FinYear) == 2018 && Common.ConvertToDouble(val) > 40000)
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 83, SalaryDetailBulkColumnList.ColumnNames[83], "'Standard Deduction' cannot be more than Rs. 40000"));
                    }

                    // This test is a separate if from the 2018 test above, so for each year at
                    // most one of the three messages is raised.
                    if (Convert.ToInt32(SessionHelper.Current.FinYear) >= 2019 && Common.ConvertToDouble(val) > 50000)
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 83, SalaryDetailBulkColumnList.ColumnNames[83], "'Standard Deduction' cannot be more than Rs. 50000"));
                    }
                    else if (Convert.ToInt32(SessionHelper.Current.FinYear) < 2018 && Common.ConvertToDouble(val) > 0)
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 83, SalaryDetailBulkColumnList.ColumnNames[83], "'Standard Deduction' is applicable from FY 2018-19"));
                    }

                    // Tagged with section ID 24. The entry is added even when a cap check failed,
                    // so the Section 16 total still includes the rejected amount.
                    section16.SalarySectionID = 24;
                    section16.Amount = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 83, SalaryDetailBulkColumnList.ColumnNames[83], "Specify Valid Amount"));
                }
                salaryDetail.Section16Details.Add(section16);
            }

            //[Entertainment allowance]
            val = Convert.ToString(dtSalaryDetail.Rows[i][84]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                Section16Details section16 = new Section16Details();
                if (ValidateDecimalNumber(val))
                {
                    // Entertainment allowance becomes a Section 16 entry with section ID 1, under
                    // the same amount rules.
                    section16.SalarySectionID = 1;
                    section16.Amount = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 84, SalaryDetailBulkColumnList.ColumnNames[84], "Specify Valid Amount"));
                }
                salaryDetail.Section16Details.Add(section16);
            }

            // Column 85 becomes a Section 16 entry with section ID 2, under the same amount rules.
            val = Convert.ToString(dtSalaryDetail.Rows[i][85]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                Section16Details section16 = new Section16Details();
                if (ValidateDecimalNumber(val))
                {
                    section16.SalarySectionID = 2;
                    section16.Amount = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 85, SalaryDetailBulkColumnList.ColumnNames[85], "Specify Valid Amount"));
                }
                salaryDetail.Section16Details.Add(section16);
            }

            //[Deduction under 16]
            val = Convert.ToString(dtSalaryDetail.Rows[i][86]).Trim();
            // Deduction under Section 16 (column 86) is the declared total, and the Section 16
            // entries must match it exactly.
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {

                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.DeductionUnderSection16 = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 86, SalaryDetailBulkColumnList.ColumnNames[86], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.DeductionUnderSection16 = 0;
            }

            //[INCOME FROM SALARY]
            val = Convert.ToString(dtSalaryDetail.Rows[i][87]).Trim();
            // Income from Salary must equal Gross Income minus the column 86 deduction, rounded to
            // 2 places: 408000 − 52500 needs 355500.
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.IncomeFromSalaries = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 87, SalaryDetailBulkColumnList.ColumnNames[87], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.IncomeFromSalaries = 0;
            }
            // A second layout test, on row 1, column 160. "Tax Deducted" there selects five
            // separate other-income columns, 88 to 92, which are not shifted. Anything else
            // selects a single Others column at 93 + iRemove. In the five-column layout, amounts
            // use ValidateDecimalNumber(val, true), and a blank cell stores 0.
            if (Convert.ToString(dtSalaryDetail.Rows[1][160].ToString()) == "Tax Deducted")
            {
                //[SALARY INCOME Section 89(1)]
                val = Convert.ToString(dtSalaryDetail.Rows[i][88]).Trim();
                if (val.Length > 0)
                {
                    // Previous-employment salary, house property, business, capital gains and
                    // other sources are summed into OtherIncome after the Chapter VIA triplets are
                    // read.
                    if (ValidateDecimalNumber(val, true))
                    {
                        salaryDetail.SalaryFromPrevEmployment = Convert.ToDouble(val);
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 88, SalaryDetailBulkColumnList.ColumnNames[88], "Specify Valid Amount"));
                    }

                }
                else
                {
                    salaryDetail.SalaryFromPrevEmployment = 0;
                }

                //[INCOME FROM HOUSE PROPERTY Section 89(1)]
                val = Convert.ToString(dtSalaryDetail.Rows[i][89]).Trim();
                if (val.Length > 0)
                {
                    if (ValidateDecimalNumber(val, true))
                    {
                        salaryDetail.IncomeFromHouseProperty = Convert.ToDouble(val);
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 89, SalaryDetailBulkColumnList.ColumnNames[89], "Specify Valid Amount"));
                    }
                }
                else
                {
                    salaryDetail.IncomeFromHouseProperty = 0;
                }

                //[INCOME FROM BUSINESS or fEES Section 89(1)]
                val = Convert.ToString(dtSalaryDetail.Rows[i][90]).Trim();
                if (val.Length > 0)
                {
                    if (ValidateDecimalNumber(val, true))
                    {
                        salaryDetail.IncomeFromBusiness = Convert.ToDouble(val);
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 90, SalaryDetailBulkColumnList.ColumnNames[90], "Specify Valid Amount"));
                    }
                }
                else
                {
                    salaryDetail.IncomeFromBusiness = 0;
                }

                //[CAPITAL GAINS Section 89(1)]
                val = Convert.ToString(dtSalaryDetail.Rows[i][91]).Trim();
                if (val.Length > 0)
                {
                    if (ValidateDecimalNumber(val, true))
                    {
                        salaryDetail.CapitalGains = Convert.ToDouble(val);
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 91, SalaryDetailBulkColumnList.ColumnNames[91], "Specify Valid Amount"));
                    }
                }
                else
                {
                    salaryDetail.CapitalGains = 0;
                }

                //[INCOME FROM OTHERSOURCE Section 89(1)]
                val = Convert.ToString(dtSalaryDetail.Rows[i][92]).Trim();
                if (val.Length > 0)
                {
                    if (ValidateDecimalNumber(val, true))
                    {
                        salaryDetail.IncomeFormOtherSources = Convert.ToDouble(val);
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 92, SalaryDetailBulkColumnList.ColumnNames[92], "Specify Valid Amount"));
                    }
                }
                else
                {
                    salaryDetail.IncomeFormOtherSources = 0;
                }
            }
            //[Others ]
            else
            {
                // Others: a positive value counts as income from other sources, while zero or a
                // negative value such as -150000 is stored as income from house property. Both
                // cases also set OtherIncome, and a blank cell sets only OtherIncome to 0.
                val = Convert.ToString(dtSalaryDetail.Rows[i][93 + iRemove]).Trim();
                if (val.Length > 0)
                {
                    if (ValidateDecimalNumber(val, true))
                    {
                        // The sign decides which field receives the value, and the Gross Total
                        // Income check later uses OtherIncome first.
                        if (Convert.ToDouble(val) > 0)
                        {
                            salaryDetail.OtherIncome = Convert.ToDouble(val);
                            salaryDetail.IncomeFormOtherSources = Convert.ToDouble(val);
                        }
                        else
                        {
                            salaryDetail.IncomeFromHouseProperty = Convert.ToDouble(val);
                            salaryDetail.OtherIncome = Convert.ToDouble(val);
                        }
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 93, SalaryDetailBulkColumnList.ColumnNames[93], "Specify Valid Amount"));
                    }
                }
                else
                {
                    salaryDetail.OtherIncome = 0;
                }
            }


            //[Gross Total Income]
            val = Convert.ToString(dtSalaryDetail.Rows[i][94 + iRemove]).Trim();
            // Gross Total Income is later compared with Income from Salary plus OtherIncome, or
            // plus house-property income when OtherIncome is 0, rounded to whole units.
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.GrossTotalIncome = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 94, SalaryDetailBulkColumnList.ColumnNames[94], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.GrossTotalIncome = 0;
            }

            //[Section 6A]
            List<ChapterVIADetails> chapterVIADetails = new List<ChapterVIADetails>();
            // Chapter VIA deductions come from six triplets of section name, gross amount and
            // deductible amount. They start at column 95 + iRemove and lie three columns apart, up
            // to 112 + iRemove.
            salaryDetail.ChapterVIADetails = chapterVIADetails;

            //[Section 1]
            val = Convert.ToString(dtSalaryDetail.Rows[i][95 + iRemove]).Trim();
            val1 = Convert.ToString(dtSalaryDetail.Rows[i][96 + iRemove]).Trim();
            val2 = Convert.ToString(dtSalaryDetail.Rows[i][97 + iRemove]).Trim();
            // Holds the gross amount of the last triplet whose section ID is 18 or 25, the IDs the
            // cap checks below pair with 80TTA and 80TTB. A later match replaces an earlier one
            // rather than adding to it. The value is added to OtherIncome only in the Tax Deducted
            // layout.
            double othIncAmt = 0;


            // A triplet is read only when its section name is filled, and then both amounts must
            // be filled too. A triplet with a blank name is skipped even if its amounts are
            // present.
            if (val.Length > 0)
            {
                if (val1.Length > 0 && val2.Length > 0)
                {
                    ChapterVIADetails chapterVIA = new ChapterVIADetails();
                    // On a failed lookup, TryGetValue sets salarySectionCode to 0, so a code from
                    // an earlier triplet cannot reach the 18/25 test below.
                    if (salarySections.TryGetValue(val, out salarySectionCode))
                    {
                        chapterVIA.SalarySectionName = val;
                        chapterVIA.SalarySectionID = salarySectionCode;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 95, SalaryDetailBulkColumnList.ColumnNames[95], "Select valid section"));
                    }
                    // val is read again from the gross-amount column, which val1 already holds.
                    val = Convert.ToString(dtSalaryDetail.Rows[i][96 + iRemove]).Trim();
                    if (val.Length > 0)
                    {
                        if (ValidateDecimalNumber(val))
                        {
                            // This test runs only after the gross amount has passed
                            // ValidateDecimalNumber, so only a valid gross amount reaches
                            // othIncAmt.
                            if (salarySectionCode == 18 || salarySectionCode == 25)
                            {
                                othIncAmt = Convert.ToDouble(val);
                            }
                            chapterVIA.GrossAmount = Convert.ToDouble(val);
                        }
                        else
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, 96, SalaryDetailBulkColumnList.ColumnNames[96], "Specify Valid Amount"));
                        }
                    }
                    else
                    {
                        chapterVIA.GrossAmount = 0;
                    }

                    val = Convert.ToString(dtSalaryDetail.Rows[i][97 + iRemove]).Trim();
                    if (val.Length > 0)
                    {
                        if (ValidateDecimalNumber(val))
                        {
                            chapterVIA.DeductibleAmount = Convert.ToDouble(val);
                        }
                        else
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, 97, SalaryDetailBulkColumnList.ColumnNames[97], "Specify Valid Amount"));
                        }
                    }
                    else
                    {
                        chapterVIA.DeductibleAmount = 0;
                    }
                    // QualifyingAmount always copies DeductibleAmount; the 80CCD(1B) check below
                    // reads it.
                    chapterVIA.QualifyingAmount = chapterVIA.DeductibleAmount;

                    // The entry is added even when its section lookup or an amount failed, and it
                    // still counts toward the totals and duplicate test below.
                    salaryDetail.ChapterVIADetails.Add(chapterVIA);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 95, "ChapterVAI particulars 1", "Details are not in proper format"));
                }
            }

            // Second triplet, at 98 to 100 + iRemove, under the same rules as the first.
            val = Convert.ToString(dtSalaryDetail.Rows[i][98 + iRemove]).Trim();
            val1 = Convert.ToString(dtSalaryDetail.Rows[i][99 + iRemove]).Trim();
            val2 = Convert.ToString(dtSalaryDetail.Rows[i][100 + iRemove]).Trim();

            //[Section 2]
            if (val.Length > 0)
            {
                // Both amount cells must be non-blank before the section is looked up; otherwise
                // one "not in proper format" error covers the triplet.
                if (val1.Length > 0 && val2.Length > 0)
                {
                    ChapterVIADetails chapterVIA = new ChapterVIADetails();

                    if (salarySections.TryGetValue(val, out salarySectionCode))
                    {
                        chapterVIA.SalarySectionName = val;
                        chapterVIA.SalarySectionID = salarySectionCode;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 98, SalaryDetailBulkColumnList.ColumnNames[98], "Select valid section"));
                    }

                    val = Convert.ToString(dtSalaryDetail.Rows[i][99 + iRemove]).Trim();
                    if (val.Length > 0)
                    {
                        if (ValidateDecimalNumber(val))
                        {
                            if (salarySectionCode == 18 || salarySectionCode == 25)
                            {
                                othIncAmt = Convert.ToDouble(val);
                            }
                            chapterVIA.GrossAmount = Convert.ToDouble(val);
                        }
                        else
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, 99, SalaryDetailBulkColumnList.ColumnNames[99], "Specify Valid Amount"));
                        }
                    }
                    else
                    {
                        chapterVIA.GrossAmount = 0;
                    }

                    val = Convert.ToString(dtSalaryDetail.Rows[i][100 + iRemove]).Trim();
                    if (val.Length > 0)
                    {
                        if (ValidateDecimalNumber(val))
                        {
                            chapterVIA.DeductibleAmount = Convert.ToDouble(val);
                        }
                        else
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, 100, SalaryDetailBulkColumnList.ColumnNames[100], "Specify Valid Amount"));
                        }
                    }
                    else
                    {
                        chapterVIA.DeductibleAmount = 0;
                    }
                    chapterVIA.QualifyingAmount = chapterVIA.DeductibleAmount;

                    salaryDetail.ChapterVIADetails.Add(chapterVIA);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 98, "ChapterVAI particulars 2", "Details are not in proper format"));
                }
            }

            //[Section 3]
            val = Convert.ToString(dtSalaryDetail.Rows[i][101 + iRemove]).Trim();
            // Third triplet, at 101 to 103 + iRemove.
            val1 = Convert.ToString(dtSalaryDetail.Rows[i][102 + iRemove]).Trim();
            val2 = Convert.ToString(dtSalaryDetail.Rows[i][103 + iRemove]).Trim();
            if (val.Length > 0)
            {
                if (val1.Length > 0 && val2.Length > 0)
                {
                    ChapterVIADetails chapterVIA = new ChapterVIADetails();

                    if (salarySections.TryGetValue(val, out salarySectionCode))
                    {
                        chapterVIA.SalarySectionName = val;
                        chapterVIA.SalarySectionID = salarySectionCode;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 101, SalaryDetailBulkColumnList.ColumnNames[101], "Select valid section"));
                    }

                    val = Convert.ToString(dtSalaryDetail.Rows[i][102 + iRemove]).Trim();
                    if (val.Length > 0)
                    {
                        if (ValidateDecimalNumber(val))
                        {
                            if (salarySectionCode == 18 || salarySectionCode == 25)
                            {
                                othIncAmt = Convert.ToDouble(val);
                            }
                            chapterVIA.GrossAmount = Convert.ToDouble(val);
                        }
                        else
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, 102, SalaryDetailBulkColumnList.ColumnNames[102], "Specify Valid Amount"));

                        }
                    }
                    else
                    {
                        chapterVIA.GrossAmount = 0;
                    }

                    val = Convert.ToString(dtSalaryDetail.Rows[i][103 + iRemove]).Trim();
                    if (val.Length > 0)
                    {
                        if (ValidateDecimalNumber(val))
                        {
                            chapterVIA.DeductibleAmount = Convert.ToDouble(val);
                        }
                        else
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, 103, SalaryDetailBulkColumnList.ColumnNames[103], "Specify Valid Amount"));
                        }
                    }
                    else
                    {
                        chapterVIA.DeductibleAmount = 0;
                    }
                    chapterVIA.QualifyingAmount = chapterVIA.DeductibleAmount;

                    salaryDetail.ChapterVIADetails.Add(chapterVIA);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 101, "ChapterVAI particulars 3", "Details are not in proper format"));
                }
            }

            //[Section 4]
            val = Convert.ToString(dtSalaryDetail.Rows[i][104 + iRemove]).Trim();
            // Fourth triplet, at 104 to 106 + iRemove.
            val1 = Convert.ToString(dtSalaryDetail.Rows[i][105 + iRemove]).Trim();
            val2 = Convert.ToString(dtSalaryDetail.Rows[i][106 + iRemove]).Trim();

            if (val.Length > 0)
            {
                if (val1.Length > 0 && val2.Length > 0)
                {
                    ChapterVIADetails chapterVIA = new ChapterVIADetails();
                    if (salarySections.TryGetValue(val, out salarySectionCode))
                    {
                        chapterVIA.SalarySectionName = val;
                        chapterVIA.SalarySectionID = salarySectionCode;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 104, SalaryDetailBulkColumnList.ColumnNames[104], "Select valid section"));
                    }

                    val = Convert.ToString(dtSalaryDetail.Rows[i][105 + iRemove]).Trim();
                    if (val.Length > 0)
                    {
                        if (ValidateDecimalNumber(val))
                        {
                            if (salarySectionCode == 18 || salarySectionCode == 25)
                            {
                                othIncAmt = Convert.ToDouble(val);
                            }
                            chapterVIA.GrossAmount = Convert.ToDouble(val);
                        }
                        else
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, 105, SalaryDetailBulkColumnList.ColumnNames[105], "Specify Valid Amount"));
                        }
                    }
                    else
                    {
                        chapterVIA.GrossAmount = 0;
                    }

                    val = Convert.ToString(dtSalaryDetail.Rows[i][106 + iRemove]).Trim();
                    if (val.Length > 0)
                    {
                        if (ValidateDecimalNumber(val))
                        {
                            chapterVIA.DeductibleAmount = Convert.ToDouble(val);
                        }
                        else
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, 106, SalaryDetailBulkColumnList.ColumnNames[106], "Specify Valid Amount"));
                        }
                    }
                    else
                    {
                        chapterVIA.DeductibleAmount = 0;
                    }
                    chapterVIA.QualifyingAmount = chapterVIA.DeductibleAmount;

                    salaryDetail.ChapterVIADetails.Add(chapterVIA);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 104, "ChapterVAI particulars 4", "Details are not in proper format"));
                }
            }

            //[Section 5]
            val = Convert.ToString(dtSalaryDetail.Rows[i][107 + iRemove]).Trim();
            // Fifth triplet, at 107 to 109 + iRemove.
            val1 = Convert.ToString(dtSalaryDetail.Rows[i][108 + iRemove]).Trim();
            val2 = Convert.ToString(dtSalaryDetail.Rows[i][109 + iRemove]).Trim();
            if (val.Length > 0)
            {
                if (val1.Length > 0 && val2.Length > 0)
                {
                    ChapterVIADetails chapterVIA = new ChapterVIADetails();
                    if (salarySections.TryGetValue(val, out salarySectionCode))
                    {
                        chapterVIA.SalarySectionName = val;
                        chapterVIA.SalarySectionID = salarySectionCode;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 107, SalaryDetailBulkColumnList.ColumnNames[107], "Select valid section"));
                    }

                    val = Convert.ToString(dtSalaryDetail.Rows[i][108 + iRemove]).Trim();
                    if (val.Length > 0)
                    {
                        if (ValidateDecimalNumber(val))
                        {
                            if (salarySectionCode == 18 || salarySectionCode == 25)
                            {
                                othIncAmt = Convert.ToDouble(val);
                            }
                            chapterVIA.GrossAmount = Convert.ToDouble(val);
                        }
                        else
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, 108, SalaryDetailBulkColumnList.ColumnNames[108], "Specify Valid Amount"));
                        }
                    }
                    else
                    {
                        chapterVIA.GrossAmount = 0;
                    }

                    val = Convert.ToString(dtSalaryDetail.Rows[i][109 + iRemove]).Trim();
                    if (val.Length > 0)
                    {
                        if (ValidateDecimalNumber(val))
                        {
                            chapterVIA.DeductibleAmount = Convert.ToDouble(val);
                        }
                        else
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, 109, SalaryDetailBulkColumnList.ColumnNames[109], "Specify Valid Amount"));
                        }
                    }
                    else
                    {
                        chapterVIA.DeductibleAmount = 0;
                    }
                    chapterVIA.QualifyingAmount = chapterVIA.DeductibleAmount;

                    salaryDetail.ChapterVIADetails.Add(chapterVIA);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 107, "ChapterVAI particulars 5", "Details are not in proper format"));
                }
            }

            //[Section 6]
            val = Convert.ToString(dtSalaryDetail.Rows[i][110 + iRemove]).Trim();
            // Sixth and last triplet, at 110 to 112 + iRemove.
            val1 = Convert.ToString(dtSalaryDetail.Rows[i][111 + iRemove]).Trim();
            val2 = Convert.ToString(dtSalaryDetail.Rows[i][112 + iRemove]).Trim();

            if (val.Length > 0)
            {
                if (val1.Length > 0 && val2.Length > 0)
                {
                    ChapterVIADetails chapterVIA = new ChapterVIADetails();
                    if (salarySections.TryGetValue(val, out salarySectionCode))
                    {
                        chapterVIA.SalarySectionName = val;
                        chapterVIA.SalarySectionID = salarySectionCode;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 110, SalaryDetailBulkColumnList.ColumnNames[110], "Select valid section"));
                    }

                    val = Convert.ToString(dtSalaryDetail.Rows[i][111 + iRemove]).Trim();
                    if (val.Length > 0)
                    {
                        if (ValidateDecimalNumber(val))
                        {
                            if (salarySectionCode == 18 || salarySectionCode == 25)
                            {
                                othIncAmt = Convert.ToDouble(val);
                            }
                            chapterVIA.GrossAmount = Convert.ToDouble(val);
                        }
                        else
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, 111, SalaryDetailBulkColumnList.ColumnNames[111], "Specify Valid Amount"));
                        }
                    }
                    else
                    {
                        chapterVIA.GrossAmount = 0;
                    }

                    val = Convert.ToString(dtSalaryDetail.Rows[i][112 + iRemove]).Trim();
                    if (val.Length > 0)
                    {
                        if (ValidateDecimalNumber(val))
                        {
                            chapterVIA.DeductibleAmount = Convert.ToDouble(val);
                        }
                        else
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, 112, SalaryDetailBulkColumnList.ColumnNames[112], "Specify Valid Amount"));
                        }
                    }
                    else
                    {
                        chapterVIA.DeductibleAmount = 0;
                    }
                    chapterVIA.QualifyingAmount = chapterVIA.DeductibleAmount;

                    salaryDetail.ChapterVIADetails.Add(chapterVIA);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 110, "ChapterVAI particulars 6", "Details are not in proper format"));
                }
            }

            // In the Tax Deducted layout, OtherIncome is rebuilt as the five other-income columns
            // plus othIncAmt, replacing any earlier value. For example, 20000 in column 92 and an
            // 80TTA gross of 8000 give 28000.
            if (Convert.ToString(dtSalaryDetail.Rows[1][160].ToString()) == "Tax Deducted")
            {
                double othIncAmtDT = salaryDetail.SalaryFromPrevEmployment + salaryDetail.IncomeFromHouseProperty + salaryDetail.IncomeFromBusiness + salaryDetail.CapitalGains + salaryDetail.IncomeFormOtherSources;
                if (othIncAmtDT > 0)
                {
                    salaryDetail.OtherIncome = othIncAmtDT + othIncAmt;
                }
                else
                {
                    salaryDetail.OtherIncome = othIncAmtDT + othIncAmt;
                }
            }

            // Groups the row's Chapter VIA entries by section ID. The query runs only when the
            // foreach below enumerates it, by which point all six triplets have been added.
            var duplicateGroups =
             from item in chapterVIADetails
             group item by item.SalarySectionID into sectionGroup
             select new
             {
                 SectionID = sectionGroup.Key,
                 SectionCount = sectionGroup.Count(),
             };
            if (chapterVIADetails != null)
            {
                bool displayMessage = false;
                // Any ID that appears twice, such as 80C entered in triplets 1 and 3, raises one
                // error for the whole row.
                if (chapterVIADetails.Count > 0)
                {
                    foreach (var item in duplicateGroups)
                    {
                        if (item.SectionCount > 1)
                        {
                            displayMessage = true;
                        }
                    }
                    if (displayMessage)
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 95, "ChapterVAI particulars", "Duplication of records are not allowed in ChapterVIA details"));
                    }
                }
            }

            val = Convert.ToString(dtSalaryDetail.Rows[i][113 + iRemove]).Trim();
            // The Chapter VIA total (column 113 nominal) must equal the sum of the entries'
            // deductible amounts.
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.TotalDedUnderChapter6A = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 113, SalaryDetailBulkColumnList.ColumnNames[113], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.TotalDedUnderChapter6A = 0;
            }

            val = Convert.ToString(dtSalaryDetail.Rows[i][114 + iRemove]).Trim();
            // Total Taxable Income goes through ValidateDecimalHundredCroreNo, whose message
            // limits it to under 100 crores. It must also equal Gross Total Income minus the
            // Chapter VIA total exactly.
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalHundredCroreNo(val))
                {
                    salaryDetail.TotalTaxableIncome = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 114, SalaryDetailBulkColumnList.ColumnNames[114], "Total Taxable Income should be less than 100 Crores"));
                }
            }
            else
            {
                salaryDetail.TotalTaxableIncome = 0;
            }

            val = Convert.ToString(dtSalaryDetail.Rows[i][115 + iRemove]).Trim();
            // Tax, surcharge and education cess feed the Total Tax Payable check further down.
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.TaxOnTotalIncome = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 115, SalaryDetailBulkColumnList.ColumnNames[115], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.TaxOnTotalIncome = 0;
            }
            val = Convert.ToString(dtSalaryDetail.Rows[i][116 + iRemove]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.Surcharge = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 116, SalaryDetailBulkColumnList.ColumnNames[116], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.Surcharge = 0;
            }

            //[EDUCATION CESS]
            val = Convert.ToString(dtSalaryDetail.Rows[i][117 + iRemove]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.EducationCess = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 117, SalaryDetailBulkColumnList.ColumnNames[117], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.EducationCess = 0;
            }

            //[Total Tax Payable]
            val = Convert.ToString(dtSalaryDetail.Rows[i][118 + iRemove]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.TotalITPayable = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 118, SalaryDetailBulkColumnList.ColumnNames[118], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.TotalITPayable = 0;
            }
            //[Section 89]
            val = Convert.ToString(dtSalaryDetail.Rows[i][119 + iRemove]).Trim();
            // Relief under Section 89 is subtracted from Total Tax Payable to give the expected
            // Net Tax Payable.
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.ReliefUnderSection89 = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 119, SalaryDetailBulkColumnList.ColumnNames[119], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.ReliefUnderSection89 = 0;
            }

            //[Previous Employment Income Tax]
            val = Convert.ToString(dtSalaryDetail.Rows[i][120 + iRemove]).Trim();
            // Previous-employment tax and cess, together with manual tax and cess, are summed into
            // TotalTDS once all cells are read.
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.PrevEmpIncomeTax = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 120, SalaryDetailBulkColumnList.ColumnNames[120], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.PrevEmpIncomeTax = 0;
            }

            //[Previous Employment Income Cess]
            val = Convert.ToString(dtSalaryDetail.Rows[i][121 + iRemove]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.PrevEmpCess = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 121, SalaryDetailBulkColumnList.ColumnNames[121], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.PrevEmpCess = 0;
            }

            //[Manual Income Tax]
            val = Convert.ToString(dtSalaryDetail.Rows[i][122 + iRemove]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.ManualIncomeTax = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 122, SalaryDetailBulkColumnList.ColumnNames[122], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.ManualIncomeTax = 0;
            }

            //[Manual Cess]
            val = Convert.ToString(dtSalaryDetail.Rows[i][123 + iRemove]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.ManualCess = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 123, SalaryDetailBulkColumnList.ColumnNames[123], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.ManualCess = 0;
            }

            //[Net Tax Payable]
            val = Convert.ToString(dtSalaryDetail.Rows[i][124 + iRemove]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.NetTaxPayable = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 124, SalaryDetailBulkColumnList.ColumnNames[124], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.NetTaxPayable = 0;
            }

            //[Tax Payable based on Tax Deducted]
            val = Convert.ToString(dtSalaryDetail.Rows[i][125 + iRemove]).Trim();
            // This value is rounded to the nearest 10 and made positive, but the end of the row
            // recomputes TaxPayable from Net Tax Payable and TotalTDS and replaces it. For this
            // cell, only the validation has an effect.
            if (val.Length > 0)
            {
                if (ValidateDecimalNumber(val, true))
                {
                    salaryDetail.TaxPayable = Math.Abs(Math.Round((Convert.ToDouble(val)) / 10) * 10);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 124, SalaryDetailBulkColumnList.ColumnNames[125], "Specify Valid Amount"));
                }

            }
            else
            {
                salaryDetail.TaxPayable = 0;
            }

            //[Perquisites Unfurnished Accomodation(Rent not recovered)]
            val = Convert.ToString(dtSalaryDetail.Rows[i][126 + iRemove]).Trim();
            // Accommodation perquisites: the unfurnished value and the furnished set exclude each
            // other. Whichever is used, minus rent paid, must equal Value of perquisites.
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.PerkWhereAccIsUnfurnished = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 126, SalaryDetailBulkColumnList.ColumnNames[126], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.PerkWhereAccIsUnfurnished = 0;
            }

            //[Perk-Furnished Value]
            val = Convert.ToString(dtSalaryDetail.Rows[i][127 + iRemove]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.PerkFurnishedValue = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 127, SalaryDetailBulkColumnList.ColumnNames[127], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.PerkFurnishedValue = 0;
            }

            //[Cost of furniture]
            val = Convert.ToString(dtSalaryDetail.Rows[i][128 + iRemove]).Trim();
            // Cost of furniture and furniture rentals feed the furniture perquisite, which must
            // equal 10% of cost plus rentals.
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.CostOfFurniture = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 128, SalaryDetailBulkColumnList.ColumnNames[128], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.CostOfFurniture = 0;
            }

            //[Total furniture rentals,if any]
            val = Convert.ToString(dtSalaryDetail.Rows[i][129 + iRemove]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.FurnitureRentals = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 129, SalaryDetailBulkColumnList.ColumnNames[129], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.FurnitureRentals = 0;
            }

            //[Furniture perquesites]
            val = Convert.ToString(dtSalaryDetail.Rows[i][130 + iRemove]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.PerquisiteValueOfFurniture = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 130, SalaryDetailBulkColumnList.ColumnNames[130], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.PerquisiteValueOfFurniture = 0;
            }

            //[Perk-Furnished Total]
            val = Convert.ToString(dtSalaryDetail.Rows[i][131 + iRemove]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.PerkFurnishedTotal = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 131, SalaryDetailBulkColumnList.ColumnNames[131], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.PerkFurnishedTotal = 0;
            }

            //[Rent Paid by Employee]
            val = Convert.ToString(dtSalaryDetail.Rows[i][132 + iRemove]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.RentPaidByEmployee = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 132, SalaryDetailBulkColumnList.ColumnNames[132], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.RentPaidByEmployee = 0;
            }

            //[Value of perquisites]
            val = Convert.ToString(dtSalaryDetail.Rows[i][133 + iRemove]).Trim();
            // Value of perquisites is one of the seven parts that must add up to Taxable
            // Perquisites (column 21).
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val, false))
                {
                    salaryDetail.ValueOfPerquisites = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 133, SalaryDetailBulkColumnList.ColumnNames[133], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.ValueOfPerquisites = 0;
            }

            //[Conveyance]
            val = Convert.ToString(dtSalaryDetail.Rows[i][134 + iRemove]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.Conveyance = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 134, SalaryDetailBulkColumnList.ColumnNames[134], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.Conveyance = 0;
            }

            //[Remuneration for official purpose]
            val = Convert.ToString(dtSalaryDetail.Rows[i][135 + iRemove]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.Remuneration = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 135, SalaryDetailBulkColumnList.ColumnNames[135], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.Remuneration = 0;
            }

            //[Taxable Monetised Value of LTC  leave encashment]
            val = Convert.ToString(dtSalaryDetail.Rows[i][136 + iRemove]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.TaxableLTC = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 136, SalaryDetailBulkColumnList.ColumnNames[136], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.TaxableLTC = 0;
            }

            //[Other fringe benefits]
            val = Convert.ToString(dtSalaryDetail.Rows[i][137 + iRemove]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.OtherBenefits = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 137, SalaryDetailBulkColumnList.ColumnNames[137], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.OtherBenefits = 0;
            }

            //[PF in excess of 12% credited]
            val = Convert.ToString(dtSalaryDetail.Rows[i][138 + iRemove]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.PFInExcessOf12Perc = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 138, SalaryDetailBulkColumnList.ColumnNames[138], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.PFInExcessOf12Perc = 0;
            }

            //[Excess interest credited]
            val = Convert.ToString(dtSalaryDetail.Rows[i][139 + iRemove]).Trim();
            if (!decimal.TryParse((val.Length > 0 ? val : "0"), out amountInCell) || amountInCell > 0)
            {
                if (ValidateDecimalNumber(val))
                {
                    salaryDetail.ExcessInterestCredited = Convert.ToDouble(val);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 139, SalaryDetailBulkColumnList.ColumnNames[139], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.ExcessInterestCredited = 0;
            }

            string val4;

            //[Landlord PANBasic Details]

            val4 = "";
            // Four landlord PAN/name pairs start at 140 + iRemove, followed by four lender pairs.
            // A PAN cell holding GOVERNMENT, NONRESDENT or OTHERVALUE is stored as is; any other
            // text must pass ValidatePAN.
            val4 = Convert.ToString(dtSalaryDetail.Rows[i][140 + iRemove]).Trim();
            if (val4.Length > 0)
            {
                if (val4 != "GOVERNMENT" && val4 != "NONRESDENT" && val4 != "OTHERVALUE")
                {
                    val3 = ValidatePAN(val4);
                    if (val3.Length == 0)
                    {
                        salaryDetail.PANLL1 = val4;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 140, SalaryDetailBulkColumnList.ColumnNames[140], val3));
                    }
                }
                else
                {
                    salaryDetail.PANLL1 = val4;
                }
            }

            val = Convert.ToString(dtSalaryDetail.Rows[i][141 + iRemove]).Trim();
            // PAN and name must be given together: a PAN without a name and a name without a PAN
            // each raise an error, while both blank is accepted. The test uses val4 even when the
            // PAN failed ValidatePAN, so a bad PAN with a name reports only the PAN error.
            if (val.Length > 0 && val4.Length > 0)
            {

                salaryDetail.NameLL1 = val;
            }
            else if (val4.Length > 0)
            {
                isError = true;
                errors.Add(CreateError(i + no, 141, SalaryDetailBulkColumnList.ColumnNames[141], "Landlord PAN is given than Name is required"));
            }
            else if (val.Length > 0)
            {
                isError = true;
                errors.Add(CreateError(i + no, 140, SalaryDetailBulkColumnList.ColumnNames[140], "Landlord Name is given than PAN is required"));
            }


            val4 = "";
            // Second landlord pair, stored in PANLL2 and NameLL2.
            val4 = Convert.ToString(dtSalaryDetail.Rows[i][142 + iRemove]).Trim();
            if (val4.Length > 0)
            {
                if (val4 != "GOVERNMENT" && val4 != "NONRESDENT" && val4 != "OTHERVALUE")
                {
                    val3 = ValidatePAN(val4);
                    if (val3.Length == 0)
                    {
                        salaryDetail.PANLL2 = val4;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 142, SalaryDetailBulkColumnList.ColumnNames[142], val3));
                    }
                }
                else
                {
                    salaryDetail.PANLL2 = val4;
                }
            }

            val = Convert.ToString(dtSalaryDetail.Rows[i][143 + iRemove]).Trim();
            if (val.Length > 0 && val4.Length > 0)
            {

                salaryDetail.NameLL2 = val;
            }
            else if (val4.Length > 0)
            {
                isError = true;
                errors.Add(CreateError(i + no, 143, SalaryDetailBulkColumnList.ColumnNames[143], "Landlord PAN is given than Name is required"));
            }
            else if (val.Length > 0)
            {
                isError = true;
                errors.Add(CreateError(i + no, 142, SalaryDetailBulkColumnList.ColumnNames[142], "Landlord Name is given than PAN is required"));
            }


            val4 = "";
            // Third landlord pair, stored in PANLL3 and NameLL3.
            val4 = Convert.ToString(dtSalaryDetail.Rows[i][144 + iRemove]).Trim();
            if (val4.Length > 0)
            {
                if (val4 != "GOVERNMENT" && val4 != "NONRESDENT" && val4 != "OTHERVALUE")
                {
                    val3 = ValidatePAN(val4);
                    if (val3.Length == 0)
                    {
                        salaryDetail.PANLL3 = val4;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 144, SalaryDetailBulkColumnList.ColumnNames[144], val3));
                    }
                }
                else
                {
                    salaryDetail.PANLL3 = val4;
                }
            }


            val = Convert.ToString(dtSalaryDetail.Rows[i][145 + iRemove]).Trim();

            if (val.Length > 0 && val4.Length > 0)
            {

                salaryDetail.NameLL3 = val;
            }
            else if (val4.Length > 0)
            {
                isError = true;
                errors.Add(CreateError(i + no, 145, SalaryDetailBulkColumnList.ColumnNames[145], "Landlord PAN is given than Name is required"));
            }
            else if (val.Length > 0)
            {
                isError = true;
                errors.Add(CreateError(i + no, 144, SalaryDetailBulkColumnList.ColumnNames[144], "Landlord Name is given than PAN is required"));
            }


            val4 = "";
            // Fourth landlord pair, stored in PANLL4 and NameLL4.
            val4 = Convert.ToString(dtSalaryDetail.Rows[i][146 + iRemove]).Trim();
            if (val4.Length > 0)
            {
                if (val4 != "GOVERNMENT" && val4 != "NONRESDENT" && val4 != "OTHERVALUE")
                {
                    val3 = ValidatePAN(val4);
                    if (val3.Length == 0)
                    {
                        salaryDetail.PANLL4 = val4;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 146, SalaryDetailBulkColumnList.ColumnNames[146], val3));
                    }
                }
                else
                {
                    salaryDetail.PANLL4 = val4;
                }
            }


            val = Convert.ToString(dtSalaryDetail.Rows[i][147 + iRemove]).Trim();
            if (val.Length > 0 && val4.Length > 0)
            {

                salaryDetail.NameLL4 = val;
            }
            else if (val4.Length > 0)
            {
                isError = true;
                errors.Add(CreateError(i + no, 147, SalaryDetailBulkColumnList.ColumnNames[147], "Landlord PAN is given than Name is required"));
            }
            else if (val.Length > 0)
            {
                isError = true;
                errors.Add(CreateError(i + no, 146, SalaryDetailBulkColumnList.ColumnNames[146], "Landlord Name is given than PAN is required"));
            }


            val4 = "";
            // Lender pairs follow the same rules and are stored in PANLend1 to PANLend4.
            val4 = Convert.ToString(dtSalaryDetail.Rows[i][148 + iRemove]).Trim();
            if (val4.Length > 0)
            {
                if (val4 != "GOVERNMENT" && val4 != "NONRESDENT" && val4 != "OTHERVALUE")
                {
                    val3 = ValidatePAN(val4);
                    if (val3.Length == 0)
                    {
                        salaryDetail.PANLend1 = val4;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 148, SalaryDetailBulkColumnList.ColumnNames[148], val3));
                    }
                }
                else
                {
                    salaryDetail.PANLend1 = val4;
                }
            }


            val = Convert.ToString(dtSalaryDetail.Rows[i][149 + iRemove]).Trim();
            if (val.Length > 0 && val4.Length > 0)
            {

                salaryDetail.NameLend1 = val;
            }
            else if (val4.Length > 0)
            {
                isError = true;
                errors.Add(CreateError(i + no, 149, SalaryDetailBulkColumnList.ColumnNames[149], "Lender PAN is given than Name is required"));
            }
            else if (val.Length > 0)
            {
                isError = true;
                errors.Add(CreateError(i + no, 148, SalaryDetailBulkColumnList.ColumnNames[148], "Landlord Name is given than PAN is required"));
            }

            val4 = "";
            val4 = Convert.ToString(dtSalaryDetail.Rows[i][150 + iRemove]).Trim();
            if (val4.Length > 0)
            {
                if (val4 != "GOVERNMENT" && val4 != "NONRESDENT" && val4 != "OTHERVALUE")
                {
                    val3 = ValidatePAN(val4);
                    if (val3.Length == 0)
                    {
                        salaryDetail.PANLend2 = val4;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 150, SalaryDetailBulkColumnList.ColumnNames[150], val3));
                    }
                }
                else
                {
                    salaryDetail.PANLend2 = val4;
                }
            }

            val = Convert.ToString(dtSalaryDetail.Rows[i][151 + iRemove]).Trim();
            if (val.Length > 0 && val4.Length > 0)
            {

                salaryDetail.NameLend2 = val;
            }
            else if (val4.Length > 0)
            {
                isError = true;
                errors.Add(CreateError(i + no, 151, SalaryDetailBulkColumnList.ColumnNames[151], "Lender PAN is given than Name is required"));
            }
            else if (val.Length > 0)
            {
                isError = true;
                errors.Add(CreateError(i + no, 150, SalaryDetailBulkColumnList.ColumnNames[150], "Landlord Name is given than PAN is required"));
            }

            val4 = string.Empty;
            val4 = Convert.ToString(dtSalaryDetail.Rows[i][152 + iRemove]).Trim();
            if (val4.Length > 0)
            {
                if (val4 != "GOVERNMENT" && val4 != "NONRESDENT" && val4 != "OTHERVALUE")
                {
                    val3 = ValidatePAN(val4);
                    if (val3.Length == 0)
                    {
                        salaryDetail.PANLend3 = val4;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 152, SalaryDetailBulkColumnList.ColumnNames[152], val3));
                    }
                }
                else
                {
                    salaryDetail.PANLend3 = val4;
                }
            }

            val = Convert.ToString(dtSalaryDetail.Rows[i][153 + iRemove]).Trim();
            if (val.Length > 0 && val4.Length > 0)
            {

                salaryDetail.NameLend3 = val;
            }
            else if (val4.Length > 0)
            {
                isError = true;
                errors.Add(CreateError(i + no, 153, SalaryDetailBulkColumnList.ColumnNames[153], "Lender PAN is given than Name is required"));
            }
            else if (val.Length > 0)
            {
                isError = true;
                errors.Add(CreateError(i + no, 152, SalaryDetailBulkColumnList.ColumnNames[152], "Landlord Name is given than PAN is required"));
            }


            val4 = string.Empty;
            val4 = Convert.ToString(dtSalaryDetail.Rows[i][154 + iRemove]).Trim();
            if (val4.Length > 0)
            {
                if (val4 != "GOVERNMENT" && val4 != "NONRESDENT" && val4 != "OTHERVALUE")
                {
                    val3 = ValidatePAN(val4);
                    if (val3.Length == 0)
                    {
                        salaryDetail.PANLend4 = val4;
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 154, SalaryDetailBulkColumnList.ColumnNames[154], val3));
                    }
                }
                else
                {
                    salaryDetail.PANLend4 = val4;
                }
            }


            val = Convert.ToString(dtSalaryDetail.Rows[i][155 + iRemove]).Trim();

            if (val.Length > 0 && val4.Length > 0)
            {

                salaryDetail.NameLend4 = val;
            }
            else if (val4.Length > 0)
            {
                isError = true;
                errors.Add(CreateError(i + no, 155, SalaryDetailBulkColumnList.ColumnNames[155], "Lender PAN is given than Name is required"));
            }
            else if (val.Length > 0)
            {
                isError = true;
                errors.Add(CreateError(i + no, 154, SalaryDetailBulkColumnList.ColumnNames[154], "Landlord Name is given than PAN is required"));
            }

            #region Superannuation funds

            //[Name of Superannuation Fund]
            val = Convert.ToString(dtSalaryDetail.Rows[i][156 + iRemove]).Trim();
            // The superannuation fund name is optional. A filled name must be shorter than 75
            // characters and pass ValidateAlphaNumeric.
            if (val.Length > 0)
            {
                if (val.Length < 75)
                {
                    if (ValidateAlphaNumeric(val))
                    {
                        salaryDetail.SAFName = val.Trim();
                    }
                    else
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 156, SalaryDetailBulkColumnList.ColumnNames[156], "Specify Valid  Name of Superannuation Fund"));
                    }
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 156, SalaryDetailBulkColumnList.ColumnNames[156], "Name of Superannuation Fund should be less than or equal to 75 characters"));
                }
            }

            //[Contribution from]
            DateTime contributionFrom;
            // Contribution From: a double cell becomes dd/MM/yyyy text and is then parsed with the
            // en-GB provider. NoCurrentDateDefault gives a time-only value the date 1 January of
            // year 1 instead of today.
            val2 = dtSalaryDetail.Rows[i][157 + iRemove].ToString();
            if (dtSalaryDetail.Rows[i][157 + iRemove].GetType().ToString().ToUpper() == "SYSTEM.DOUBLE")
            {
                val2 = DateTime.FromOADate(Common.ConvertToDouble(val2)).ToString("dd/MM/yyyy");
            }
            else
            {
                val2 = Convert.ToString(dtSalaryDetail.Rows[i][157 + iRemove]).Trim();
            }
            if (val2.Trim().Length > 0)
            {
                if (DateTime.TryParse(val2, provider, System.Globalization.DateTimeStyles.NoCurrentDateDefault, out contributionFrom))
                {
                    // Stored as text through DateTime.ToString(), so its format follows the
                    // current culture.
                    salaryDetail.SAFFromDate = contributionFrom.ToString();
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 157, SalaryDetailBulkColumnList.ColumnNames[157], "Specify valid date"));
                }
            }

            //[Contribution to]
            DateTime contributionTo;
            val3 = dtSalaryDetail.Rows[i][158 + iRemove].ToString();
            if (dtSalaryDetail.Rows[i][158 + iRemove].GetType().ToString().ToUpper() == "SYSTEM.DOUBLE")
            {
                val3 = DateTime.FromOADate(Common.ConvertToDouble(val3)).ToString("dd/MM/yyyy");
            }
            else
            {
                val3 = Convert.ToString(dtSalaryDetail.Rows[i][158 + iRemove]).Trim();
            }
            int result;
            // Contribution To is checked only when both dates are filled; it must then parse and
            // be strictly later than From. If From is blank, a filled To is neither checked nor
            // stored.
            if (val3.Trim().Length > 0 && val2.Length > 0)
            {
                if (!DateTime.TryParse(val3, provider, System.Globalization.DateTimeStyles.NoCurrentDateDefault, out contributionTo))
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 158, SalaryDetailBulkColumnList.ColumnNames[158], "Specify valid date"));
                }
                else if (DateTime.TryParse(val2, provider, System.Globalization.DateTimeStyles.NoCurrentDateDefault, out contributionFrom))
                {
                    result = DateTime.Compare(contributionFrom, contributionTo);
                    // Compare returns zero for equal dates, so From and To both on 01/04/2019 are
                    // rejected.
                    if (result >= 0)
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 158, SalaryDetailBulkColumnList.ColumnNames[158], "Contribution From cannot be greater than or equal to Contribution To"));
                    }
                    else
                    {
                        salaryDetail.SAFToDate = contributionTo.ToString();
                    }
                }
            }

            //[Contribution Repaid]
            string amtRePaid = Convert.ToString(dtSalaryDetail.Rows[i][159 + iRemove]).Trim();
            // Contribution Repaid is optional at this point; the completeness check below requires
            // it when any fund cell is filled.
            if (amtRePaid.Length > 0)
            {


                if (ValidateDecimalNumber(amtRePaid))
                {
                    salaryDetail.AmtRePaid = Convert.ToDouble(amtRePaid);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 159, SalaryDetailBulkColumnList.ColumnNames[159], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.AmtRePaid = 0;
            }

            //[I.T. rate]
            string safTaxRate = Convert.ToString(dtSalaryDetail.Rows[i][160 + iRemove]).Trim();
            if (safTaxRate.Length > 0)
            {


                if (ValidateDecimalNumber(safTaxRate))
                {
                    // A rate of 100 or more is reported but still stored, and the tax-deducted
                    // check below uses it either way.
                    if (Convert.ToDouble(safTaxRate) >= 100)
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 159, SalaryDetailBulkColumnList.ColumnNames[159], "Average tax rate should be below 100% and greater than zero"));
                    }
                    salaryDetail.SAFTaxRate = Convert.ToDouble(safTaxRate);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 160, SalaryDetailBulkColumnList.ColumnNames[160], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.SAFTaxRate = 0;
            }

            //[Tax Deducted]
            string taxDeducted = Convert.ToString(dtSalaryDetail.Rows[i][161 + iRemove]).Trim();
            if (taxDeducted.Length > 0)
            {


                if (ValidateDecimalNumber(taxDeducted))
                {
                    double expectedTaxDeducted;
                    // The expected tax deducted is repaid amount × rate / 100, with a tolerance of
                    // 10 either side. 100000 at 20% expects 20000, so 19995 passes and 19985
                    // fails. The check reads the stored AmtRePaid and SAFTaxRate, which are not
                    // assigned if those cells failed validation.
                    expectedTaxDeducted = salaryDetail.AmtRePaid * (salaryDetail.SAFTaxRate / 100);
                    if (Convert.ToDouble(taxDeducted) < (expectedTaxDeducted - 10) || Convert.ToDouble(taxDeducted) > (expectedTaxDeducted + 10))
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 161, SalaryDetailBulkColumnList.ColumnNames[161], "Based on ( Contribution Repaid * Average Tax Rate (%)) Tax Deducted is allowed a margin of error of Rs 10."));
                    }
                    salaryDetail.SAFTaxDeducted = Convert.ToDouble(taxDeducted);
                }
                else
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 160, SalaryDetailBulkColumnList.ColumnNames[160], "Specify Valid Amount"));
                }
            }
            else
            {
                salaryDetail.SAFTaxDeducted = 0;
            }

            #endregion

            // -1 marks the salary record as new.
            salaryDetail.SalaryDetailID = -1;
            // TotalTDS starts as previous-employment tax and cess plus manual tax and cess. The
            // stored TDS of a matched employee is added near the end of the row.
            salaryDetail.TotalTDS = salaryDetail.PrevEmpIncomeTax + salaryDetail.PrevEmpCess + salaryDetail.ManualIncomeTax + salaryDetail.ManualCess;
            // Uses the same seven parts that Taxable Perquisites is checked against below.
            salaryDetail.TotalValueOfPerquisite = salaryDetail.ValueOfPerquisites + salaryDetail.Conveyance + salaryDetail.Remuneration + salaryDetail.TaxableLTC + salaryDetail.OtherBenefits + salaryDetail.PFInExcessOf12Perc + salaryDetail.ExcessInterestCredited;
            //--------------------------------------------------------------calculation check================================================================
            if (salaryDetail.GrossSalary != Math.Round(salaryDetail.BasicSalary + salaryDetail.TaxableAllowance + salaryDetail.TaxablePerquisites, 2))
            {
                // Gross Income must equal Basic + Taxable Allowance + Taxable Perquisites rounded
                // to 2 places, compared exactly: 300000 + 60000 + 48000 needs 408000.
                isError = true;
                errors.Add(CreateError(i + no, 82, SalaryDetailBulkColumnList.ColumnNames[82], "Gross Salary is mismatching"));
            }



            // Sum of the Section 16 entries. It must equal column 86 exactly, so entries of 50000
            // and 2500 need 52500 there.
            double listtotal = 0;

            foreach (Section16Details section16details in salaryDetail.Section16Details)
            {
                listtotal = listtotal + section16details.Amount;
            }

            if (salaryDetail.DeductionUnderSection16 != listtotal)
            {
                isError = true;
                errors.Add(CreateError(i + no, 86, SalaryDetailBulkColumnList.ColumnNames[86], "Amount is mismatching"));
            }

            // Income from Salary must equal Gross Income minus the Section 16 deduction, rounded
            // to 2 places.
            if (salaryDetail.IncomeFromSalaries != Math.Round(salaryDetail.GrossSalary - salaryDetail.DeductionUnderSection16, 2))
            {
                isError = true;
                errors.Add(CreateError(i + no, 87, SalaryDetailBulkColumnList.ColumnNames[87], "Amount is mismatching"));
            }

            // Income from Salary of 355500 plus OtherIncome of 25000 needs 380500; when
            // OtherIncome is 0, the house-property value is added instead. Only the right side is
            // rounded to whole units, so a fractional column 94 value never matches.
            if (salaryDetail.GrossTotalIncome != Math.Round(salaryDetail.IncomeFromSalaries + (salaryDetail.OtherIncome != 0 ? salaryDetail.OtherIncome : salaryDetail.IncomeFromHouseProperty), 0))
            {
                isError = true;
                errors.Add(CreateError(i + no, 94, SalaryDetailBulkColumnList.ColumnNames[94], "Amount is mismatching"));
            }

            // totalsection sums the deductible amounts of section IDs 3, 4, 5 and 20 for the
            // combined cap below. section80CCD1B holds the last 80CCD(1B) qualifying amount.
            double totalsection = 0;
            double chapterVIATotal = 0;
            double section80CCD1B = 0;
            int addColNum = 94;
            string colName = string.Empty;
            foreach (ChapterVIADetails chapterVIADetails1 in salaryDetail.ChapterVIADetails)
            {
                // addColNum goes 97, 100, 103 and so on by list position. The first stored entry
                // therefore reports column 95 under the name ColumnNames[97], and the index is not
                // shifted by iRemove.
                addColNum += 3;
                colName = SalaryDetailBulkColumnList.ColumnNames[addColNum];
                // A deductible amount above the gross amount is rejected.
                if (chapterVIADetails1.GrossAmount < chapterVIADetails1.DeductibleAmount)
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 96, "GrossAmount", "Gross Amount of section " + chapterVIADetails1.SalarySectionName + " is less than deductible amount in ChapterVIA columns"));
                }
                //80D
                if (chapterVIADetails1.SalarySectionName != null)
                {
                    // 80D caps by FinYear: 2009 allows 35000, other years before 2015 allow 40000,
                    // 2015 to 2017 allow 65000, and 2018 onward allows 100000. FinYear 2016 with
                    // 70000 is rejected with the 65000 message. Each section check here matches on
                    // either the name or the ID.
                    if (chapterVIADetails1.SalarySectionName.Equals("80D") || chapterVIADetails1.SalarySectionID==6)
                    {
                        if ((chapterVIADetails1.DeductibleAmount > 35000 && SessionHelper.Current.FinYear == "2009")
                    || (chapterVIADetails1.DeductibleAmount > 40000 && SessionHelper.Current.FinYear != "2009" && Convert.ToInt32(SessionHelper.Current.FinYear) < 2015)
                    || (chapterVIADetails1.DeductibleAmount > 65000 && Convert.ToInt32(SessionHelper.Current.FinYear) >= 2015 && Convert.ToInt32(SessionHelper.Current.FinYear) <= 2017)
                    || (chapterVIADetails1.DeductibleAmount > 100000 && Convert.ToInt32(SessionHelper.Current.FinYear) >= 2018))
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, addColNum - 2, colName, "For Section " + chapterVIADetails1.SalarySectionName + " maximum deductible amount is " + (Convert.ToInt32(SessionHelper.Current.FinYear) >= 2018 ? "100000" : (SessionHelper.Current.FinYear == "2009" ? "35000" : (Convert.ToInt32(SessionHelper.Current.FinYear) >= 2015 && Convert.ToInt32(SessionHelper.Current.FinYear) <= 2017 ? "65000" : "40000"))) + ""));
                        }
                    }
                }
                //80DD
                if (chapterVIADetails1.SalarySectionName != null)
                {
                    // 80DD caps: 100000 before 2015 and 125000 from 2015 on.
                    if (chapterVIADetails1.SalarySectionName.Equals("80DD") || chapterVIADetails1.SalarySectionID==7)
                    {
                        if (chapterVIADetails1.DeductibleAmount > 100000 && Convert.ToInt32(SessionHelper.Current.FinYear) < 2015)
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, addColNum - 2, colName, "For Section " + chapterVIADetails1.SalarySectionName + " maximum deductible amount is 100000"));
                        }
                        else if (chapterVIADetails1.DeductibleAmount > 125000 && Convert.ToInt32(SessionHelper.Current.FinYear) >= 2015)
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, addColNum - 2, colName, "For Section " + chapterVIADetails1.SalarySectionName + " maximum deductible amount is 125000"));
                        }
                    }
                }

                //80DDB
                if (chapterVIADetails1.SalarySectionName != null)
                {
                    // 80DDB caps: 60000 before 2015, 80000 for 2015 to 2017 and 100000 from 2018
                    // on.
                    if (chapterVIADetails1.SalarySectionName.Equals("80DDB") || chapterVIADetails1.SalarySectionID==8)
                    {

                        if (chapterVIADetails1.DeductibleAmount > 60000 && Convert.ToInt32(SessionHelper.Current.FinYear) < 2015)
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, addColNum - 2, colName, "For Section " + chapterVIADetails1.SalarySectionName + " maximum deductible amount is 60000"));
                        }
                        else if (chapterVIADetails1.DeductibleAmount > 80000 && Convert.ToInt32(SessionHelper.Current.FinYear) >= 2015 && Convert.ToInt32(SessionHelper.Current.FinYear) <= 2017)
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, addColNum - 2, colName, "For Section " + chapterVIADetails1.SalarySectionName + " maximum deductible amount is 80000"));
                        }
                        else if (chapterVIADetails1.DeductibleAmount > 100000 && Convert.ToInt32(SessionHelper.Current.FinYear) >= 2018)
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, addColNum - 2, colName, "For Section " + chapterVIADetails1.SalarySectionName + " maximum deductible amount is 100000"));
                        }
                    }
                }

                // 80TTA caps the deductible amount at 10000. It is also refused for rows whose
                // column 7 reads Senior Citizen or Very Senior Citizen.
                if (chapterVIADetails1.SalarySectionName != null)
                    if (chapterVIADetails1.SalarySectionName.Equals("80TTA") || chapterVIADetails1.SalarySectionID==18)
                    {
                        if (chapterVIADetails1.DeductibleAmount > (Convert.ToInt32(SessionHelper.Current.FinYear) <= 2018 ? 10000 : 10000))
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, addColNum - 2, colName, "For Section " + chapterVIADetails1.SalarySectionName + " maximum deductible amount is " + (Convert.ToInt32(SessionHelper.Current.FinYear) <= 2018 ? 10000 : 40000)));
                        }

                        // The row's column 7 text is compared exactly after trimming, so any other
                        // spelling does not trigger this rule.
                        if (Convert.ToString(dtSalaryDetail.Rows[i][7]).Trim() == "Very Senior Citizen" || Convert.ToString(dtSalaryDetail.Rows[i][7]).Trim() == "Senior Citizen")
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, addColNum - 2, colName, "Deduction u/s 80TTA is not applicable for employee above 60 years. Use 80TTB to avail deduction on account of interest from Savings Deposit"));
                        }
                    }

                // 80TTB
                if (chapterVIADetails1.SalarySectionName != null)
                    if (chapterVIADetails1.SalarySectionName.Equals("80TTB") || chapterVIADetails1.SalarySectionID==25)
                    {
                        // 80TTB is capped at 50000 and is allowed only when column 7 reads Senior
                        // Citizen or Very Senior Citizen, the reverse of the 80TTA rule.
                        if (chapterVIADetails1.DeductibleAmount > 50000)
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, addColNum - 2, colName, "For Section " + chapterVIADetails1.SalarySectionName + " maximum deductible amount is 50000"));
                        }

                        if (Convert.ToString(dtSalaryDetail.Rows[i][7]).Trim() != "Very Senior Citizen" && Convert.ToString(dtSalaryDetail.Rows[i][7]).Trim() != "Senior Citizen")
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, addColNum - 2, colName, "Deduction u/s 80TTB is not applicable for employee below 60 years. Use 80TTA to avail deduction on account of interest from Savings Deposit"));
                        }
                    }

                // 80CCG is capped at 25000 in every year.
                if (chapterVIADetails1.SalarySectionName != null)
                    if (chapterVIADetails1.SalarySectionName.Equals("80CCG") || chapterVIADetails1.SalarySectionID==19)
                    {
                        if (chapterVIADetails1.DeductibleAmount > 25000)
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, addColNum - 2, colName, "For Section " + chapterVIADetails1.SalarySectionName + " maximum deductible amount is 25000"));
                        }
                    }

                // 80U uses the same caps as 80DD: 100000 before 2015 and 125000 from 2015 on.
                if (chapterVIADetails1.SalarySectionName != null)
                    if (chapterVIADetails1.SalarySectionName.Equals("80U") || chapterVIADetails1.SalarySectionID==14)
                    {

                        if (chapterVIADetails1.DeductibleAmount > 100000 && Convert.ToInt32(SessionHelper.Current.FinYear) < 2015)
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, addColNum - 2, colName, "For Section " + chapterVIADetails1.SalarySectionName + " maximum deductible amount is 100000"));
                        }
                        else if (chapterVIADetails1.DeductibleAmount > 125000 && Convert.ToInt32(SessionHelper.Current.FinYear) >= 2015)
                        {
                            isError = true;
                            errors.Add(CreateError(i + no, addColNum - 2, colName, "For Section " + chapterVIADetails1.SalarySectionName + " maximum deductible amount is 125000"));
                        }
                    }
                // 80CCD(1B) is matched by name only. Its qualifying amount is capped at 50000 and
                // also counts toward the 200000 combined cap.
                if (chapterVIADetails1.SalarySectionName == "80CCD(1B)")
                {
                    section80CCD1B = chapterVIADetails1.QualifyingAmount;
                    if (chapterVIADetails1.QualifyingAmount > 50000)
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, addColNum - 2, colName, "For Section " + chapterVIADetails1.SalarySectionName + " maximum deductible amount is 50000"));
                    }

                }

                // Running total rounded to 2 places after each addition, then compared exactly
                // with the Chapter VIA total.
                chapterVIATotal = Math.Round(chapterVIATotal + chapterVIADetails1.DeductibleAmount, 2);
                if (chapterVIADetails1.SalarySectionID == 3 || chapterVIADetails1.SalarySectionID == 4 || chapterVIADetails1.SalarySectionID == 5 || chapterVIADetails1.SalarySectionID == 20)
                {
                    totalsection += chapterVIADetails1.DeductibleAmount;
                }
            }
            // From 2015 on, totalsection plus 80CCD(1B) may not exceed 200000, and totalsection
            // alone may not exceed 150000. So 140000 + 50000 passes, 160000 + 0 fails the second
            // rule, and 150000 + 60000 fails the first.
            if (Common.ConvertToInt(SessionHelper.Current.FinYear) >= 2015)
            {
                if (totalsection + section80CCD1B > 200000)
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 113, SalaryDetailBulkColumnList.ColumnNames[113], "Sum of amount for sections 80C,80CCC,80CCD(1) and 80CCD(1B) should not exceed 200000."));
                }
                else if (totalsection > 150000)
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 113, SalaryDetailBulkColumnList.ColumnNames[113], "Sum of amount for sections 80C,80CCC and 80CCD(1) should not exceed 150000."));
                }
            }
            else
            {
                // Before 2015 the cap is 150000 for FinYear 2014 only and 100000 otherwise, so
                // FinYear 2012 with 120000 fails.
                if (totalsection > ((Common.ConvertToInt(SessionHelper.Current.FinYear) > 2013 && Common.ConvertToInt(SessionHelper.Current.FinYear) < 2015) ? 150000 : 100000))
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 113, SalaryDetailBulkColumnList.ColumnNames[113], "Sum of amount for sections 80C,80CCC and" + (Convert.ToInt32(SessionHelper.Current.FinYear) >= 2012 ? " 80CCD(1)" : " 80CCD") + " should not exceed " + (Common.ConvertToInt(SessionHelper.Current.FinYear) > 2013 ? "150000." : "100000.")));
                }
            }
            // The declared Chapter VIA total must equal the computed one exactly.
            if (chapterVIATotal != salaryDetail.TotalDedUnderChapter6A)
            {
                isError = true;
                errors.Add(CreateError(i + no, 113, SalaryDetailBulkColumnList.ColumnNames[113], "Amount is mismatching"));
            }

            // Compared exactly, with no rounding.
            if (salaryDetail.TotalTaxableIncome != (salaryDetail.GrossTotalIncome - salaryDetail.TotalDedUnderChapter6A))
            {
                isError = true;
                errors.Add(CreateError(i + no, 114, SalaryDetailBulkColumnList.ColumnNames[114], "Amount is mismatching"));
            }

            // For FinYear 2012 and earlier, Total Tax Payable must equal tax + surcharge + cess
            // exactly. Later years set a rebate credit, and check Total Tax Payable only when
            // Total Taxable Income is above 200000 and at most 500000.
            if (Common.ConvertToInt(SessionHelper.Current.FinYear) <= 2012)
            {
                if (salaryDetail.TotalITPayable != salaryDetail.TaxOnTotalIncome + salaryDetail.Surcharge + salaryDetail.EducationCess)
                {
                    isError = true;
                    errors.Add(CreateError(i + no, 118, SalaryDetailBulkColumnList.ColumnNames[118], "Amount is mismatching"));
                }
            }
            else
            {
                // Base credit: 2000 before 2016, 5000 for 2016 and 2500 after. Some branches below
                // replace it.
                if (Common.ConvertToInt(SessionHelper.Current.FinYear) < 2016)
                {
                    salaryDetail.CreditUS87A = 2000.00;
                }
                else if (Common.ConvertToInt(SessionHelper.Current.FinYear) == 2016)
                {
                    salaryDetail.CreditUS87A = 5000.00;
                }
                else
                {
                    salaryDetail.CreditUS87A = 2500.00;
                }
                // Outside this income range, the credit is 0 and Total Tax Payable is not
                // recomputed.
                if (salaryDetail.TotalTaxableIncome > 200000 && salaryDetail.TotalTaxableIncome <= 500000)
                {
                    double totalIncTax = 0;
                    // Placeholder PANs from 2015 on get no credit.
                    if ((currentEmployee.PAN == "PANAPPLIED" || currentEmployee.PAN == "PANINVALID" || currentEmployee.PAN == "PANNOTAVBL") && Common.ConvertToInt(SessionHelper.Current.FinYear) > 2014)
                    {
                        salaryDetail.CreditUS87A = 0;
                        // Total Taxable Income is above 200000 here, so the divisor is never zero.
                        // Below a 20% effective rate no cess is added: tax of 30000 on 300000
                        // income is 10%, giving tax + surcharge.
                        if (salaryDetail.TaxOnTotalIncome / salaryDetail.TotalTaxableIncome * 100 < 20)
                        {
                            totalIncTax = salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A) + salaryDetail.Surcharge;

                        }
                        else
                        {

                            // At 20% or above, cess is 4% of tax from 2018 and 3% before that.
                            if (Common.ConvertToInt(SessionHelper.Current.FinYear) >= 2018)
                            {
                                totalIncTax = salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A) + (salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A)) * 0.04 + salaryDetail.Surcharge;
                            }
                            else
                            {
                                totalIncTax = salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A) + (salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A)) * 0.03 + salaryDetail.Surcharge;
                            }
                        }
                    }
                    else if (Common.ConvertToInt(SessionHelper.Current.FinYear) < 2017)
                    {
                        // The credit is capped at the tax. FinYear 2015 with tax 1500 uses a
                        // credit of 1500, leaving only the surcharge. FinYear 2015 with tax 5000
                        // and credit 2000 gives 3000 + 90 = 3090 plus surcharge.
                        if (salaryDetail.TaxOnTotalIncome < salaryDetail.CreditUS87A)
                        {
                            salaryDetail.CreditUS87A = salaryDetail.TaxOnTotalIncome;
                        }
                        if (Common.ConvertToInt(SessionHelper.Current.FinYear) >= 2018)
                        {
                            totalIncTax = salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A) + (salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A)) * 0.04 + salaryDetail.Surcharge;
                        }
                        else
                        {
                            totalIncTax = salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A) + (salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A)) * 0.03 + salaryDetail.Surcharge;
                        }
                    }
                    else if (Common.ConvertToInt(SessionHelper.Current.FinYear) >= 2017 && Common.ConvertToInt(SessionHelper.Current.FinYear) <= 2018 && salaryDetail.TotalTaxableIncome <= 350000)
                    {
                        // FinYears 2017 and 2018 give the 2500 credit only up to 350000 taxable
                        // income: FinYear 2017 with tax 5000 gives 2500 + 75 = 2575.
                        if (salaryDetail.TaxOnTotalIncome < salaryDetail.CreditUS87A)
                        {
                            salaryDetail.CreditUS87A = salaryDetail.TaxOnTotalIncome;
                        }
                        if (Common.ConvertToInt(SessionHelper.Current.FinYear) >= 2018)
                        {
                            totalIncTax = salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A) + (salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A)) * 0.04 + salaryDetail.Surcharge;
                        }
                        else
                        {
                            totalIncTax = salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A) + (salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A)) * 0.03 + salaryDetail.Surcharge;
                        }
                    }
                    else if (Common.ConvertToInt(SessionHelper.Current.FinYear) >= 2019 && salaryDetail.TotalTaxableIncome <= 500000)
                    {
                        // From 2019 the credit is 12500, capped at the tax. Tax of 10000 on 450000
                        // leaves 0, so Total Tax Payable must equal the surcharge alone.
                        salaryDetail.CreditUS87A = 12500;
                        if (salaryDetail.TaxOnTotalIncome < salaryDetail.CreditUS87A)
                        {
                            salaryDetail.CreditUS87A = salaryDetail.TaxOnTotalIncome;
                        }
                        if (Common.ConvertToInt(SessionHelper.Current.FinYear) >= 2018)
                        {
                            totalIncTax = salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A) + (salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A)) * 0.04 + salaryDetail.Surcharge;
                        }
                        else
                        {
                            totalIncTax = salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A) + (salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A)) * 0.03 + salaryDetail.Surcharge;
                        }
                    }
                    else
                    {
                        // FinYear 2017 or 2018 above 350000: no credit, so the total is tax plus
                        // cess plus surcharge.
                        salaryDetail.CreditUS87A = 0;
                        if (Common.ConvertToInt(SessionHelper.Current.FinYear) >= 2018)
                        {
                            totalIncTax = salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A) + (salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A)) * 0.04 + salaryDetail.Surcharge;
                        }
                        else
                        {
                            totalIncTax = salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A) + (salaryDetail.TaxOnTotalIncome - Math.Min(salaryDetail.TaxOnTotalIncome, salaryDetail.CreditUS87A)) * 0.03 + salaryDetail.Surcharge;
                        }
                    }

                    // Rounded to whole units with halves away from zero, so 2574.5 becomes 2575.
                    if (salaryDetail.TotalITPayable != Math.Round(totalIncTax, MidpointRounding.AwayFromZero))
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 118, SalaryDetailBulkColumnList.ColumnNames[118], "Amount is mismatching"));
                    }
                }
                else
                {
                    // No rebate is recorded outside the 200000 to 500000 range.
                    salaryDetail.CreditUS87A = 0;
                }
            }
            // Net Tax Payable must equal Total Tax Payable minus Section 89 relief exactly: 52000
            // − 2000 needs 50000.
            if (salaryDetail.NetTaxPayable != salaryDetail.TotalITPayable - salaryDetail.ReliefUnderSection89)
            {
                isError = true;
                errors.Add(CreateError(i + no, 124, SalaryDetailBulkColumnList.ColumnNames[124], "Amount is mismatching"));
            }

            // If any of val, val2, val3 or the three fund amounts is filled, each blank one is
            // reported. val, val2 and val3 hold the last text read into them above.
            if (val.Length != 0 || val2.Length != 0 || val3.Length != 0 || amtRePaid.Length != 0 || safTaxRate.Length != 0 || taxDeducted.Length != 0)
            {
                if (val.Length == 0 || val2.Length == 0 || val3.Length == 0 || amtRePaid.Length == 0 || safTaxRate.Length == 0 || taxDeducted.Length == 0)
                {
                    if (val.Length == 0)
                    {
                        // For the three text cells, an error is raised only when repaid, rate and
                        // tax deducted each parse above zero, with a blank one counting as "1". A
                        // repaid amount of 0 therefore suppresses these errors.
                        if (Convert.ToDouble((amtRePaid == "" ? "1" : amtRePaid)) > 0)
                        {
                            if (Convert.ToDouble((safTaxRate == "" ? "1" : safTaxRate)) > 0)
                            {
                                if (Convert.ToDouble((taxDeducted == "" ? "1" : taxDeducted)) > 0)
                                {
                                    isError = true;
                                    errors.Add(CreateError(i + no, 156, SalaryDetailBulkColumnList.ColumnNames[156], "Specify Name of the superannuation fund"));
                                }
                            }
                        }
                    }
                    if (val2.Length == 0)
                    {
                        if (Convert.ToDouble((amtRePaid == "" ? "1" : amtRePaid)) > 0)
                        {
                            if (Convert.ToDouble((safTaxRate == "" ? "1" : safTaxRate)) > 0)
                            {
                                if (Convert.ToDouble((taxDeducted == "" ? "1" : taxDeducted)) > 0)
                                {
                                    isError = true;
                                    errors.Add(CreateError(i + no, 157, SalaryDetailBulkColumnList.ColumnNames[157], "Specify Contribution From Date"));
                                }
                            }
                        }
                    }
                    if (val3.Length == 0)
                    {
                        if (Convert.ToDouble((amtRePaid == "" ? "1" : amtRePaid)) > 0)
                        {
                            if (Convert.ToDouble((safTaxRate == "" ? "1" : safTaxRate)) > 0)
                            {
                                if (Convert.ToDouble((taxDeducted == "" ? "1" : taxDeducted)) > 0)
                                {
                                    isError = true;
                                    errors.Add(CreateError(i + no, 158, SalaryDetailBulkColumnList.ColumnNames[158], "Specify Contribution To Date"));
                                }
                            }
                        }
                    }
                    // The three amount cells are reported whenever blank, with no zero test.
                    if (amtRePaid.Length == 0)
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 159, SalaryDetailBulkColumnList.ColumnNames[159], "Specify Contribution Repaid"));
                    }
                    if (safTaxRate.Length == 0)
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 160, SalaryDetailBulkColumnList.ColumnNames[160], "Specify Average tax rate"));
                    }
                    if (taxDeducted.Length == 0)
                    {
                        isError = true;
                        errors.Add(CreateError(i + no, 161, SalaryDetailBulkColumnList.ColumnNames[161], "Specify Name of the superannuation fund"));
                    }
                }
            }

            // A furnished perk value needs a positive cost of furniture.
            if (salaryDetail.PerkFurnishedValue > 0 && salaryDetail.CostOfFurniture <= 0)
            {
                isError = true;
                errors.Add(CreateError(i + no, 128, SalaryDetailBulkColumnList.ColumnNames[128], "Since perk-furnished value is specified;Cost of furniture should also be specified"));
            }

            // The furniture perquisite must equal 10% of cost plus rentals, rounded to 2 places: a
            // cost of 50000 and rentals of 3000 need 8000.
            if (salaryDetail.PerquisiteValueOfFurniture != Math.Round(salaryDetail.CostOfFurniture * 0.1 + salaryDetail.FurnitureRentals, 2))
            {
                isError = true;
                errors.Add(CreateError(i + no, 130, SalaryDetailBulkColumnList.ColumnNames[130], "Amount should be 10% of Cost of Furniture and sum of Furniture rentals"));
            }
            // The furnished total must equal the furnished value plus the furniture perquisite
            // exactly.
            if (salaryDetail.PerkFurnishedTotal != salaryDetail.PerkFurnishedValue + salaryDetail.PerquisiteValueOfFurniture)
            {
                isError = true;
                errors.Add(CreateError(i + no, 131, SalaryDetailBulkColumnList.ColumnNames[131], "Amount is mismatching"));
            }

            // The unfurnished and furnished values cannot both be positive.
            if (salaryDetail.PerkWhereAccIsUnfurnished > 0 && salaryDetail.PerkFurnishedTotal > 0)
            {
                isError = true;
                errors.Add(CreateError(i + no, 126, SalaryDetailBulkColumnList.ColumnNames[126], "Either mention Perk-Where accomodation in unfurnished or furnished details"));
            }
            double accommodationPerk = 0;
            // The unfurnished value is used when it is nonzero, otherwise the furnished total.
            // Value of perquisites must equal that amount minus rent paid: 60000 − 12000 needs
            // 48000.
            accommodationPerk = salaryDetail.PerkWhereAccIsUnfurnished != 0 ? salaryDetail.PerkWhereAccIsUnfurnished : salaryDetail.PerkFurnishedTotal;
            if (salaryDetail.ValueOfPerquisites != accommodationPerk - salaryDetail.RentPaidByEmployee)
            {
                isError = true;
                errors.Add(CreateError(i + no, 133, SalaryDetailBulkColumnList.ColumnNames[133], "Amount is mismatching"));
            }

            // Taxable Perquisites must equal the seven parts exactly. With 48000 of accommodation
            // and nothing else, it must read 48000.
            if (salaryDetail.TaxablePerquisites != salaryDetail.ValueOfPerquisites + salaryDetail.Conveyance + salaryDetail.Remuneration + salaryDetail.TaxableLTC + salaryDetail.OtherBenefits + salaryDetail.PFInExcessOf12Perc + salaryDetail.ExcessInterestCredited)
            {
                isError = true;
                errors.Add(CreateError(i + no, 21, SalaryDetailBulkColumnList.ColumnNames[21], "Amount is mismatching"));
            }

            // branchCode still holds what ValidateBranchCode produced for this row's column 0.
            salaryDetail.BranchID = Convert.ToInt32(branchCode);
            int dedcode = 0;
            int empIndex = 0;
            // Finds the stored employee by serial number. FindIndex returns -1 when none matches.
            empIndex = employees.FindIndex(emp => emp.SerialNumber == currentEmployee.SerialNumber);
            dedExisting = new Deduction();

            if (empIndex != -1)
            {
                dedcode = employees[empIndex].DeducteeID;
                // A matched employee's stored TDS details are loaded. Otherwise the fresh
                // Deduction created above is used.
                dedExisting = new SalaryDetailsFacade().GetTDSDetails(dedcode, 1,SessionHelper.Current.IsAuditTrial);
            }
            // TotalTDS now also includes the stored TDS of a matched employee.
            salaryDetail.TotalTDS = salaryDetail.TotalTDS + dedExisting.TaxDeducted;

            // TaxPayable = |round((Net − TotalTDS) / 10) × 10|, and Math.Round rounds halves to
            // even here. 5437 gives 543.7, then 544, then 5440, while 5425 gives 542.5, then 542,
            // then 5420. A negative difference such as −3000 is stored as 3000.
            salaryDetail.TaxPayable = Math.Abs(Math.Round((salaryDetail.NetTaxPayable - salaryDetail.TotalTDS) / 10) * 10);
            #endregion

            currentSalary.salaryDetails = salaryDetail;
            // Only rows reached while isError is still false are added.
            if (!isError)
            {
                salaryDetails.Add(currentSalary);
            }
            i++;
        }



        // Any error from any row fails the whole import with a false return.
        if (errors.Count > 0)
        {
            #region Validation
            DataSet dsErrors = new DataSet();
            // ListConvertor builds a DataSet from the list using its element type, ErrorList. The
            // first table is copied so it can be added to a new DataSet.
            DataTable dtErrors = Jalsano.Framework.Utils.ListConvertor.ConvertToDataSet(errors.GetType().GetGenericArguments()[0], errors).Tables[0].Copy();
            // The table name follows the import option selected on the page: "Errors" when
            // rdbSalaryBulkImport is checked, "SalaryErrorList" otherwise.
            if (rdbSalaryBulkImport.Checked)
            {
                dtErrors.TableName = "Errors";
            }
            else
            {
                dtErrors.TableName = "SalaryErrorList";
            }
            dsErrors.Tables.Add(dtErrors);
            // GenerateErrorFile receives the errors and the path of the uploaded file.
            GenerateErrorFile(dsErrors, filepath);
            errorMessage = "Invalid data found in uploaded file";
            return false;
            #endregion
        }
        else
        {
            // With no errors, every row read was kept, so an empty list means no data row was read
            // at all.
            if (salaryDetails.Count() > 0)
            {
                // Cross-row check on the accepted records. Its result replaces the error list and
                // is reported the same way.
                errors = ValidateDuplicateRecords(salaryDetails);
                if (errors.Count > 0)
                {
                    DataSet dsErrors = new DataSet();
                    DataTable dtErrors = Jalsano.Framework.Utils.ListConvertor.ConvertToDataSet(errors.GetType().GetGenericArguments()[0], errors).Tables[0].Copy();
                    if (rdbSalaryBulkImport.Checked)
                    {
                        dtErrors.TableName = "Errors";
                    }
                    else
                    {
                        dtErrors.TableName = "SalaryErrorList";
                    }
                    dsErrors.Tables.Add(dtErrors);
                    GenerateErrorFile(dsErrors, filepath);
                    errorMessage = "Invalid data found in uploaded file";
                    return false;
                }
            }
            else
            {
                errorMessage = "Records are not available to import";
                return false;
            }
            // Success: no cell, sum or duplicate errors were found.
            errorMessage = "";
            return true;
        }
    }
}
