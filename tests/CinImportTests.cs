/// <summary>
/// Tests the CIN import of the upload page from end to end. Each test opens a page session, chooses
/// the CIN file import and uploads a text file built from Line. It then checks the alerts, the
/// challan and bank rows, and the error files written under the KB import folder. The constructor
/// sets up one branch, one known bank with code 6390009, and challans 501 to 503 with no bank
/// details. Each theory runs once for the plain layout and once for the =UPPER(" layout.
/// </summary>
public class CinImportTests
{
    public CinImportTests()
    {
        // Reset comes before the inserts, so each test starts with exactly one bank and three
        // challans; leftover rows would break the bank count of three and the null challan number
        // that the failure test checks.
        TestData.Reset();
        TestData.Branch(1);
        Site.Execute("INSERT INTO BANK (BANKNAME, BRANCHNAME, BANKCODE) VALUES ('State Bank', 'Fort', '6390009')");
        // The three challans have no BSR code, date or bank challan number yet; the import is what
        // fills them in.
        Site.Execute("INSERT INTO CHALLAN (CHALLANID, BRANCHID, FORMID, QUARTER, SECTIONID) VALUES (501, 1, 2, 1, 5), (502, 1, 2, 1, 5), (503, 1, 2, 1, 5)");
    }

    /// <summary>
    /// A line of the bank's 281 file: 25 fields, amounts quoted with their commas, the challan ID 21st and the CIN 25th;
    /// or, in the =UPPER(" form, 26 fields and a closing comma, the challan ID 22nd and the CIN as a formula 26th.
    /// </summary>
    private static string Line(bool upperForm, int challanID, string cin)
    {
        List<string> fields = new List<string> { "281", "MUMA12345B", "2026-27", "0020", "200", "194A", "Branch 1", "Mumbai", "400001", "15/05/2025" };
        // The upper layout has one more "0" amount field. That extra field is what moves the
        // challan ID and the CIN one place later than in the plain layout. In the plain layout the
        // commas inside "1,500.00" sit within quotes.
        fields.AddRange(upperForm ? new[] { "1500.00", "0", "0", "0", "0", "1500.00", "0" } : new[] { "\"1,500.00\"", "0", "0", "0", "0", "\"1,500.00\"" });
        fields.AddRange(new[] { "N", "C", "Deductor", "Q1", challanID.ToString(), "0", "0", "0" });
        // In the upper form the importer gets a spreadsheet formula and must take the 20 digits
        // out of the =UPPER("...") wrapper.
        fields.Add(upperForm ? "=UPPER(\"" + cin + "\")" : cin);
        return string.Join(",", fields) + (upperForm ? "," : "");
    }

    private static async Task<PageSession> ImportCin(params string[] lines)
    {
        PageSession page = await PageSession.Open();
        await page.Choose("ImportType", "rdbCINFileImport", postBack: true);
        // The header line is row 1 of the file, so the first data line is row 2 in any error
        // report.
        await page.Import("cin.txt", System.Text.Encoding.ASCII.GetBytes("Major Head,TAN,...\r\n" + string.Join("\r\n", lines)));
        return page;
    }

