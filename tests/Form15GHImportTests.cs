/*
 * Exercises the Form 15G/15H import from start to finish through PageSession. Each test builds a
 * zip holding basic.txt and, usually, income.txt. It picks the Form 15G/H import type and a
 * quarter, posts the zip, and then checks the page's alerts and the rows left in the database. The
 * constructor resets the data before each test, so every test starts from the same branches and
 * empty tables. Rejected files are checked through the Errors1.html report under Site.KBImport,
 * and by confirming that no deductee, declaration or income row was written.
 */
using System.Text;

public class Form15GHImportTests
{
    /// <summary>
    /// A basic row has 15 fields between its outer pipes. This one carries G in the fifth field and
    /// an email in the thirteenth, and ends with an empty last field.
    /// </summary>
    private static readonly string Customer15G = "|1|C1001|RAMESH KUMAR|ABCPK1234E|G|12|SHANTI APTS|MG ROAD|ANDHERI|MUMBAI|27|400053|ramesh@example.com|9820012345|";
    /// <summary>
    /// The H row leaves the email field empty and ends with a date in field 15, which the
    /// invalid-date theory case breaks.
    /// </summary>
    private static readonly string Customer15H = "|2|C1002|SITA DEVI|ABCPD5678F|H|4|GANGA NIWAS|LINK ROAD|BANDRA|PUNE|27|411001||9820054321|15/06/1950";
    /// <summary>
    /// C1001 has one income and C1002 has two, 120000 and 30000. Their sum, 150000, is what the
    /// first test expects in FORM15HBASIC.AMTTOINCPAID.
    /// </summary>
    private static readonly string Incomes = "|1|C1001|FD0001|194A|50000\r\n|2|C1002|FD0002|194A|120000\r\n|2|C1002|RD0003|193|30000";

    public Form15GHImportTests()
    {
        // Reset runs before every test because xUnit builds a new instance of the class for each
        // test.
        TestData.Reset();
        TestData.Branch(1);
        TestData.Branch(2);
        // Branch 3 is given code '30', which differs from its ID, for the theory case whose rows
        // name branch 30.
        Site.Execute("INSERT INTO COMPANYBRANCH (BRANCHID, BRANCHCODE, BRANCHNAME) VALUES (3, '30', 'Branch 30')");
    }

    private static byte[] Zip(string basic, string income)
    {
        // A null income leaves income.txt out of the zip, which the refused-zip test relies on.
        return income == null ? TestData.Zip(("basic.txt", Encoding.ASCII.GetBytes(basic)))
            : TestData.Zip(("basic.txt", Encoding.ASCII.GetBytes(basic)), ("income.txt", Encoding.ASCII.GetBytes(income)));
    }

    private static async Task<PageSession> Import(string quarter, byte[] zip)
    {
        // The steps run in this order. The import-type postback comes first because it re-renders
        // the form with the zip option. Only after that are the quarter and the file sent.
        PageSession page = await PageSession.Open();
        await page.Choose("ImportType", "rdbForm15GHFileImport", postBack: true);
        // The quarter radio has no postback, so it only sets the field that the Import post
        // carries.
        await page.Choose("Quarter", quarter);
        await page.Import("form15gh.zip", zip);
        return page;
    }

    private static long Count(string table)
    {
        // The table name is joined straight into the SQL. The cast assumes that count(*) comes
        // back as a long.
        return (long)Site.Scalar("SELECT count(*) FROM " + table);
    }

