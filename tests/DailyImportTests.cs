/// <summary>
/// Tests the daily import of the upload page for its three kinds of file: term deposits, other
/// payments and salaries. Each test opens a page session, chooses the daily import, the kind of
/// file and the first quarter, then uploads lines that TestData.Lines builds from the field arrays.
/// Afterwards it reads DEDUCTEE, NONEMPLOYEE, EMPLOYEE and DEDUCTIONDETAIL, the summary and the
/// error files. Branches 1, 101 and 102 are set up; any other code is unknown. Several imports
/// often run one after another within a test, so later files meet the deductees and serial numbers
/// that earlier ones left.
/// </summary>
public class DailyImportTests
{
    /// <summary>
    /// Builds the 26 fields of one term-deposit line. The first is the branch code led by a pipe.
    /// Section 194A is 2nd, the PAN 4th, the amount 13th, the tax 17th, the account 21st and the
    /// customer ID 23rd, which becomes the deductee's reference number.
    /// </summary>
    private static string[] TermDeposit(string branch, string customerID, string pan, string amount, string tax, string account = "1234567890123456")
    {
        return new[] { "|" + branch, "194A", "2", pan, "Customer " + customerID, "Flat 1", "Main Road", "", "", "Mumbai", "27", "400001", amount, "15/05/2025", "10", "", tax, "15/05/2025", "", "", account, "", customerID, "", "", "" };
    }

    public DailyImportTests()
    {
        // Reset clears the earlier test's deductees and deductions, which would otherwise shift
        // every serial number and count below.
        TestData.Reset();
        TestData.Branch(1, 1);
        TestData.Branch(101, 1);
        TestData.Branch(102, 1);
    }

    private static async Task<PageSession> ImportTermDeposits(byte[] file)
    {
        PageSession page = await PageSession.Open();
        // The import type is chosen with a postback before the kind of file, the quarter and the
        // upload, the same order the other import helpers follow.
        await page.Choose("ImportType", "rdbDailyImport", postBack: true);
        await page.Choose("DailyImport", "rdbTermDeposit");
        await page.Choose("Quarter", "rdbForm15GHQ1");
        await page.Import("daily.txt", file);
        return page;
    }

    [Fact]
    public async Task TermDepositsOfTwoBranchesLandWithTheirSummary()
    {
        byte[] file = TestData.Lines(
            TermDeposit("101", "TD001", "ABCPE1234F", "50000", "5000"),
            TermDeposit("101", "TD002", "", "20000", "2000"),
            TermDeposit("102", "TD003", "ABCPE1236F", "30000", "3000"));

        using PageSession page = await ImportTermDeposits(file);

        Assert.Contains("Data Imported successfully", page.Alerts);
        // The first row is branch 101 and TD001 with its own PAN. It has no PAN reference, serial
        // number 1 in its branch and deductee code 2.
        Assert.Equal(new object[] { "101", "TD001", "ABCPE1234F", "", 1, 2 }, Site.Query(Deductees).First());
        Assert.Equal(3, Site.Query(Deductees).Count);
        // TD002 has an empty PAN, so it is stored as PANNOTAVBL and gets the first generated
        // reference, NOPAN00001.
        Assert.Equal(new object[] { "101", "NOPAN00001" }, Site.Query("SELECT B.BRANCHCODE, D.PANREFERENCE FROM DEDUCTEE D JOIN COMPANYBRANCH B USING (BRANCHID) WHERE D.DEDUCTEEPAN = 'PANNOTAVBL'").Single());
        // Serial numbers run per branch: 101 gets 1 and 2, and 102 starts again at 1.
        Assert.Equal(new[] { "101 TD001 1 50000 5000", "101 TD002 2 20000 2000", "102 TD003 1 30000 3000" }, Site.Query(Deductions).Select(row => string.Join(" ", row)));
        // The Amt column sums the tax of each branch: 5000 + 2000 = 7000 for 101, 3000 for 102,
        // and 10000 over all three deductions.
        Assert.Equal(new[] { "key value Amt", "101 2 7000", "102 1 3000", "-----------------------------------------", "TOTAL 3 10000" }, TestData.Summary());
        Assert.Equal("Import Details", page.Text("hlnkImportStatus"));
    }

