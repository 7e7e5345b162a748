/*
 * Validates and imports Form 15G/15H declarations from two pipe-delimited text files: basic.txt,
 * with one declarant per line, and income.txt, with income lines per declarant. ImportForm15GH
 * reads each path in a comma-separated list and builds a Form15HBasic or Form15HIncome for every
 * line. Each bad field adds a CreateErrorF15GH entry and sets the page-level hasError flag. Basic
 * lines register branch-customer keys, which income lines must match later. If any error was
 * recorded, it writes the error file and returns false. Otherwise, in Form 15G/H file mode, it
 * sends rows to the bulk import methods in batches of 10000; in other modes it queues a background
 * import.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using Ionic.Zip;
using Excel;
using System.Messaging;

using Jalsano.Framework.Security.Service;
using Jalsano.Framework;
using Jalsano.Framework.Assistance.Log;

using Jalsano.TDS.Facade;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.DataObjects;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessObjects.Form15GH;
#endregion

/// <summary>
/// Summary description for Customization_Import_F005.
/// </summary>
public partial class Customization_Import_F005 : BasePage
{
    // Part of CR - 5429
    private bool ImportForm15GH(List<Jalsano.TDS.BusinessObjects.ErrorList> errorList, string path)
    {
        // Audit Fields
        CreatedDateToStore = DateTime.Now;

        // The caller builds this list as "<dir>\basic.txt,<dir>\income.txt", with basic always
        // first. That order means every basic key already exists when the income lines are checked
        // against it.
        string[] pathList = path.Split(',');

        // Fields inside a line are separated by '|'. Each line's first character is dropped before
        // splitting.
        char[] delimiterChars = { '|' };

        // Create List for all Data to be upload
        List<Form15HBasic> allData = new List<Form15HBasic>();
        // This list and InvalidPanIncome feed the excluded-records file written after parsing when
        // InvalidPan is non-empty.
        List<Form15HBasic> InvalidPan = new List<Form15HBasic>();
        List<Form15HIncome> Income = new List<Form15HIncome>();
        List<Form15HIncome> InvalidPanIncome = new List<Form15HIncome>();

        // Holds keys of the form "<BranchCode>-<CustomerID>" from basic.txt, for example "101-C1".
        // It detects a customer repeated within the file and lets income lines confirm that their
        // customer appears in basic.txt.
        Dictionary<string, string> CustomerIDs = new Dictionary<string, string>();
        // Holds "<BranchCode>-<CustomerID>" for basic lines whose PAN matched a stored PAN for the
        // same branch. Income lines check this dictionary first.
        Dictionary<string, string> PANNoValid = new Dictionary<string, string>();
        // Holds "<BranchCode>-<PAN>" for PANs with no stored match. A second basic line with the
        // same branch and PAN is reported as a duplicate.
        Dictionary<string, string> PANNoInvalid = new Dictionary<string, string>();
        // Stored PANs are loaded once, before any line is read. Every basic line then filters this
        // dictionary by a key containing "<BranchID>-<PAN>".
        Dictionary<string, string> PANFromDB = new Form15GHImportFacade().GetAllPan();

        // Files are recognised only by their name after the last backslash. A path named anything
        // other than basic.txt or income.txt is skipped in this loop.
        for (int i = 0; i < pathList.Length; i++)
        {
            if (pathList[i].Substring(pathList[i].LastIndexOf("\\") + 1) == "basic.txt")
            {
                // The whole file is read into memory, and k+1 is the 1-based line number used in
                // every error entry.
                string[] lines = File.ReadAllLines(pathList[i]);
                for (int k = 0; k < lines.Length; k++)
                {
                    // Every property starts with an empty or zero default, so a field that fails
                    // validation leaves its default in the row instead of a partial value.
                    Form15HBasic item = new Form15HBasic();

                    item.CustomerID = string.Empty;
                    item.AssesseeName = string.Empty;
                    item.AssesseePAN = string.Empty;
                    item.AssesseeDOB = Common.DefaultDate;
                    item.Status = 0;
                    item.ResStatus = string.Empty;
                    item.FlatDoorNo = string.Empty;
                    item.PremisesName = string.Empty;
                    item.RoadOrStreet = string.Empty;
                    item.LocalityOrArea = string.Empty;
                    item.CityOrTownOrDistrict = string.Empty;
                    item.StateCode = 0;
                    item.PinCode = string.Empty;
                    item.EmailID = string.Empty;
                    item.MobileNo = string.Empty;
                    item.TaxAssessedFlag = string.Empty;
                    item.LatestAsstYR = 0;
                    item.EstimatedINC = 0;
                    item.EstimatedTotalIncPY = 0;
                    item.TotalNoOfForm15H = 0;
                    item.AggregateAMTForm15H = 0;
                    item.UniqueIDNumber = string.Empty;
                    item.DeclarationDate = Common.DefaultDate;
                    item.AmtToIncPaid = 0;
                    item.DateIncPaid = Common.DefaultDate;
                    item.Forn15GH = string.Empty;
                    item.STDCode = string.Empty;
                    item.PhoneNo = string.Empty;

                    // For example, "|101|C1|NAME|..." becomes the fields "101", "C1", "NAME", and
                    // so on. The body reads the fields in a fixed order, advancing j by hand, and
                    // reports j+1 as the 1-based field number.
                    string[] fields = lines[k].Substring(1).Split(delimiterChars);
                    for (int j = 0; j < fields.Length; j++)
                    {
                        #region BranchCode

                        // A branch code leads the line only in Form 15G/H file mode. In other
                        // modes the first field is read as the customer ID, and BranchCode and
                        // BranchID are never assigned from the line.
                        if (rdbForm15GHFileImport.Checked)
                        {
                            // Compare By Branch Code 
                            string branchCode = fields[j].Trim();

                            if (!string.IsNullOrEmpty(branchCode))
                            {
                                int codeSpecified;
                                // The code must parse as an integer before it is looked up. "10A"
                                // is reported as invalid without any search of branches.
                                if (!int.TryParse(branchCode, out codeSpecified))
                                {
                                    hasError = true;
                                    errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify valid Branch Code."));
                                }
                                else
                                {
                                    // Matching uses the string as typed, after trimming, against
                                    // branch.Code. "0101" and "101" are therefore different codes
                                    // even though both parse to 101.
                                    int branchindex = branches.FindIndex(branch => branch.Code == branchCode);
                                    if (branchindex == -1)
                                    {
                                        hasError = true;
                                        errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Branch Code (" + branchCode + ") doesn't exist"));
                                    }
                                    else
                                    {
                                        // Get the branch Code
                                        item.BranchCode = branchCode;
                                        // Repeats the same search to take the matched branch's ID,
                                        // which the PAN lookup uses later. The branch code itself
                                        // is used in the in-file duplicate keys.
                                        item.BranchID = branches[branches.FindIndex(branch => branch.Code == branchCode)].ID;
                                    }
                                }
                            }
                            else
                            {
                                hasError = true;
                                errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify Branch Code."));
                            }
                            // Steps past the branch code, so the customer ID is read from the next
                            // field only when a branch code was consumed.
                            j++;
                        }

                        #endregion

                        #region Customer ID

                        string CustomerId = fields[j].Trim();

                        if (CustomerId.Length > 0)
                        {
                            // Rejects IDs that fail ValidateAlphaNumeric or are 21 characters or
                            // longer, so accepted IDs have 1 to 20 characters.
                            if (!ValidateAlphaNumeric(CustomerId) || CustomerId.Length >= 21)
                            {
                                hasError = true;
                                errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify Customer ID length should be less Then 21"));
                            }
                            else
                            {
                                // Keys include the branch code, so "C1" under branch 101 and "C1"
                                // under branch 102 are both allowed. A second "101-C1" line is
                                // reported and its CustomerID stays empty.
                                if (CustomerIDs.ContainsKey(item.BranchCode + "-" + CustomerId))
                                {
                                    hasError = true;
                                    errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specified Customer ID (" + CustomerId + ") record already exist in text file"));
                                }
                                else
                                {
                                    item.CustomerID = CustomerId;
                                    if (!CustomerIDs.ContainsKey(item.BranchCode + "-" + CustomerId))
                                    {
                                        CustomerIDs.Add(item.BranchCode + "-" + CustomerId, CustomerId);
                                    }
                                }
                            }
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify Customer ID"));
                        }

                        #endregion

                        j++;
                        #region Customer Name
                        string CustomerName = fields[j].Trim();
                        // The name is required and stored trimmed only if it passes
                        // ValidateAlphaNumeric and has at most 75 characters. A 76-character name
                        // produces the length error.
                        if (CustomerName.Trim().Length > 0)
                        {
                            if (ValidateAlphaNumeric(CustomerName))
                            {
                                if (CustomerName.Trim().Length <= 75)
                                {
                                    item.AssesseeName = CustomerName.Trim();
                                }
                                else
                                {
                                    hasError = true;
                                    errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Customer Name should be less than 75 characters"));
                                }
                            }
                            else
                            {
                                hasError = true;
                                errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify Valid Customer Name"));
                            }
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify Customer Name"));
                        }

                        #endregion
                        j++;
                        #region Assessee PAN

                        // The PAN is upper-cased before validation, so a lower-case PAN in the
                        // file is checked and stored in upper case.
                        string pan = fields[j].Trim().ToUpper();
                        if (pan.Trim().Length == 0)
                        {
                            hasError = true;
                            errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify PAN"));
                        }
                        else if (ValidatePAN(pan).Length == 0)
                        {
                            // Filters stored entries whose key contains "<BranchID>-<PAN>" and
                            // collects their values. The lookup is by branch ID, while the in-file
                            // dictionaries are keyed by branch code.
                            string[] panMatches = PANFromDB.Where(q => q.Key.Contains((Convert.ToString(item.BranchID) + "-" + pan))).Select(q => q.Value).ToArray();
                            if (panMatches.Count() != 0)
                            {
                                // When stored entries match but none has this exact PAN as its
                                // value, no error is recorded and AssesseePAN stays empty.
                                if (panMatches.Contains(pan))
                                {
                                    item.AssesseePAN = pan.Trim().ToUpper();
                                    // Marks this branch-customer pair as confirmed, so its income
                                    // lines are accepted without consulting CustomerIDs.
                                    if (!PANNoValid.ContainsKey(item.BranchCode + "-" + CustomerId))
                                    {
                                        PANNoValid.Add(item.BranchCode + "-" + CustomerId, CustomerId);
                                    }
                                }
                            }
                            else
                            {
                                // With no stored match, the first occurrence of a branch-PAN pair
                                // in the file is accepted and remembered. Later lines with the
                                // same pair are rejected as repeated customer details.
                                if (PANNoInvalid.ContainsKey(item.BranchCode + "-" + pan))
                                {
                                    hasError = true;
                                    errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specified Customer Detail is already present in import file in another line"));
                                }
                                else
                                {
                                    if (!PANNoInvalid.ContainsKey(item.BranchCode + "-" + pan))
                                    {
                                        PANNoInvalid.Add(item.BranchCode + "-" + pan, pan);
                                    }
                                    item.AssesseePAN = pan.Trim().ToUpper();
                                }
                            }
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "PAN is invalid"));
                        }

                        #endregion
                        j++;
                        #region Form Code
                        string Form = fields[j].Trim();
                        if (Form.Length > 0)
                        {
                            // The comparison is exact and case-sensitive after trimming, so "g" is
                            // rejected. The same trimmed value later decides whether date of birth
                            // is required.
                            if (Form == "H" || Form == "G")
                            {
                                item.Forn15GH = Form;
                            }
                            else
                            {
                                hasError = true;
                                errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify 'G' for Form 15G or 'H' for Form 15H"));
                            }

                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify 'G' for Form 15G or 'H' for Form 15H"));
                        }
                        #endregion
                        j++;
                        #region FlatDoorNo
                        // Address parts are kept untrimmed for ValidateLength and
                        // ValidateAlphaNumeric, and stored trimmed once both pass.
                        string FlatNo = fields[j];
                        if (FlatNo.Trim().Length > 0)
                        {
                            // ValidateLength applies the "Address" rule to the flat number,
                            // premises name, road, locality and city.
                            if (ValidateLength(FlatNo, "Address"))
                            {
                                if (ValidateAlphaNumeric(FlatNo))
                                {
                                    item.FlatDoorNo = FlatNo.Trim();
                                }
                                else
                                {
                                    hasError = true;
                                    errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify Valid Flat/DoorNo."));
                                }
                            }
                            else
                            {
                                hasError = true;
                                errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Flat/DoorNo. should be of 25 characters"));
                            }
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify Valid Flat/DoorNo."));
                        }

                        #endregion
                        j++;
                        #region Premises Name
                        string PremisesName = fields[j];
                        // Premises name is optional. A blank field stores an empty string with no
                        // error, whereas a non-blank value must still pass the length and
                        // character checks.
                        if (PremisesName.Trim().Length > 0)
                        {
                            if (ValidateLength(PremisesName, "Address"))
                            {
                                if (ValidateAlphaNumeric(PremisesName))
                                {
                                    item.PremisesName = PremisesName.Trim();
                                }
                                else
                                {
                                    hasError = true;
                                    errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify Valid Premises Name"));
                                }
                            }
                            else
                            {
                                hasError = true;
                                errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Premises Name should be of 25 characters"));
                            }
                        }
                        else
                        {
                            item.PremisesName = string.Empty;
                        }

                        #endregion
                        j++;
                        #region RoadOrStreet
                        string RoadOrStreet = fields[j];
                        // Road or street is optional in the same way as premises name.
                        if (RoadOrStreet.Trim().Length > 0)
                        {
                            if (ValidateLength(RoadOrStreet, "Address"))
                            {
                                if (ValidateAlphaNumeric(RoadOrStreet))
                                {
                                    item.RoadOrStreet = RoadOrStreet.Trim();
                                }
                                else
                                {
                                    hasError = true;
                                    errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify Valid Road Or Street"));
                                }
                            }
                            else
                            {
                                hasError = true;
                                errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Road Or Street should be of 25 characters"));
                            }
                        }
                        else
                        {
                            item.RoadOrStreet = string.Empty;
                        }

                        #endregion
                        j++;
                        #region LocalityOrArea
                        string Locality = fields[j];
                        // Locality is required: a blank field is an error, unlike premises and
                        // road.
                        if (Locality.Trim().Length > 0)
                        {
                            if (ValidateLength(Locality, "Address"))
                            {
                                if (ValidateAlphaNumeric(Locality))
                                {
                                    item.LocalityOrArea = Locality.Trim();
                                }
                                else
                                {
                                    hasError = true;
                                    errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify Valid Locality Or Area"));
                                }
                            }
                            else
                            {
                                hasError = true;
                                errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Locality Or Area should be of 25 characters"));
                            }
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify Locality Or Area"));
                        }

                        #endregion
                        j++;
                        #region CityOrTownOrDistrict
                        string City = fields[j];
                        if (City.Trim().Length > 0)
                        {
                            // City is required but is never rejected for length. When
                            // ValidateLength fails, the trimmed value is cut to its first 25
                            // characters and stored.
                            if (ValidateLength(City, "Address"))
                            {
                                item.CityOrTownOrDistrict = City.Trim();
                            }
                            else
                            {
                                item.CityOrTownOrDistrict = City.Trim().Substring(0, 25);
                            }
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify City"));
                        }

                        #endregion
                        j++;
                        #region State
                        string State = fields[j].Trim();
                        if (State.Trim().Length > 0)
                        {
                            int StateCode;
                            // The state field must parse as an integer and then pass
                            // ValidateStateCode. Either failure leaves StateCode at 0.
                            if (!int.TryParse(State, out StateCode))
                            {
                                hasError = true;
                                errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify State Code should be 2 Digits"));
                            }
                            else
                            {
                                if (ValidateStateCode(Convert.ToInt32(StateCode)))
                                {
                                    item.StateCode = Convert.ToInt32(StateCode);
                                }
                                else
                                {
                                    hasError = true;
                                    errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify Valid State Code"));
                                }
                            }
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify State Code"));
                        }

                        #endregion
                        j++;
                        #region PinCode
                        string PinCode = fields[j].Trim();
                        if (PinCode.Length > 0)
                        {
                            int codeSpecified;
                            // The PIN must parse as an integer before the "Pincode" length rule is
                            // applied. It is stored as the original trimmed string, so leading
                            // zeros survive.
                            if (int.TryParse(PinCode, out codeSpecified))
                            {
                                if (ValidateLength(PinCode, "Pincode"))
                                {
                                    item.PinCode = PinCode;
                                }
                                else
                                {
                                    hasError = true;
                                    errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "PIN code should be of 6 Digits"));
                                }
                            }
                            else
                            {
                                hasError = true;
                                errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify valid PIN code."));
                            }
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify valid PIN code."));
                        }

                        #endregion
                        j++;
                        #region Email ID
                        // Email is optional. A blank value is stored as an empty string. A
                        // non-blank value is stored upper-cased only when ValidateEmailID returns
                        // an empty message; otherwise that message becomes the error text.
                        string Email = fields[j];
                        string emailError = string.Empty;
                        if (Email.Trim().Length > 0)
                        {
                            emailError = ValidateEmailID(Email);
                            if (emailError.Length == 0)
                            {
                                item.EmailID = Email.Trim().ToUpper();
                            }
                            else
                            {
                                hasError = true;
                                errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), emailError));
                            }
                        }
                        else
                        {
                            item.EmailID = Email.Trim().ToUpper();
                        }

                        #endregion
                        j++;
                        #region MobileNo
                        // The mobile number is required, must not start with '0', and must satisfy
                        // the "MobileNo" length rule. No numeric parse is done here.
                        string Mobile = fields[j].Trim();
                        if (Mobile.Length > 0)
                        {
                            if (Mobile.Substring(0, 1) != "0")
                            {
                                if (ValidateLength(Mobile, "MobileNo"))
                                {
                                    item.MobileNo = Mobile;
                                }
                                else
                                {
                                    hasError = true;
                                    errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Mobile No. should be of 10 Digits"));
                                }
                            }
                            else
                            {
                                hasError = true;
                                errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "First Digit of Mobile No. should not be Zero"));
                            }
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Mobile No. cannot be blank"));
                        }

                        #endregion
                        j++;
                        #region DateOfBirth
                        string DOB = fields[j].Trim();
                        // Date of birth is checked only when the form code is exactly "H". For "G"
                        // or an invalid code, the field is read but ignored and AssesseeDOB keeps
                        // Common.DefaultDate.
                        if (Form == "H")
                        {
                            if (DOB.Trim().Length > 0)
                            {
                                bool _isValidDOB;
                                // ValidateDOB returns either a date string that Convert.ToDateTime
                                // can parse or, when the out flag is false, an error message used
                                // directly as the error text.
                                string _dobResult = ValidateDOB(DOB, out _isValidDOB);

                                if (_isValidDOB)
                                {
                                    item.AssesseeDOB = Convert.ToDateTime(_dobResult);
                                }
                                else
                                {
                                    hasError = true;
                                    errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), _dobResult));
                                }
                            }
                            else
                            {
                                hasError = true;
                                errorList.Add(CreateErrorF15GH((k + 1), "Basic", (j + 1).ToString(), "Specify Date Of Birth"));
                            }
                        }
                        #endregion
                    }
                    // Every line's item is kept even when it has errors. The later hasError check
                    // stops the import before any row is written.
                    allData.Add(item);
                }
            }

            // This is a separate check rather than an else, but a path can match only one of the
            // two names.
            if (pathList[i].Substring(pathList[i].LastIndexOf("\\") + 1) == "income.txt")
            {
                string[] lines = File.ReadAllLines(pathList[i]);
                for (int k = 0; k < lines.Length; k++)
                {
                    Form15HIncome item = new Form15HIncome();

                    item.DetailID = 0;
                    item.DeducteeID = 0;
                    item.CustomerID = string.Empty;
                    item.IdentificationNo = string.Empty;
                    item.SectionName = string.Empty;
                    item.AmtOfInc = 0;

                    // The income line format is branch code, customer ID, identification number,
                    // section and amount. The branch code is always present here, whatever the
                    // import mode.
                    string[] fields = lines[k].Substring(1).Split(delimiterChars);
                    for (int j = 0; j < fields.Length; j++)
                    {
                        #region BranchCode

                        // Compare By Branch Code 
                        string branchCode = fields[j].Trim();

                        // Branch validation mirrors the basic file and fills BranchCode and
                        // BranchID, which the customer lookup below and the later batch join rely
                        // on.
                        if (!string.IsNullOrEmpty(branchCode)) 
                        {
                            int codeSpecified;
                            if (!int.TryParse(branchCode, out codeSpecified))
                            {
                                hasError = true;
                                errorList.Add(CreateErrorF15GH((k + 1), "Income", (j + 1).ToString(), "Specify valid Branch Code."));
                            }
                            else
                            {
                                int branchindex = branches.FindIndex(branch => branch.Code == branchCode);
                                if (branchindex == -1)
                                {
                                    hasError = true;
                                    errorList.Add(CreateErrorF15GH((k + 1), "Income", (j + 1).ToString(), "Branch Code (" + branchCode + ") doesn't exist"));
                                }
                                else
                                {
                                    item.BranchCode = branchCode;
                                    item.BranchID = branches[branches.FindIndex(branch => branch.Code == branchCode)].ID; 
                                }
                            }
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateErrorF15GH((k + 1), "Income", (j + 1).ToString(), "Specify Branch Code."));
                        }

                        #endregion

                        #region Customer ID

                        j++;
                        string Customer = fields[j].Trim();

                        if (Customer.Length > 0)
                        {
                            if (!ValidateAlphaNumeric(Customer) || Customer.Length >= 21)
                            {
                                hasError = true;
                                errorList.Add(CreateErrorF15GH((k + 1), "Income", (j + 1).ToString(), "Specify Customer ID length should be less Then 21"));
                            }
                            else
                            {
                                // The first check is an exact key match against basic lines whose
                                // PAN matched a stored PAN.
                                string[] validPanCustomerIDs = PANNoValid.Where(q => q.Key == (Convert.ToString(item.BranchCode) + "-" + Customer)).Select(q => q.Value).ToArray();
                                if (validPanCustomerIDs.Count() != 0)
                                {
                                    item.CustomerID = Customer;
                                }
                                else
                                {
                                    // The fallback searches CustomerIDs for keys containing
                                    // "<BranchCode>-<Customer>", then requires a value equal to
                                    // the customer. For example, customer "C1" under branch 101
                                    // matches key "101-C12", but its value "C12" is not "C1", so
                                    // the line is rejected.
                                    string[] basicCustomerIDs = CustomerIDs.Where(q => q.Key.Contains((Convert.ToString(item.BranchCode) + "-" + Customer))).Select(q => q.Value).ToArray();
                                    if (basicCustomerIDs.Count() != 0)
                                    {
                                        if (basicCustomerIDs.Contains(Customer))
                                        {
                                            item.CustomerID = Customer;
                                        }
                                        else
                                        {
                                            hasError = true;
                                            errorList.Add(CreateErrorF15GH((k + 1), "Income", (j + 1).ToString(), "Specified Customer ID(" + Customer + ") should not be present in Basic Detail"));
                                        }
                                    }
                                    else
                                    {
                                        hasError = true;
                                        errorList.Add(CreateErrorF15GH((k + 1), "Income", (j + 1).ToString(), "Specified Customer ID(" + Customer + ") should not be present in Basic Detail"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateErrorF15GH((k + 1), "Income", (j + 1).ToString(), "Specify Customer ID"));
                        }
                        #endregion
                        j++;
                        #region IdentificationNo
                        string IdentificationNo = fields[j].Trim();
                        if (IdentificationNo.Trim().Length > 0)
                        {
                            // The identification number uses the "Nature" length rule and the
                            // alphanumeric check, and it is required.
                            if (ValidateLength(IdentificationNo, "Nature"))
                            {
                                if (ValidateAlphaNumeric(IdentificationNo))
                                {
                                    item.IdentificationNo = IdentificationNo.Trim();
                                }
                                else
                                {
                                    hasError = true;
                                    errorList.Add(CreateErrorF15GH((k + 1), "Income", (j + 1).ToString(), "Specify Identification number of relevant investment/account, etc."));
                                }
                            }
                            else
                            {
                                hasError = true;
                                errorList.Add(CreateErrorF15GH((k + 1), "Income", (j + 1).ToString(), "Identification number of relevant investment/account, etc. should be of 125 characters"));
                            }
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateErrorF15GH((k + 1), "Income", (j + 1).ToString(), "Specify Identification number of relevant investment/account, etc."));
                        }
                        #endregion
                        j++;
                        #region SectionName
                        string Section = fields[j].Trim();
                        if (Section.Trim().Length > 0)
                        {
                            bool _isValid;
                            // ValidateSection reports validity only through its out flag; its
                            // return value is not used.
                            ValidateSection(Section, out _isValid);
                            if (_isValid)
                            {
                                item.SectionName = Section;
                            }
                            else
                            {
                                hasError = true;
                                errorList.Add(CreateErrorF15GH((k + 1), "Income", (j + 1).ToString(), "Specify valid Section under Which tax is deductible."));
                            }
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateErrorF15GH((k + 1), "Income", (j + 1).ToString(), "Specify valid Section under Which tax is deductible."));
                        }
                        #endregion
                        j++;
                        #region AmtOfInc
                        string Amount = fields[j].Trim();
                        if (Amount.Trim().Length > 0)
                        {
                            int AmountInc;
                            // The amount must parse as a 32-bit int, so decimals, commas and
                            // values above int.MaxValue fail here. Parsed values must also pass
                            // the "Amount" length rule.
                            if (int.TryParse(Amount,out AmountInc))
                            {
                                if (ValidateLength(Amount, "Amount"))
                                {
                                    item.AmtOfInc = AmountInc;
                                }
                                else
                                {
                                    hasError = true;
                                    errorList.Add(CreateErrorF15GH((k + 1), "Income", (j + 1).ToString(), "Amount of income should be of 9 Digits."));
                                }
                            }
                            else
                            {
                                hasError = true;
                                errorList.Add(CreateErrorF15GH((k + 1), "Income", (j + 1).ToString(), "Specify valid Amount of income."));
                            }
                        }
                        else
                        {
                            hasError = true;
                            errorList.Add(CreateErrorF15GH((k + 1), "Income", (j + 1).ToString(), "Specify valid Amount of income."));
                        }
                        #endregion
                    }
                    // As with basic lines, the item is kept even if some fields failed.
                    Income.Add(item);
                }
            }
        }
        // When excluded-PAN rows exist, hasPanError tells btnImport_Click to offer the "Download
        // Excluded Records" link. The file is written beside the first path in the list.
        if (InvalidPan.Count > 0)
        {
            hasPanError = true;
            GenerateErrorTextFileF15GH(InvalidPan, InvalidPanIncome, pathList[0]);
        }
        // Any field error aborts the whole import before anything is written. The caller then also
        // shows its own failure alert.
        if (hasError)
        {
            GenerateErrorFileF15GH(errorList);
            ShowAlertMessage("Some Error(s) Found.Click on View Error(s) for more Details");
            return false;
        }

        // Part of CR - 5429
        if (rdbForm15GHFileImport.Checked)
        {
            // Bulk Copy by finding Difference 
            for (int i = 0; i < pathList.Length; i++)
            {
                // The file name selects which bulk method runs. Basic rows are always sent in
                // full, in batches, before the income pass of the same loop.
                if (pathList[i].Substring(pathList[i].LastIndexOf("\\") + 1) == "basic.txt")
                {
                    // Projects each basic row to only its CustomerID and BranchCode. These pairs
                    // are the keys that split the rows into batches.
                    List<Form15HBasic> CheckforDuplicate = allData.Select(all => new Form15HBasic() { CustomerID = all.CustomerID, BranchCode = all.BranchCode }).ToList();
                    // For insert 10000 records at a time.
                    int takenoOfRecords = 0;
                    // Batch size: 25000 rows go out as batches of 10000, 10000 and 5000. The
                    // fourth Skip(30000) yields nothing and ends the loop.
                    int startingRecords = 10000;
                    int loopCount = 1;
                    int recordCount = 0;
                    List<Form15HBasic> DuplicateEntry = null;
                    while (CheckforDuplicate.Skip(takenoOfRecords).Take(startingRecords).Count() > 0)
                    {
                        var SkipRecords = CheckforDuplicate.Skip(takenoOfRecords).Take(startingRecords);
                        // Joins the batch keys back to allData, comparing CustomerID in upper case
                        // and BranchCode trimmed and in upper case, and sorts the batch by
                        // CustomerID before the bulk insert.
                        DuplicateEntry = (from all in allData
                                          join Customer in SkipRecords on new { CustomerID = all.CustomerID.ToUpper(), BranchCode = all.BranchCode.Trim().ToUpper() } equals new { CustomerID = Customer.CustomerID.ToUpper(), BranchCode = Customer.BranchCode.ToUpper() }
                                          select all).OrderBy(item1 => item1.CustomerID).ToList();
                        recordCount += DuplicateEntry.Count();
                        // A failed batch stops the import at once and returns false. Batches sent
                        // before it are not undone here.
                        if (!BulkImportForm15GH(DuplicateEntry))
                        {
                            return false;
                        }
                        takenoOfRecords = takenoOfRecords + startingRecords;
                        loopCount = loopCount + DuplicateEntry.Count();
                    }
                    DuplicateEntry = null;
                }

                #region For Income
                // Income rows are imported for a file named income.txt or form15Hacs.txt.
                if (pathList[i].Substring(pathList[i].LastIndexOf("\\") + 1) == "income.txt" || pathList[i].Substring(pathList[i].LastIndexOf("\\") + 1) == "form15Hacs.txt")
                {
                    // Batches for income are cut from the basic rows' keys, not from the income
                    // rows. Each batch carries every income line whose branch and customer match
                    // one of those 10000 basic rows.
                    List<Form15HIncome> CheckforDuplicate = allData.Select(all => new Form15HIncome() { CustomerID = all.CustomerID, BranchCode = all.BranchCode }).ToList();
                    // For insert 10000 records at a time.
                    int takenoOfRecords = 0;
                    int startingRecords = 10000;
                    int loopCount = 1;
                    int recordCount = 0;
                    List<Form15HIncome> DuplicateEntry = null;
                    while (CheckforDuplicate.Skip(takenoOfRecords).Take(startingRecords).Count() > 0)
                    {
                        var SkipRecords = CheckforDuplicate.Skip(takenoOfRecords).Take(startingRecords);
                        string Ids = string.Empty;
                        foreach (var item in CheckforDuplicate.Skip(takenoOfRecords).Take(startingRecords))
                        {
                            Ids += "," + item;
                        }
                        // An income line whose branch-customer pair matches no basic row never
                        // appears in any batch and is not imported.
                        DuplicateEntry = (from all in Income
                                          join Customer in SkipRecords on new { CustomerID = all.CustomerID.ToUpper(), BranchCode = all.BranchCode.Trim().ToUpper() } equals new { CustomerID = Customer.CustomerID.ToUpper(), BranchCode = Customer.BranchCode.ToUpper() }
                                          select all).OrderBy(item1 => item1.CustomerID).ToList();
                        recordCount += DuplicateEntry.Count();
                        // As with basic rows, a failed income batch ends the import with false
                        // after earlier batches were already sent.
                        if (!BulkImportForm15GHIncome(DuplicateEntry))
                        {
                            return false;
                        }
                        takenoOfRecords = takenoOfRecords + startingRecords;
                        loopCount = loopCount + DuplicateEntry.Count();
                    }
                    DuplicateEntry = null;
                }
                #endregion
            }
        }
        else
        {
            // Update CurrentRequest To ReCreate view when Invalid Customer/ Current request for Successfully Import IN F15H/ Current Request for successfully import in F15G
            new F005_ImportFacade().UpdateCurReqForNew(Common.ConvertToInt(SessionHelper.Current.SelectedBranchID));
            // Outside Form 15G/H file mode, the import is queued instead of done inline.
            // UpdateCurReqForNew resets the branch's current request, the import button is
            // disabled, and Page_Load later reports progress from GetCurImportDetails.
            lblstatus.Text = "Under Progress...";
            btnImport.Enabled = false;
            SendMessageToQueue();
        }
        return true;

    }
}