    [Fact]
    public async Task ZipOfTwoCustomersLandsTheirDeducteesDeclarationsAndIncomes()
    {
        using PageSession page = await Import("rdbForm15GHQ2", Zip(Customer15G + "\r\n" + Customer15H, Incomes));

        Assert.Contains("Data Imported Successfully", page.Alerts);
        // Both deductees get NONEMPLOYEE.SERIALNO 1. The email is stored but not checked here, and
        // branch IDs come from the rows' branch codes 1 and 2.
        Assert.Equal(new[] { new object[] { 1, "C1001", "RAMESH KUMAR", "ABCPK1234E", "12", "SHANTI APTS", "MG ROAD", "ANDHERI", "MUMBAI", 27, "400053", 1, "9820012345" },
                             new object[] { 2, "C1002", "SITA DEVI", "ABCPD5678F", "4", "GANGA NIWAS", "LINK ROAD", "BANDRA", "PUNE", 27, "411001", 1, "9820054321" } },
            Site.Query("SELECT D.BRANCHID, D.REFERENCENO, D.DEDUCTEENAME, D.DEDUCTEEPAN, D.ADDRESS1, D.ADDRESS2, D.ADDRESS3, D.ADDRESS4, D.CITY, D.STATEID, D.PINCODE, N.SERIALNO, N.MOBILENO " +
                       "FROM DEDUCTEE D JOIN NONEMPLOYEE N ON N.DEDUCTEEID = D.DEDUCTEEID ORDER BY D.REFERENCENO"));
        // Quarter 2 gives PERIODFROM = PERIODTO = 2. TOTALNOOFFORM is 0 because C1001 has no
        // earlier declaration.
        Assert.Equal(new object[] { "C1001", 2, 2, 0, 50000m }, Assert.Single(Site.Query(
            "SELECT D.REFERENCENO, B.PERIODFROM, B.PERIODTO, B.TOTALNOOFFORM, B.AMTTOINCPAID FROM FORM15GBASIC B JOIN DEDUCTEE D ON D.DEDUCTEEID = B.DEDUCTEEID")));
        Assert.Equal(new object[] { "C1002", 2, 150000m }, Assert.Single(Site.Query(
            "SELECT D.REFERENCENO, B.PERIODFROM, B.AMTTOINCPAID FROM FORM15HBASIC B JOIN DEDUCTEE D ON D.DEDUCTEEID = B.DEDUCTEEID")));
        // Section code 194A is expected to map to SECTIONID 5 together with that description.
        Assert.Equal(new object[] { "FD0001", 5, "Interest other than interest on securities", 50000m }, Assert.Single(Site.Query(
            "SELECT IDENTIFICATIONNO, SECTIONID, DESCRIPTION, INCOMEAMT FROM FORM15GINCOME JOIN FORM15GBASIC USING (DETAILID)")));
        // H incomes stay separate per account, and section 193 maps to SECTIONID 2.
        Assert.Equal(new[] { new object[] { "FD0002", 5, 120000m }, new object[] { "RD0003", 2, 30000m } }, Site.Query(
            "SELECT IDENTIFICATIONNO, SECTIONID, INCOMEAMT FROM FORM15HINCOME JOIN FORM15HBASIC USING (DETAILID) ORDER BY IDENTIFICATIONNO"));
    }

    [Fact]
    public async Task NextQuarterUpdatesTheKnownDeducteeAndCountsItsEarlierDeclaration()
    {
        (await Import("rdbForm15GHQ1", Zip(Customer15G, "|1|C1001|FD0001|194A|50000"))).Dispose();
        using PageSession page = await Import("rdbForm15GHQ2", Zip(Customer15G.Replace("RAMESH KUMAR", "RAMESH K SHAH").Replace("9820012345", "9930011111"), "|1|C1001|FD0001|194A|40000"));

        Assert.Contains("Data Imported Successfully", page.Alerts);
        // The second import updates the existing deductee's name and mobile number in place
        // instead of adding another deductee.
        Assert.Equal(new object[] { "RAMESH K SHAH", "9930011111" }, Assert.Single(Site.Query(
            "SELECT D.DEDUCTEENAME, N.MOBILENO FROM DEDUCTEE D JOIN NONEMPLOYEE N ON N.DEDUCTEEID = D.DEDUCTEEID")));
        // The quarter 2 declaration counts one earlier form, and its AGGREGATEAMT 50000 is the
        // quarter 1 amount. The quarter 1 row keeps 0 and 0.
        Assert.Equal(new[] { new object[] { 1, 0, 0m, 50000m }, new object[] { 2, 1, 50000m, 40000m } }, Site.Query(
            "SELECT PERIODFROM, TOTALNOOFFORM, AGGREGATEAMT, AMTTOINCPAID FROM FORM15GBASIC ORDER BY DETAILID"));
        Assert.Equal(new[] { new object[] { 1, 50000m }, new object[] { 2, 40000m } }, Site.Query(
            "SELECT B.PERIODFROM, I.INCOMEAMT FROM FORM15GINCOME I JOIN FORM15GBASIC B USING (DETAILID) ORDER BY B.DETAILID"));
    }

    [Fact]
    public async Task CustomerIDsInLowerCaseOrStartingAnotherOfTheBranchLandWithTheirIncomes()
    {
        // C100 is a prefix of C1001. A lowercase c1002 is expected to be stored upper-cased, as
        // asserted below.
        string basic = Customer15G + "\r\n|1|C100|ASHA RAO|ABCPR4321E|G|7|SHANTI APTS|MG ROAD|ANDHERI|MUMBAI|27|400053||9820011111|\r\n" + Customer15H.Replace("C1002", "c1002");
        string incomes = "|1|C1001|FD0001|194A|50000\r\n|1|C100|FD0009|194A|7000\r\n|2|c1002|FD0002|194A|120000";

        using PageSession page = await Import("rdbForm15GHQ1", Zip(basic, incomes));

        Assert.Contains("Data Imported Successfully", page.Alerts);
        Assert.Equal(new[] { "C100", "C1001", "C1002" }, Site.Query("SELECT REFERENCENO FROM DEDUCTEE ORDER BY 1").Select(row => row[0]));
        // Incomes from both the G and H tables are flattened into "ID amount" strings. This shows
        // that each income reached the deductee whose ID it names.
        Assert.Equal(new[] { "C100 7000", "C1001 50000", "C1002 120000" }, Site.Query(
            "SELECT D.REFERENCENO, I.INCOMEAMT FROM FORM15GINCOME I JOIN FORM15GBASIC B USING (DETAILID) JOIN DEDUCTEE D ON D.DEDUCTEEID = B.DEDUCTEEID " +
            "UNION ALL SELECT D.REFERENCENO, I.INCOMEAMT FROM FORM15HINCOME I JOIN FORM15HBASIC B USING (DETAILID) JOIN DEDUCTEE D ON D.DEDUCTEEID = B.DEDUCTEEID ORDER BY 1").Select(row => string.Join(" ", row)));
    }