    [Fact]
    public async Task ImportingAgainUpdatesTheKnownDeducteesAndContinuesTheSerialNumbers()
    {
        using (await ImportTermDeposits(TestData.Lines(TermDeposit("101", "TD001", "ABCPE1234F", "50000", "5000"), TermDeposit("102", "TD003", "", "30000", "3000"))))
        {
        }
        // The generated PAN reference is read back here, so the second import can be shown to keep
        // it rather than make a new one.
        object panReference = Site.Scalar("SELECT PANREFERENCE FROM DEDUCTEE WHERE REFERENCENO = 'TD003'");

        using PageSession page = await ImportTermDeposits(TestData.Lines(TermDeposit("101", "td001", "ABCPE1239F", "60000", "6000"), TermDeposit("102", "TD003", "", "10000", "1000")));

        Assert.Contains("Data Imported successfully", page.Alerts);
        // td001 matches TD001 in spite of its case, so no new deductee appears. Its PAN becomes
        // ABCPE1239F, while TD003 keeps PANNOTAVBL and the reference read earlier.
        Assert.Equal(new[] { "101 TD001 ABCPE1239F  1 2", "102 TD003 PANNOTAVBL " + panReference + " 1 2" }, Site.Query(Deductees).Select(row => string.Join(" ", row)));
        // The deductions are added to, not replaced: each branch's second deduction takes serial 2
        // after the first import's 1.
        Assert.Equal(new[] { "101 TD001 1 50000 5000", "101 TD001 2 60000 6000", "102 TD003 1 30000 3000", "102 TD003 2 10000 1000" }, Site.Query(Deductions).Select(row => string.Join(" ", row)));
    }

    [Fact]
    public async Task ReferenceNumberKnownInOneBranchIsAddedOnlyToTheOther()
    {
        using (await ImportTermDeposits(TestData.Lines(TermDeposit("101", "TD001", "ABCPE1234F", "50000", "5000"))))
        {
        }

        using PageSession page = await ImportTermDeposits(TestData.Lines(TermDeposit("101", "TD001", "ABCPE1234F", "60000", "6000"), TermDeposit("102", "TD001", "ABCPE1236F", "30000", "3000")));

        Assert.Contains("Data Imported successfully", page.Alerts);
        // TD001 already exists in branch 101, so only branch 102 gains a deductee. Reference
        // numbers are therefore matched within a branch, not across branches.
        Assert.Equal(new[] { "101 TD001", "102 TD001" }, Site.Query("SELECT B.BRANCHCODE, D.REFERENCENO FROM DEDUCTEE D JOIN COMPANYBRANCH B USING (BRANCHID) ORDER BY 1").Select(row => string.Join(" ", row)));
    }

    [Fact]
    public async Task UnknownBranchCodeIsReportedAndNothingIsWritten()
    {
        using PageSession page = await ImportTermDeposits(TestData.Lines(TermDeposit("101", "TD001", "ABCPE1234F", "50000", "5000"), TermDeposit("999", "TD002", "ABCPE1235F", "20000", "2000")));

        Assert.Contains("Some Error(s) Found.Click on View Error(s) for more Details", page.Alerts);
        // Row 2, column 1 is the branch code. One unknown code rejects the whole file, so the
        // valid first line is not written either.
        Assert.Contains("<tr><td>2</td><td>1</td><td>Branch Code (999) doesn't exist</td></tr>", File.ReadAllText(Path.Combine(Site.KBImport, "Errors.html")));
        Assert.Empty(Site.Query("SELECT 1 FROM DEDUCTEE UNION ALL SELECT 1 FROM DEDUCTIONDETAIL"));
    }

