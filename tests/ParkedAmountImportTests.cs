/// <summary>
/// Tests the parked-amount text import. Each line reads branch|amount|account, and the file is
/// posted after choosing this import type and a month. The PARKEDAMOUNT rows are then read back in
/// branch and account order. The constructor starts each test from reset data with branches 1 and
/// 2, and the tests check that a good file replaces the chosen month's rows. Any bad line leaves
/// the table empty and is reported in Errors.html or refused outright.
/// </summary>
public class ParkedAmountImportTests
{
    public ParkedAmountImportTests()
    {
        TestData.Reset();
        TestData.Branch(1);
        TestData.Branch(2);
    }

    private static async Task<PageSession> ImportParkedAmounts(string month, params string[] lines)
    {
        PageSession page = await PageSession.Open();
        await page.Choose("ImportType", "rdbParkedAmount", postBack: true);
        // The month list is set without a postback, so only the stored field changes.
        page.Select("ddlMonth", month);
        // Lines are joined with CRLF and sent as ASCII.
        await page.Import("parked.txt", System.Text.Encoding.ASCII.GetBytes(string.Join("\r\n", lines)));
        return page;
    }

    private static List<object[]> Amounts()
    {
        return Site.Query("SELECT BRANCHID, MONTHYEAR, F1ACCOUNTNUMBER, F1AMOUNT FROM PARKEDAMOUNT ORDER BY BRANCHID, F1ACCOUNTNUMBER");
    }

    [Fact]
    public async Task FileSavesItsAmountsForTheChosenMonthInPlaceOfThoseSavedBefore()
    {
        // OLD sits in the month being imported and must be replaced. DECEMBER has a different
        // MONTHYEAR and must survive.
        Site.Execute("INSERT INTO PARKEDAMOUNT (BRANCHID, MONTHYEAR, F1ACCOUNTNUMBER, F1AMOUNT) VALUES (1, 12026, 'OLD', 5), (1, 122025, 'DECEMBER', 7)");

        using PageSession page = await ImportParkedAmounts("1", "1|1,500.50|SB001", "2|300|SB003", "1|200|SB002");

        Assert.Contains("Data Imported Successfully", page.Alerts);
        // "1,500.50" is expected as 1500.5, so the thousands separator is accepted. Month "1" is
        // stored as 12026, the month followed by the year, matching the pattern of 122025.
        Assert.Equal(new[]
        {
            new object[] { 1, 122025, "DECEMBER", 7m },
            new object[] { 1, 12026, "SB001", 1500.5m },
            new object[] { 1, 12026, "SB002", 200m },
            new object[] { 2, 12026, "SB003", 300m }
        }, Amounts());
    }

    [Fact]
    public async Task UnknownBranchGivesTheErrorReportAndWrongFieldCountIsRefused()
    {
        using PageSession page = await ImportParkedAmounts("6", "1|100|SB001", "99|200|SB002");

        Assert.Equal(new[] { "Some Error(s) Found.Click View Error(s) for More Details", "Failed During Importing" }, page.Alerts);
        Assert.Equal("View Error(s)", page.Text("hlnkOpenErrors"));
        Assert.Contains("<tr><td>2</td><td>99</td><td>Branch Code does not Exist in Branch Master</td></tr>", File.ReadAllText(Path.Combine(Site.KBImport, "Errors.html")));
        Assert.Empty(Amounts());

        using PageSession wrongFields = await ImportParkedAmounts("6", "1|100|SB001", "2|200");

        Assert.Equal(new[] { "Invalid file.  Parameters not proper in line 2", "Failed During Importing" }, wrongFields.Alerts);
        Assert.Empty(Amounts());
    }
}