    private static List<object[]> Challans()
    {
        // The LEFT JOIN keeps challans whose BANKID is still null, so a challan the import did not
        // touch still appears, with null bank columns.
        return Site.Query("SELECT C.CHALLANID, B.BANKCODE, B.BANKNAME, C.BSRCODE, C.CHALLANPAIDDATE, C.BANKCHALLANNO FROM CHALLAN C LEFT JOIN BANK B ON B.BANKID = C.BANKID ORDER BY C.CHALLANID");
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task FileGivesItsChallansTheirCinAndAddsTheNewBank(bool upperForm)
    {
        // The first line's bank is new, the second's known, the third's new again.
        using PageSession page = await ImportCin(Line(upperForm, 501, "05100011505202512345"), Line(upperForm, 502, "63900090706202500042"), Line(upperForm, 503, "00043290807202500077"));

        Assert.Equal(new[] { "Data Imported Successfully" }, page.Alerts);
        // The CIN 05100011505202512345 splits into BSR code 0510001, date 15/05/2025 and number
        // 12345. No bank has code 0510001, so one is added with the code as its name too. Code
        // 6390009 matches State Bank, which keeps its name.
        Assert.Equal(new[]
        {
            new object[] { 501, "0510001", "0510001", "0510001", new DateTime(2025, 5, 15), "12345" },
            new object[] { 502, "6390009", "State Bank", "6390009", new DateTime(2025, 6, 7), "00042" },
            new object[] { 503, "0004329", "0004329", "0004329", new DateTime(2025, 7, 8), "00077" }
        }, Challans());
        // One known bank and two added ones make three; the known code 6390009 is not added a
        // second time.
        Assert.Equal(3L, Site.Scalar("SELECT count(*) FROM BANK"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task UnknownChallanIDGivesItsLinesToDownloadAndTheErrorReport(bool upperForm)
    {
        using PageSession page = await ImportCin(Line(upperForm, 501, "63900091505202512345"), Line(upperForm, 999, "63900091505202512346"));

        Assert.Equal("Download", page.Text("hlnkErrorLines"));
        // Only the line with challan 999 is written, and always with one trailing comma: the plain
        // layout gains one and the upper layout keeps its own.
        Assert.Equal(new[] { Line(upperForm, 999, "63900091505202512346").TrimEnd(',') + "," }, File.ReadAllLines(Path.Combine(Site.KBImport, "CINErrorLines.txt")));
        Assert.Equal("View Error(s)", page.Text("hlnkOpenErrors"));
        Assert.Contains("<td>Given Challan ID does not exist. Click on download to get filtered Error Lines and update the records manually</td>", File.ReadAllText(Path.Combine(Site.KBImport, "Errors.html")));
        // The line with the known challan 501 is still imported, even though the other line fails.
        Assert.Equal("12345", Site.Scalar("SELECT BANKCHALLANNO FROM CHALLAN WHERE CHALLANID = 501"));
    }

    [Fact]
    public async Task UnknownCharacterIsReportedWithTheRowOfItsLineInTheFile()
    {
        using PageSession page = await ImportCin(Line(true, 501, "63900091505202512345"), Line(true, 502, "63900091505202512346").Replace("Branch 1", "Branch\t1"));

        Assert.Equal(new[] { "Some Error(s) Found.Click on View Error(s) for more Details", "Failed During Importing" }, page.Alerts);
        // The tab in the second data line is the unknown character. It is reported on row 3, since
        // the header is row 1, with column 0. Unlike an unknown challan, this stops the whole
        // import, so challan 501 stays without a number.
        Assert.Contains("<tr><td>3</td><td>0</td><td> Unknown characters found</td></tr>", File.ReadAllText(Path.Combine(Site.KBImport, "Errors.html")));
        Assert.Equal(DBNull.Value, Site.Scalar("SELECT BANKCHALLANNO FROM CHALLAN WHERE CHALLANID = 501"));
    }

    [Fact]
    public async Task FileThatIsNotTextIsRefusedAndNotSavedWhicheverFileTypeIsChosen()
    {
        using PageSession page = await PageSession.Open();
        await page.Choose("ImportType", "rdbCINFileImport", postBack: true);
        await page.Choose("FileType", "rdbZipFile");
        // The file ends in .aspx although the Zip file type was chosen; the extension check
        // refuses it either way.
        await page.Import("cin.aspx", System.Text.Encoding.ASCII.GetBytes("<%@ Page Language=\"C#\" %>"));

        Assert.Equal(new[] { "Select only .txt file." }, page.Alerts);
        Assert.False(File.Exists(Path.Combine(Site.KBImport, "cin.aspx")));
    }
}