    [Fact]
    public async Task PaymentBelowTheTaxDeductedIsWarnedWithItsSerialNumber()
    {
        using PageSession page = await ImportTermDeposits(TestData.Lines(TermDeposit("101", "TD001", "ABCPE1234F", "50000", "5000"), TermDeposit("101", "TD002", "ABCPE1235F", "1000", "2000")));

        Assert.Contains("Data Imported successfully", page.Alerts);
        // TD002 pays 1000 against 2000 of tax. That is only a warning, with row and column 0, and
        // it names deduction serial 2. The import still succeeds.
        Assert.Contains("<tr><td>0</td><td>0</td><td>For Deduction Serial No:2, amount of payment is less than total tax deducted.</td></tr>", File.ReadAllText(Path.Combine(Site.KBImport, "Errors.html")));
    }

    private static string[] OtherPayment(string branch, string section, string customerID, string pan, string amount, string tax)
    {
        // Same 26-field layout as TermDeposit, except that the section is a parameter and the
        // account field is empty.
        return new[] { "|" + branch, section, "2", pan, "Customer " + customerID, "Flat 1", "Main Road", "", "", "Mumbai", "27", "400001", amount, "15/05/2025", "10", "", tax, "15/05/2025", "", "", "", "", customerID, "", "", "" };
    }

    private static async Task<PageSession> ImportOtherPayments(byte[] file)
    {
        PageSession page = await PageSession.Open();
        await page.Choose("ImportType", "rdbDailyImport", postBack: true);
        await page.Choose("DailyImport", "rdbOtherThanTermDeposit");
        await page.Choose("Quarter", "rdbForm15GHQ1");
        await page.Import("other.txt", file);
        return page;
    }

    [Fact]
    public async Task OtherPaymentsOfTwoBranchesLandWithTheirSummary()
    {
        using PageSession page = await ImportOtherPayments(TestData.Lines(
            OtherPayment("101", "194J", "OP001", "ABCPE1234F", "50000", "5000"),
            OtherPayment("101", "194C", "OP002", "ABCPE1235F", "20000", "2000"),
            OtherPayment("102", "194J", "OP003", "ABCPE1236F", "30000", "3000")));

        Assert.Contains("Data Imported successfully", page.Alerts);
        // Other payments get deductee code 0, where term deposits get 2; serial numbers again run
        // 1, 2 in 101 and 1 in 102.
        Assert.Equal(new[] { "101 OP001 ABCPE1234F  1 0", "101 OP002 ABCPE1235F  2 0", "102 OP003 ABCPE1236F  1 0" }, Site.Query(Deductees).Select(row => string.Join(" ", row)));
        // Their deductions have a layout of their own, which lands in DEDUCTIONDETAIL's columns by position:
        // deductee ID in the third column, customer ID in the fourth, payment in the 31st, serial number in the 67th.
        Assert.Equal(new[] { "101 OP001 1 50000", "101 OP002 2 20000", "102 OP003 1 30000" }, Site.Query(
            "SELECT B.BRANCHCODE, X.SERIALNO, X.SERIALNUMBER, X.BSRERRORREMARKS FROM DEDUCTIONDETAIL X JOIN DEDUCTEE E ON E.DEDUCTEEID = X.FINANCIALPERIOD " +
            "JOIN COMPANYBRANCH B ON B.BRANCHID = E.BRANCHID ORDER BY 1, 3").Select(row => string.Join(" ", row)));
        // Here the headers differ from the term-deposit summary. PaymentAmount is 7000 for 101,
        // that is 5000 + 2000, and 3000 for 102.
        Assert.Equal(new[] { "BranchCode DeductionCount PaymentAmount", "101 2 7000", "102 1 3000", "-----------------------------------------", "TOTAL 3 10000" }, TestData.Summary());
    }