    /// <summary>
    /// The error report cells read: row, file, field position, message. The position counts fields
    /// from 1 after the leading pipe, so PAN is 4, email is 13 and date is 15, and a field-count
    /// error has NA. The cases are: 14 fields with the email missing, unknown branch 9, two email
    /// addresses, the same PAN under two IDs (also under branch 30), a date with an extra part, and
    /// an income for a customer absent from basic.txt.
    /// </summary>
    [Theory]
    [InlineData("|1|C1001|RAMESH KUMAR|ABCPK1234E|G|12|SHANTI APTS|MG ROAD|ANDHERI|MUMBAI|27|400053|9820012345|",
        "<td>1</td><td>Basic</td><td>NA</td><td>Invalid no. of parameters present in Row No.1. Excepted parameters(excluding |) are 15. No. of parameters present: 14</td>")]
    [InlineData("|9|C1001|RAMESH KUMAR|ABCPK1234E|G|12|SHANTI APTS|MG ROAD|ANDHERI|MUMBAI|27|400053||9820012345|",
        "<td>1</td><td>Basic</td><td>1</td><td>Branch Code (9) doesn't exist</td>")]
    [InlineData("|1|C1001|RAMESH KUMAR|ABCPK1234E|G|12|SHANTI APTS|MG ROAD|ANDHERI|MUMBAI|27|400053|ramesh@example.com, ramesh|9820012345|",
        "<td>1</td><td>Basic</td><td>13</td><td>EmailID is not correct. Check for Email Address is in an valid format.</td>")]
    [InlineData("|1|C1001|RAMESH KUMAR|ABCPK1234E|G|12|SHANTI APTS|MG ROAD|ANDHERI|MUMBAI|27|400053||9820012345|\r\n|1|C1003|RAMESH K|ABCPK1234E|G|12|SHANTI APTS|MG ROAD|ANDHERI|MUMBAI|27|400053||9820012345|",
        "<td>2</td><td>Basic</td><td>4</td><td>Specified Customer Detail is already present in import file in another line</td>")]
    [InlineData("|30|C1001|RAMESH KUMAR|ABCPK1234E|G|12|SHANTI APTS|MG ROAD|ANDHERI|MUMBAI|27|400053||9820012345|\r\n|30|C1003|RAMESH K|ABCPK1234E|G|12|SHANTI APTS|MG ROAD|ANDHERI|MUMBAI|27|400053||9820012345|",
        "<td>2</td><td>Basic</td><td>4</td><td>Specified Customer Detail is already present in import file in another line</td>", "|30|C1001|FD0001|194A|50000")]
    [InlineData("|2|C1002|SITA DEVI|ABCPD5678F|H|4|GANGA NIWAS|LINK ROAD|BANDRA|PUNE|27|411001||9820054321|15/06/1950/7",
        "<td>1</td><td>Basic</td><td>15</td><td>Not a valid date</td>", "|2|C1002|FD0002|194A|120000")]
    [InlineData("|1|C1001|RAMESH KUMAR|ABCPK1234E|G|12|SHANTI APTS|MG ROAD|ANDHERI|MUMBAI|27|400053||9820012345|",
        "<td>2</td><td>Income</td><td>2</td><td>Specified Customer ID(C9999) should not be present in Basic Detail</td>", "|1|C1001|FD0001|194A|50000\r\n|1|C9999|FD0009|194A|50000")]
    public async Task BadBasicFileGivesTheErrorReportAndWritesNothing(string basic, string error, string income = "|1|C1001|FD0001|194A|50000")
    {
        using PageSession page = await Import("rdbForm15GHQ1", Zip(basic, income));

        // Even when only one row is bad, the whole import is rejected.
        Assert.Contains("Some Error(s) Found.Click on View Error(s) for more Details", page.Alerts);
        Assert.Equal("View Error(s)", page.Text("hlnkOpenErrors"));
        Assert.Contains(error, File.ReadAllText(Path.Combine(Site.KBImport, "Errors1.html")));
        // The sum of all three counts must be zero, so the rows that passed checks were not
        // written either.
        Assert.Equal(0, Count("DEDUCTEE") + Count("FORM15GBASIC") + Count("FORM15GINCOME"));
    }

    [Fact]
    public async Task ZipWithoutIncomeFileIsRefused()
    {
        using PageSession page = await Import("rdbForm15GHQ1", Zip(Customer15G, null));

        // The \n here is a real newline, because Alerts unescapes the script's backslash
        // sequences.
        Assert.Contains("Invalid TXT Files Name. \nFiles Name should be basic and income.", page.Alerts);
        Assert.Equal(0, Count("DEDUCTEE") + Count("FORM15GBASIC"));
    }
}
