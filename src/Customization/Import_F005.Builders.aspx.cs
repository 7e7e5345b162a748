/*
 * Turns TDS import data into challans, deductee rows, deduction rows, grouping keys and numbering
 * records for the F005 import page. ChallanBuilder works on parsed LORVIBEXDeduction objects,
 * while the other helpers work on raw delimited lines: they split each line with the shared
 * seperator array and read fixed field positions. Those positions are 0 (branch code, with its
 * first character dropped by Substring(1)), 3 (PAN), 4 (name), 16 (deduction flag), 17 and 20 (the
 * two tax amounts) and 22 (customer reference). Amount lines are wrapped in stages, each builder
 * taking the previous result: BuildAmountRow, then BuildTaxRow, then BuildPanCheckRow, then
 * BuildDeductionDetail. Several helpers keep counters that they raise on every call, so the
 * numbers they hand out follow the order of the calls.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessObjects.Customization;
using Jalsano.Framework;
using BranchLineValues = BranchLine<int, string, int, string, string, string, string, int, string, string, string, string, string, int, string>;
using DeductionPair = DeductionSerialPair<Jalsano.TDS.BusinessObjects.Customization.LORVIBEXDeduction, DeductionCountRecord<string, int, int>>;
using DeductionPairRow = DeductionCountRowRecord<DeductionSerialPair<Jalsano.TDS.BusinessObjects.Customization.LORVIBEXDeduction, DeductionCountRecord<string, int, int>>, System.Data.DataRow>;
using DeductionRowValues = DeductionDetailRecord<int, int, int, int, int, int, int, string, string, string, string, string, double, double, double, double, double, System.DateTime, System.DateTime?, int, decimal?, decimal, double, decimal?, int, int, int, string, int, int, double, double, double, double, int, double, string, int, int, int?, int?, int?, string, int?, double?, double?, double?, System.DateTime?, System.DateTime?, int?, int?, int, int?, int, double?, double?, string, System.DateTime?, string, string, string, int?, int?, int?, int?, int, string>;
using SerialLine = DeductionSerialPair<string, BranchOtherRecord<string, int, int>>;
using SerialLineRow = CodeRowRecord<DeductionSerialPair<string, BranchOtherRecord<string, int, int>>, System.Data.DataRow>;
using IncomeTaxLine = AmountRow<CodeRowRecord<DeductionSerialPair<string, BranchOtherRecord<string, int, int>>, System.Data.DataRow>, decimal>;
using TaxLine = DeducteeAmountSum<AmountRow<CodeRowRecord<DeductionSerialPair<string, BranchOtherRecord<string, int, int>>, System.Data.DataRow>, decimal>, decimal>;
using CheckedTaxLine = DeducteeDetailFilter<DeducteeAmountSum<AmountRow<CodeRowRecord<DeductionSerialPair<string, BranchOtherRecord<string, int, int>>, System.Data.DataRow>, decimal>, decimal>, bool>;
using DeducteeValues = DeducteeLineRecord<int, string, string, string, string, string, string, string, string, string, string, string, string, string, int, int>;
using DeductorMatch = BranchDedFilter<BranchDedMatch<BranchMatch<NamePanDetailPair<NamePanBranchRecord<string, string, string>, DeducteeDetailRecord<string, string, string, string, string, string, string, string, string, string, string, string, string, int, int>>, System.Data.DataRow>, System.Data.DataRow>, bool>;
using DeducteeRowValues = DeducteeInsertRow<int, int, int, string, string, string, string, string, string, string, string, int, string, string, string, string>;
using DeductionDetailValues = DeductionDetailRow<int, int, int, int, int, int, int, string, string, string, string, string, decimal, double, decimal, decimal, decimal, System.DateTime, System.DateTime?, int, double, double, double, double, int?, int, int, string, int, int, decimal, double, decimal, decimal, int, decimal, int?, int, int, int?, int?, int?, string, int?, double?, double?, double?, System.DateTime?, System.DateTime?, int?, int?, int, int?, int, double?, double?, string, System.DateTime?, string>;

public partial class Customization_Import_F005 : BasePage
{
    private sealed partial class ChallanBuilder
    {
        /// <summary>
        /// Sums IncomeTax, Surcharge, EducationCess and TaxDeducted over every deduction in the
        /// group, so one challan carries the whole group's totals. The group key's bank challan
        /// number, BSR code and paid date fill both the current and the Last* fields. For example,
        /// two deductions with TaxDeducted 100 and 40 give TotalChallanAmount and
        /// LastTotalChallanAmount of 140. ChallanID -1 and the zero counters mark a challan that is
        /// not yet stored.
        /// </summary>
        public Challan BuildChallan(IGrouping<ChallanKey<DateTime, string, string>, LORVIBEXDeduction> challanGroup)
        {
            return new Challan
            {
                ChallanID = -1,
                BranchID = SessionHelper.Current.SelectedBranchID,
                Quarter = (Jalsano.Framework.Quarter)quarter,
                FormType = Jalsano.Framework.FormType.Form26Q,
                EReturnID = 0,
                LinkDeductionCount = 0,
                IsNillChallan = "N",
                IsUpdateChallan = 0,
                ModeOfPayment = Jalsano.Framework.ModeOfPayment.BankChallan,
                BankChallanNumber = challanGroup.Key.BankChallanNumber,
                LastBankChallanNumber = challanGroup.Key.BankChallanNumber,
                TransferVoucherNumber = "",
                LastTransferVoucherNumber = "",
                BankBSRCode = challanGroup.Key.BankBSRCode,
                ChallanPaidDate = challanGroup.Key.ChallanPaidDate,
                LastChallanPaidDate = challanGroup.Key.ChallanPaidDate,
                SectionID = 5,
                IncomeTax = challanGroup.Sum(item => item.IncomeTax),
                Surcharge = challanGroup.Sum(item => item.Surcharge),
                EducationCess = challanGroup.Sum(item => item.EducationCess),
                TotalChallanAmount = challanGroup.Sum(item => item.TaxDeducted),
                LastTotalChallanAmount = challanGroup.Sum(item => item.TaxDeducted),
                TVReceiptNo = "",
                TransactionReferenceNumber = ""
            };
        }

        /// <summary>
        /// With the daily import option checked, the key uses each deduction's own branch code, so
        /// lines from several branches stay apart. Otherwise it uses the single branch.Code, so
        /// every deduction shares that branch and is split only by form type.
        /// </summary>
        public BranchFormKey<string, int> BuildBranchFormKey(LORVIBEXDeduction deduction)
        {
            return new BranchFormKey<string, int>(Page.rdbDailyImport.Checked ? deduction.BranchCode : branch.Code, (int)deduction.FormType);
        }

        /// <summary>
        /// Picks the branch part of the key in the same way as BuildBranchFormKey, so customers are
        /// grouped per line branch in daily import and per selected branch otherwise.
        /// </summary>
        public CustomerBranchKey<string, string> BuildCustomerBranchKey(DeductionPair pair)
        {
            return new CustomerBranchKey<string, string>(pair.all.CustomerID, Page.rdbDailyImport.Checked ? pair.all.BranchCode : branch.Code);
        }

        /// <summary>
        /// Takes the deductee ID from the DataRow matched to this deduction, which must hold an int
        /// DEDUCTEEID column. The serial number comes from Page.GetDedSNo with the serial's own
        /// FormId. A second number comes from the same serial with false and form 2.
        /// </summary>
        public DeductionRowValues BuildDeductionRow(DeductionPairRow b)
        {
            var deduction = b.SerialPair.all;
            var serial = b.SerialPair.dedSrno;
            bool dailyImport = Page.rdbDailyImport.Checked;
            // Zero or negative TaxDeducted counts as no deduction. It clears the deducted date and
            // the income-tax and tax-deducted rates.
            bool noTaxDeducted = deduction.TaxDeducted <= 0d;

            // The deducted date is also null when the non-import TDS option is checked. A non-null
            // CertNo forces the reason value to 1; otherwise NonDeductionReason is used. Only
            // section 17 gets a rate flag and a country ID: a TaxDeductedRate of 31.20 or more
            // gives "A", so 31.2 gives "A" and 20 gives "B". Any other section gets "" and a null
            // country.
            return new DeductionRowValues(
                Page.GetDedSNo(serial.SerialNo, serial.BranchCode, true, serial.FormId),
                1,
                (int)deduction.Quarter,
                dailyImport ? deduction.BranchId : SessionHelper.Current.SelectedBranchID,
                (int)deduction.FormType,
                b.deducteId.Field<int>("DEDUCTEEID"),
                0,
                "",
                nullString,
                nullString,
                nullString,
                nullString,
                deduction.IncomeTax,
                deduction.Surcharge,
                deduction.EducationCess,
                deduction.TaxDeducted,
                deduction.PaymentMade,
                deduction.PaymentDate,
                Page.rdbNonImportTDS.Checked || noTaxDeducted ? nullDate : (DateTime?)deduction.DeductedDate,
                deduction.SectionID,
                noTaxDeducted ? Page.GetNullableDecimal((decimal?)null) : (decimal?)Convert.ToDecimal(deduction.IncomeTaxRate),
                Convert.ToDecimal(deduction.SurchargeRate),
                deduction.EducationCessRate,
                noTaxDeducted ? Page.GetNullableDecimal((decimal?)null) : (decimal?)Convert.ToDecimal(deduction.TaxDeductedRate),
                deduction.CertNo != null ? 1 : deduction.NonDeductionReason,
                0,
                0,
                "",
                0,
                1,
                deduction.IncomeTax,
                deduction.Surcharge,
                deduction.EducationCess,
                deduction.TaxDeducted,
                Page.GetDedSNo(serial.SerialNo, serial.BranchCode, false, 2),
                deduction.PaymentMade,
                dailyImport ? deduction.AdditionalField1 : "",
                4,
                0,
                Page.GetNullableInt((int?)null),
                Page.GetNullableInt((int?)null),
                Page.GetNullableInt((int?)null),
                nullString,
                Page.GetNullableInt((int?)null),
                Page.GetNullableDouble((double?)null),
                Page.GetNullableDouble((double?)null),
                Page.GetNullableDouble((double?)null),
                Page.GetNullableDate((DateTime?)null),
                Page.GetNullableDate((DateTime?)null),
                Page.GetNullableInt((int?)null),
                Page.GetNullableInt((int?)null),
                0,
                Page.GetNullableInt((int?)null),
                0,
                Page.GetNullableDouble((double?)null),
                Page.GetNullableDouble((double?)null),
                nullString,
                Page.GetNullableDate((DateTime?)null),
                deduction.CertNo,
                deduction.SectionID == 17 ? (Convert.ToDecimal(deduction.TaxDeductedRate) >= Convert.ToDecimal("31.20") ? "A" : "B") : "",
                nullString,
                Page.GetNullableInt((int?)null),
                deduction.SectionID == 17 ? (int?)deduction.CountryID : Page.GetNullableInt((int?)null),
                Page.GetNullableInt((int?)null),
                Page.GetNullableInt((int?)null),
                0,
                deduction.URN);
        }
    }

    /// <summary>
    /// Produces deductee branch lines from parsed deductions, reading the page and branch through
    /// Parent.
    /// </summary>
    private sealed class BranchLineBuilder
    {
        public ChallanBuilder Parent;
        public int LineCounter;

        /// <summary>
        /// Branch code and ID come from the line in daily import mode and from Parent.branch and
        /// the session's selected branch otherwise. CustomerID is uppercased, so it must not be
        /// null.
        /// </summary>
        public BranchLineValues BuildBranchLine(LORVIBEXDeduction line)
        {
            int index = LineCounter++;
            bool dailyImport = Parent.Page.rdbDailyImport.Checked;

            return new BranchLineValues(
                index,
                dailyImport ? line.BranchCode : Parent.branch.Code,
                dailyImport ? line.BranchId : SessionHelper.Current.SelectedBranchID,
                line.CustomerID.ToUpper(),
                line.DeducteeName,
                line.DeducteePAN,
                line.DeducteePANReference,
                line.DeducteeCode,
                line.Address1,
                line.Address2,
                line.Address3,
                line.Address4,
                line.City,
                line.StateID,
                line.Pincode);
        }
    }

    /// <summary>
    /// Reads branch codes from raw delimited lines and checks them against distinctCodes, the
    /// branches already known.
    /// </summary>
    private sealed class BranchCatalog
    {
        public IEnumerable<Branch> distinctCodes;
        /// <summary>
        /// Delimiter strings used to split each raw line into its positional fields.
        /// </summary>
        public string[] seperator;

        /// <summary>
        /// Takes field 0, trims it and drops its first character. For example, a field of " X123 "
        /// yields BranchCode "123". An empty trimmed field makes Substring(1) throw.
        /// </summary>
        public Branch ToBranch(string line)
        {
            return new Branch { BranchCode = line.Split(seperator, StringSplitOptions.None)[0].Trim().Substring(1) };
        }

        /// <summary>
        /// True when no known branch has a BranchCode equal to the text before the first '^' in the
        /// item. That text is compared as is, without trimming and without dropping a character.
        /// </summary>
        public bool IsNewBranch(string item)
        {
            return !distinctCodes.Any(branch => branch.BranchCode == item.Split('^')[0]);
        }

        /// <summary>
        /// Unlike ToBranch, this does not trim field 0 before dropping its first character. A field
        /// holding a single character gives an empty code, so the result is false.
        /// </summary>
        public bool HasBranchCode(string item)
        {
            return item.Split(seperator, StringSplitOptions.None)[0].Substring(1) != string.Empty;
        }

        public string ExtractBranchCode(string item)
        {
            return item.Split(seperator, StringSplitOptions.None)[0].Substring(1);
        }

        /// <summary>
        /// Returns the group key, the line count, and the sum of fields 17 and 20 over all lines as
        /// a double. For example, lines with 100 and 4, and with 50 and 2, give a count of 2 and a
        /// total of 156.
        /// </summary>
        public BranchSummary<string, int, double> BuildGroupSummary(IGrouping<string, string> group)
        {
            return new BranchSummary<string, int, double>(
                group.Key,
                group.Count(),
                group.Sum(item => Common.ConvertToDouble(item.Split(seperator, StringSplitOptions.None)[17]))
                + group.Sum(item => Common.ConvertToDouble(item.Split(seperator, StringSplitOptions.None)[20])));
        }
    }

    /// <summary>
    /// Hands out sequential numbers for branch codes read from raw lines.
    /// </summary>
    private sealed class BranchNumberer
    {
        public BranchCatalog BranchCatalog;
        public int count;

        /// <summary>
        /// count is read and then raised, so the first call returns the starting value. The code is
        /// trimmed field 0 without its first character, and the last value is always 1.
        /// </summary>
        public BranchNameRecord<int, string, int> NumberBranch(string line)
        {
            int number = count++;
            return new BranchNameRecord<int, string, int>(number, line.Split(BranchCatalog.seperator, StringSplitOptions.None)[0].Trim().Substring(1), 1);
        }
    }

    /// <summary>
    /// Tests whether an error entry belongs to the branch held in nonDeductor.
    /// </summary>
    private sealed class DeductorCheck
    {
        public BranchNumberer RowNumbering;
        public BranchCatalog BranchSource;
        public BranchCodeRowRecord<int, string> nonDeductor;

        /// <summary>
        /// Matches only entries with ErrorID 100 whose BranchCode equals nonDeductor.BranchCode
        /// exactly.
        /// </summary>
        public bool MatchesErrorBranch(ErrorList item)
        {
            return item.ErrorID == 100 && item.BranchCode == nonDeductor.BranchCode;
        }
    }

    /// <summary>
    /// Holds one branch code and PAN pair and tests dictionary entries for it.
    /// </summary>
    private sealed class PanMatcher
    {
        public BranchNumberer NumberingSource;
        public BranchCatalog BranchSource;
        public string Pan2;
        public string branchCode;

        /// <summary>
        /// Looks for branchCode, a hyphen and Pan2 anywhere in the value, so branchCode "12" with
        /// Pan2 "P1" matches "12-P1" and also "112-P1X". The other three predicates run the same
        /// test.
        /// </summary>
        public bool ValueHasBranchPan(KeyValuePair<string, string> q)
        {
            return q.Value.Contains(branchCode + "-" + Pan2);
        }

        public bool EntryHasBranchPan(KeyValuePair<string, string> e)
        {
            return e.Value.Contains(branchCode + "-" + Pan2);
        }

        public bool ValueContainsBranchPan(KeyValuePair<string, string> q)
        {
            return q.Value.Contains(branchCode + "-" + Pan2);
        }

        public bool EntryContainsBranchPan(KeyValuePair<string, string> e)
        {
            return e.Value.Contains(branchCode + "-" + Pan2);
        }
    }

    /// <summary>
    /// Builds numbered branch records from raw lines, using the separator array of BranchSource.
    /// </summary>
    private sealed class BranchRecordBuilder
    {
        public BranchNumberer RowNumbering;
        public BranchCatalog BranchSource;
        /// <summary>
        /// Last number given out. It is raised before use, so a builder starting at 0 numbers
        /// records from 1.
        /// </summary>
        public int inc;

        /// <summary>
        /// Field 0 is only trimmed here, so it keeps its leading character, unlike the Substring(1)
        /// readers. Fields 22, 4 and 3 are trimmed and uppercased.
        /// </summary>
        public BranchRecord<int, string, string, string, string> BuildBranchRecord(string line)
        {
            string[] seperator = BranchSource.seperator;
            return new BranchRecord<int, string, string, string, string>(
                ++inc,
                line.Split(seperator, StringSplitOptions.None)[0].Trim(),
                line.Split(seperator, StringSplitOptions.None)[22].Trim().ToUpper(),
                line.Split(seperator, StringSplitOptions.None)[4].Trim().ToUpper(),
                line.Split(seperator, StringSplitOptions.None)[3].Trim().ToUpper());
        }
    }

    /// <summary>
    /// Shared parser for raw import lines, holding the separator array and the page used for PAN
    /// checks. Its stage builders wrap rows one inside another.
    /// </summary>
    private sealed class ImportContext
    {
        /// <summary>
        /// Every method splits on these strings with StringSplitOptions.None, so empty fields are
        /// kept and the field positions stay fixed.
        /// </summary>
        public string[] seperator;
        public Customization_Import_F005 Page;

        /// <summary>
        /// The key is trimmed field 0 without its first character, the same code that ToBranch and
        /// ExtractBranchCode produce.
        /// </summary>
        public BranchKey<string> ToBranchCodeKey(string line)
        {
            return new BranchKey<string>(line.Split(seperator, StringSplitOptions.None)[0].Trim().Substring(1));
        }

        public CustomerKey<string> ToCustomerKey(string line)
        {
            return new CustomerKey<string>(line.Split(seperator, StringSplitOptions.None)[22].Trim().ToUpper());
        }

        public Branch ToBranch(string line)
        {
            return new Branch
            {
                Name = line.Split(seperator, StringSplitOptions.None)[4].Trim().ToUpper(),
                Pan = line.Split(seperator, StringSplitOptions.None)[3].Trim().ToUpper(),
                BranchCode = line.Split(seperator, StringSplitOptions.None)[0].Trim().Substring(1)
            };
        }

        public string ExtractBranchCode(string item)
        {
            return item.Split(seperator, StringSplitOptions.None)[0].Trim().Substring(1);
        }

        /// <summary>
        /// Uppercases field 0 before dropping its first character and always uses form 1. Lines
        /// whose codes differ only in letter case therefore share a key.
        /// </summary>
        public BranchFormKey<string, int> ToBranchFormKey(string line)
        {
            return new BranchFormKey<string, int>(line.Split(seperator, StringSplitOptions.None)[0].Trim().ToUpper().Substring(1), 1);
        }

        /// <summary>
        /// Returns the uppercased name from field 4, the PAN from field 3 as it stands (not
        /// trimmed), and the uppercased branch code without its first character.
        /// </summary>
        public BranchInfo<string, string, string> BuildBranchInfo(SerialLine serialLine)
        {
            string[] fields = serialLine.all.Split(seperator, StringSplitOptions.None);
            return new BranchInfo<string, string, string>(fields[4].Trim().ToUpper(), fields[3], fields[0].Trim().ToUpper().Substring(1));
        }

        /// <summary>
        /// First stage: reads field 17 of the raw line, treating blank as 0. Text that is not a
        /// number makes Convert.ToDecimal throw.
        /// </summary>
        public IncomeTaxLine BuildAmountRow(SerialLineRow b)
        {
            string incomeTax = b.SerialPair.all.Split(seperator, StringSplitOptions.None)[17].Trim();
            return new IncomeTaxLine(b, Convert.ToDecimal(incomeTax == "" ? "0" : incomeTax));
        }

        /// <summary>
        /// Second stage: adds field 20 to the first-stage row, again treating blank as 0.
        /// </summary>
        public TaxLine BuildTaxRow(IncomeTaxLine b)
        {
            string eduCess = b.CodeRow.SerialPair.all.Split(seperator, StringSplitOptions.None)[20].Trim();
            return new TaxLine(b, Convert.ToDecimal(eduCess == "" ? "0" : eduCess));
        }

        /// <summary>
        /// Third stage: the flag is true only when Page.ValidatePAN returns null or empty for the
        /// trimmed, uppercased field 3.
        /// </summary>
        public CheckedTaxLine BuildPanCheckRow(TaxLine b)
        {
            string pan = b.AmountRow.CodeRow.SerialPair.all.Split(seperator, StringSplitOptions.None)[3].Trim().ToUpper();
            return new CheckedTaxLine(b, string.IsNullOrEmpty(Page.ValidatePAN(pan)));
        }
    }

    /// <summary>
    /// Builds deductee and deduction values from raw lines and from the rows matched to them, using
    /// RowParser for splitting and for the page.
    /// </summary>
    private sealed class DeducteeLineBuilder
    {
        public ImportContext RowParser;
        public int LineCounter;
        /// <summary>
        /// Used only as the out target of int.TryParse when checking the PIN code; the parsed value
        /// itself is not used.
        /// </summary>
        public int res;
        public string nullString;

        /// <summary>
        /// The index is the counter's value before it is raised. City is cut to its first 25
        /// characters, so a 30-character city keeps 25. Field 14 equal to "F" gives 1, and any
        /// other value gives 0.
        /// </summary>
        public DeducteeValues BuildDeducteeLine(string line)
        {
            int index = LineCounter++;
            string[] fields = line.Split(RowParser.seperator, StringSplitOptions.None);
            // The line must have at least 25 fields, because fields up to index 24 are read.
            string city = fields[9].Trim();

            return new DeducteeValues(
                index,
                fields[0].Trim().ToUpper().Substring(1),
                fields[22].Trim().ToUpper(),
                fields[4].Trim().ToUpper(),
                fields[3].Trim().ToUpper(),
                fields[5].Trim(),
                fields[6].Trim(),
                fields[7].Trim(),
                fields[8].Trim(),
                city.Length > 25 ? city.Substring(0, 25) : city,
                fields[10].Trim().ToUpper(),
                fields[11].Trim(),
                fields[23].Trim(),
                fields[24].Trim(),
                fields[14].Trim() == "F" ? 1 : 0,
                0);
        }

        /// <summary>
        /// A blank name becomes "NO NAME". For the PAN, blank becomes PANNOTAVBL, while PANAPPLIED,
        /// PANINVALID and PANNOTAVBL are kept as they are. Any other PAN is kept only when validPAN
        /// is true and becomes PANINVALID otherwise.
        /// </summary>
        public DeducteeRowValues BuildDeductorRow(DeductorMatch b)
        {
            var page = RowParser.Page;
            var rowText = b.DedMatch.BranchMatch.DetailMatch;
            var dist = rowText.dist;
            string pan = dist.Pan.Trim();
            // A PAN reference is looked up from the matched row's PanReference and BRANCHCODE only
            // when the PAN is a placeholder, blank or invalid. A valid real PAN gets an empty
            // reference.
            bool panPlaceholder = pan == "PANAPPLIED" || pan == "PANINVALID" || pan == "PANNOTAVBL";
            string pinCode = dist.PinCode.Trim();

            // A blank state code falls back to the deductor state of the line's branch. The PIN is
            // kept only if int.TryParse accepts it, then cut to 6 characters: "1234567" becomes
            // "123456". Text or digits beyond int range, such as "12345678901", give an empty
            // string.
            return new DeducteeRowValues(
                1,
                b.DedMatch.BranchMatch.branchid.Field<int>("BRANCHID"),
                0,
                dist.Name.Trim().Length == 0 ? "NO NAME" : dist.Name.Trim(),
                pan.Length == 0 ? "PANNOTAVBL" :
                    (!panPlaceholder ? (b.validPAN ? pan : "PANINVALID") : pan.ToUpper()),
                (panPlaceholder || pan.Length == 0 || !b.validPAN)
                    ? page.GetPanRefernce(b.DedMatch.PanRef.Field<string>("PanReference"),
                        Common.ConvertToInt(b.DedMatch.PanRef.Field<string>("BRANCHCODE")))
                    : string.Empty,
                dist.Address1.Trim(),
                dist.Address2.Trim(),
                dist.Address3.Trim(),
                dist.Address4.Trim(),
                dist.City.Trim(),
                dist.StateCode.Trim() == string.Empty ? page.GetDeductorStateID(rowText.remain.BranchCode)
                    : Common.ConvertToInt(dist.StateCode.Trim()),
                int.TryParse(pinCode, out res) ? (pinCode.Length > 6 ? pinCode.Substring(0, 6) : pinCode) : string.Empty,
                dist.ReferenceNo.Trim().ToUpper(),
                string.Empty,
                string.Empty);
        }

        /// <summary>
        /// Last stage: turns a PAN-checked amount row into deduction values, with form type 1 and
        /// section 2. Quarter comes from the static _quarter rather than from the line. BRANCHID
        /// and DEDUCTEEID must be int columns of the matched row.
        /// </summary>
        public DeductionDetailValues BuildDeductionDetail(CheckedTaxLine row)
        {
            var page = RowParser.Page;
            var amounts = row.AmountSum;
            var serialPair = amounts.AmountRow.CodeRow.SerialPair;
            var deductee = amounts.AmountRow.CodeRow.deducteId;
            string[] fields = serialPair.all.Split(RowParser.seperator, StringSplitOptions.None);
            // Field 16 decides whether field 17 is recorded as income tax. Only "N" or blank keep
            // it.
            string deductionFlag = fields[16].Trim().ToUpper();
            string incomeTaxText = fields[17].Trim();

            int serialNo = page.GetDedSNo(serialPair.dedSrno.SerialNo, serialPair.dedSrno.BranchCode, true, serialPair.dedSrno.FormID);
            int quarter = Customization_Import_F005._quarter;
            int branchId = deductee.Field<int>("BRANCHID");
            int deducteeId = deductee.Field<int>("DEDUCTEEID");

            // For example, with field 17 at 100, field 20 at 4 and flag "N", income tax is 100 and
            // tax deducted is 104. With any other flag, income tax is 0 but tax deducted is still
            // 104.
            decimal incomeTax;
            if (deductionFlag == "N" || deductionFlag == "")
            {
                incomeTax = Convert.ToDecimal(incomeTaxText == "" ? "0" : incomeTaxText);
            }
            else
            {
                incomeTax = 0;
            }

            decimal eduCess = amounts.eduCess;
            // Tax deducted comes from the amounts parsed by the earlier stages, so it ignores the
            // field 16 flag.
            decimal taxDeducted = amounts.AmountRow.incomeTax + amounts.eduCess;
            // Payment amount (field 12) and payment date (field 13) must both parse, or Convert
            // throws; a blank value is not turned into a default here.
            decimal paymentMade = Convert.ToDecimal(fields[12].Trim());
            DateTime paymentDate = Convert.ToDateTime(fields[13].Trim());
            // A deducted date is read from field 18 only when field 17 is above zero. Otherwise it
            // is null and field 18 is not read.
            DateTime? deductedDate = Convert.ToDouble(incomeTaxText == "" ? "0" : incomeTaxText) > 0d
                ? (DateTime?)Convert.ToDateTime(fields[18].Trim())
                : null;
            // The income-tax rate is 3 when field 17 is above zero and 0 otherwise, whatever the
            // deduction flag.
            double incomeTaxRate = Convert.ToDecimal(incomeTaxText == "" ? "0" : incomeTaxText) > 0 ? 3d : 0d;

            // The second serial number uses false with the serial's own FormID, where
            // BuildDeductionRow passes form 2.
            return new DeductionDetailValues(
                serialNo,
                1,
                quarter,
                branchId,
                1,
                deducteeId,
                0,
                "",
                nullString,
                nullString,
                nullString,
                nullString,
                incomeTax,
                0d,
                eduCess,
                taxDeducted,
                paymentMade,
                paymentDate,
                deductedDate,
                2,
                0d,
                0d,
                incomeTaxRate,
                0d,
                page.GetNullableInt((int?)null),
                0,
                0,
                "",
                0,
                1,
                incomeTax,
                0d,
                eduCess,
                taxDeducted,
                page.GetDedSNo(serialPair.dedSrno.SerialNo, serialPair.dedSrno.BranchCode, false, serialPair.dedSrno.FormID),
                paymentMade,
                page.GetNullableInt((int?)null),
                4,
                0,
                page.GetNullableInt((int?)null),
                page.GetNullableInt((int?)null),
                page.GetNullableInt((int?)null),
                nullString,
                page.GetNullableInt((int?)null),
                page.GetNullableDouble((double?)null),
                page.GetNullableDouble((double?)null),
                page.GetNullableDouble((double?)null),
                page.GetNullableDate((DateTime?)null),
                page.GetNullableDate((DateTime?)null),
                page.GetNullableInt((int?)null),
                page.GetNullableInt((int?)null),
                0,
                page.GetNullableInt((int?)null),
                0,
                page.GetNullableDouble((double?)null),
                page.GetNullableDouble((double?)null),
                nullString,
                page.GetNullableDate((DateTime?)null),
                nullString);
        }
    }

    private sealed partial class DeducteeImportContext
    {
        /// <summary>
        /// Holds the builders and counters used by the deductee import.
        /// </summary>
        public DeducteeLineBuilder LineBuilder;
        public ImportContext Importer;
        public int LineCounter;
        public int result;
    }
}