    [Fact]
    public async Task TermDepositsAndOtherPaymentsOfABranchShareOneRunOfSerialNumbers()
    {
        // Branch 101 gets one term deposit, then two other payments, then two more. That makes
        // serials 1 to 5 in one run across both kinds of file.
        using (await ImportTermDeposits(TestData.Lines(TermDeposit("101", "FD001", "ABCPE1234F", "50000", "5000"))))
        {
        }
        using (await ImportOtherPayments(TestData.Lines(OtherPayment("101", "194C", "V001", "ABCPE1235F", "20000", "2000"), OtherPayment("101", "194C", "V002", "ABCPE1236F", "10000", "1000"))))
        {
        }

        using PageSession page = await ImportOtherPayments(TestData.Lines(OtherPayment("101", "194C", "V001", "ABCPE1235F", "30000", "3000"), OtherPayment("101", "194C", "V009", "ABCPE1237F", "40000", "4000")));

        // V001 comes again in the third file, so its new deduction, serial 4, carries 2, the
        // serial of its earlier deduction. V009 is new and carries 0.
        Assert.Contains("Data Imported successfully", page.Alerts);
        // Term deposits keep their serial number in SERIALNO, other payments in the 67th column, after it the last serial number of the customer ID.
        Assert.Equal(new[] { "FD001 1 ", "V001 2 0", "V002 3 0", "V001 4 2", "V009 5 0" }, Site.Query(
            "SELECT coalesce(E.REFERENCENO, X.SERIALNO), coalesce(X.SERIALNUMBER, X.SERIALNO::integer), X.IDSERIALNO FROM DEDUCTIONDETAIL X " +
            "LEFT JOIN DEDUCTEE E ON E.DEDUCTEEID = X.DEDUCTEECODE AND X.SERIALNUMBER IS NULL ORDER BY X.DEDUCTIONID").Select(row => string.Join(" ", row)));
    }

    [Fact]
    public async Task OtherPaymentWithABadPanOrSectionIsReportedAndNothingIsWritten()
    {
        using PageSession page = await ImportOtherPayments(TestData.Lines(
            OtherPayment("101", "194J", "OP001", "ABCPE12X4F", "50000", "5000"),
            OtherPayment("101", "194Z", "OP002", "ABCPE1235F", "20000", "2000")));

        Assert.Contains("Some Error(s) Found.Click on View Error(s) for more Details", page.Alerts);
        string report = File.ReadAllText(Path.Combine(Site.KBImport, "Errors.html"));
        // ABCPE12X4F has a letter where the PAN needs a digit, in column 4 of row 1. 194Z is not a
        // known section, in column 2 of row 2. Both are reported and the whole file is rejected.
        Assert.Contains("<tr><td>1</td><td>4</td><td>Specify Valid PAN</td></tr>", report);
        Assert.Contains("<tr><td>2</td><td>2</td><td>Specify valid Section</td></tr>", report);
        Assert.Empty(Site.Query("SELECT 1 FROM DEDUCTEE UNION ALL SELECT 1 FROM DEDUCTIONDETAIL"));
    }

    private static string[] Salary(string branch, string referenceNo, string pan, string amount, string tax, string cess)
    {
        // Salary lines put section 192 2nd, the amount 13th, "F" 15th, the tax 18th, the cess 21st
        // and the reference number 23rd. Employment from and to, as DD/MM/YYYY, come 24th and
        // 25th.
        return new[] { "|" + branch, "192", "", pan, "Employee " + referenceNo, "Flat 1", "Main Road", "", "", "Mumbai", "27", "", amount, "15/05/2025", "F", "", "", tax, "15/05/2025", "", cess, "", referenceNo, "01/04/2025", "31/03/2026", "" };
    }

    private static async Task<PageSession> ImportSalaries(byte[] file)
    {
        PageSession page = await PageSession.Open();
        await page.Choose("ImportType", "rdbDailyImport", postBack: true);
        await page.Choose("DailyImport", "rdbSalary");
        await page.Choose("Quarter", "rdbForm15GHQ1");
        await page.Import("salary.txt", file);
        return page;
    }

    /// <summary>
    /// The employment start is read back as DD/MM/YYYY text, so the test compares it to the file's
    /// date as a string.
    /// </summary>
    private const string Employees = "SELECT B.BRANCHCODE, D.REFERENCENO, D.DEDUCTEEPAN, E.SERIALNUMBER, E.GENDER, to_char(E.EMPLOYMENTFROM, 'DD/MM/YYYY') FROM DEDUCTEE D JOIN COMPANYBRANCH B USING (BRANCHID) JOIN EMPLOYEE E USING (DEDUCTEEID) ORDER BY 1, 2";

    // Salary deductions have a layout of their own, which lands in DEDUCTIONDETAIL's columns by position:
    // serial number first, then the quarter in the third column, the branch ID in the fourth, the deductee ID in the sixth.
    private const string SalaryDeductions = "SELECT B.BRANCHCODE, D.REFERENCENO, X.DEDUCTEECODE, X.FINANCIALPERIOD FROM DEDUCTIONDETAIL X JOIN DEDUCTEE D ON D.DEDUCTEEID = X.QUARTER JOIN COMPANYBRANCH B ON B.BRANCHID::text = X.SERIALNO ORDER BY 1, 3";

    [Fact]
    public async Task CleanSalaryFileImportsInOneSubmission()
    {
        using PageSession page = await ImportSalaries(TestData.Lines(
            Salary("101", "EMP001", "ABCPE1234F", "40000", "4000", "120"),
            Salary("101", "EMP002", "ABCPE1235F", "30000", "3000", "90"),
            Salary("102", "EMP003", "ABCPE1236F", "20000", "0", "")));

        // EMP003 has tax 0 and no cess, yet no warning holds back the import: the whole file goes
        // in with one submission.
        Assert.Contains("Data Imported Successfully", page.Alerts);
        Assert.Equal(new[] { "101 EMP001 ABCPE1234F 1 1 01/04/2025", "101 EMP002 ABCPE1235F 2 1 01/04/2025", "102 EMP003 ABCPE1236F 1 1 01/04/2025" }, Site.Query(Employees).Select(row => string.Join(" ", row)));
        Assert.Equal(new[] { "101 EMP001 1 1", "101 EMP002 2 1", "102 EMP003 1 1" }, Site.Query(SalaryDeductions).Select(row => string.Join(" ", row)));
        // TotalAmount sums the amounts, not the tax: 40000 + 30000 = 70000 for 101, 20000 for 102,
        // 90000 in all.
        Assert.Equal(new[] { "BranchCode RecordCount TotalAmount", "101 2 70000", "102 1 20000", "-----------------------------------------", "TOTAL 3 90000" }, TestData.Summary());
    }

    [Theory]
    [InlineData("YES", 1)]
    [InlineData("NO", 0)]
    public async Task SalaryFileWithWarningsWaitsForTheEmployeeConfirmation(string answer, int imported)
    {
        using PageSession page = await ImportSalaries(TestData.Lines(Salary("101", "EMP001", "ABCPE1234F", "40000", "4000", "")));

        // A missing cess with tax 4000 is only a warning, in column 21. The page answers with the
        // EmployeeCheck() script and writes nothing until the answer comes back.
        Assert.Contains("EmployeeCheck();", page.Html);
        Assert.Equal("Warning(s)", page.Text("hlnkOpenWarning"));
        string warnings = Path.Combine(Site.KBImport, "ErrorsEmployeeDetail.html");
        Assert.Contains("<tr><td>1</td><td>21</td><td>Specify Cess Amount</td></tr>", File.ReadAllText(warnings));
        Assert.Empty(Site.Query(Employees));

        await page.Post("EmployeeCheck", answer, null, null);

        // YES writes the employee and its deduction, while NO writes neither; the warnings file is
        // left in place either way.
        Assert.Equal(imported, Site.Query(Employees).Count);
        Assert.Equal(imported, Site.Query(SalaryDeductions).Count);
        Assert.Equal(imported == 1, page.Alerts.Contains("Data Imported Successfully"));
        Assert.True(File.Exists(warnings));
    }

    [Fact]
    public async Task EmploymentDateInAnotherFormatIsReportedAndNothingIsWritten()
    {
        string[] line = Salary("101", "EMP001", "ABCPE1234F", "40000", "4000", "120");
        // Index 23 is the 24th field, employment from. A date in another format there is an error
        // rather than a warning, so nothing is written.
        line[23] = "2025-04-01";

        using PageSession page = await ImportSalaries(TestData.Lines(line));

        Assert.Contains("Some Error(s) occured while validating file\nClick on View Error(s) to see error(s) in File.", page.Alerts);
        Assert.Contains("<tr><td>1</td><td>24</td><td>Eployment From date should be in DD/MM/YYYY format</td></tr>", File.ReadAllText(Path.Combine(Site.KBImport, "Errors.html")));
        Assert.Empty(Site.Query(Employees));
    }

    [Fact]
    public async Task SalaryReferenceGivenAnotherPanThanTheMasterOrAnEarlierLineIsWarned()
    {
        // EMP001 is first imported with ABCPE1234F, so that PAN is the one in the master.
        using (await ImportSalaries(TestData.Lines(Salary("101", "EMP001", "ABCPE1234F", "40000", "4000", "120"))))
        {
        }

        using PageSession page = await ImportSalaries(TestData.Lines(
            Salary("101", "EMP001", "ABCPE9999F", "40000", "4000", "120"),
            Salary("101", "EMP002", "ABCPE1111F", "30000", "3000", "90"),
            Salary("101", "EMP002", "ABCPE2222F", "30000", "3000", "90")));

        Assert.Contains("EmployeeCheck();", page.Html);
        string warnings = File.ReadAllText(Path.Combine(Site.KBImport, "ErrorsEmployeeDetail.html"));
        Assert.Contains("<tr><td>1</td><td>4</td><td>For given Reference No., the PAN given in file is ABCPE9999F. PAN present in master is ABCPE1234F</td></tr>", warnings);
        // Row 1 differs from the master PAN. Row 3 differs from the PAN that row 2 gave EMP002 in
        // the same branch, so only row 3 is warned, not row 2.
        Assert.Contains("<tr><td>3</td><td>4</td><td>For given Reference No., the PAN given in file is ABCPE2222F. PAN already present in import file for same branch is ABCPE1111F</td></tr>", warnings);
        // The new lines wait for confirmation, so only the employee of the first import exists.
        Assert.Single(Site.Query(Employees));
    }

    /// <summary>
    /// The join with NONEMPLOYEE keeps only deductees that have a NONEMPLOYEE row, along with their
    /// serial number and deductee code.
    /// </summary>
    private const string Deductees = "SELECT B.BRANCHCODE, D.REFERENCENO, D.DEDUCTEEPAN, D.PANREFERENCE, N.SERIALNO, N.DEDUCTEECODE FROM DEDUCTEE D JOIN COMPANYBRANCH B USING (BRANCHID) JOIN NONEMPLOYEE N USING (DEDUCTEEID) ORDER BY B.BRANCHCODE, D.REFERENCENO";
    /// <summary>
    /// SERIALNO is cast to integer for the sort, so serial 10 would come after 9 rather than
    /// between 1 and 2.
    /// </summary>
    private const string Deductions = "SELECT X.BRANCHID, E.REFERENCENO, X.SERIALNO, X.PAYMENTMADE, X.TAXDEDUCTED FROM DEDUCTIONDETAIL X JOIN DEDUCTEE E ON E.DEDUCTEEID = X.DEDUCTEECODE ORDER BY X.BRANCHID, X.SERIALNO::integer";
}
