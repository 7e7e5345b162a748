/// <summary>
/// Each test starts from an emptied database and queue folder, with branch 1 holding deductor
/// details for quarter 1, then uploads a "||"-separated TDS file through a page session and checks
/// the outcome. A valid file, plain or zipped, must leave one '^'-separated queue message and one
/// active IMPORTSTATUS row. A bad field or a locked quarter must leave neither.
/// </summary>
public class TdsImportTests
{
    private static string[] Line(string customerID, string pan, string amount, string tax)
    {
        // Positions matter: the amount is the twelfth field (index 11), the tax the sixteenth and
        // the customer ID the twenty-second, counting "|194A" as the first.
        return new[] { "|194A", "2", pan, "Customer " + customerID, "Flat 1", "Main Road", "", "", "Mumbai", "27", "400001", amount, "15/05/2025", "10", "Y", tax, "15/05/2025", "20/05/2025", "0510001", "12345", "07/06/2025", customerID, "", "", "" };
    }

    public TdsImportTests()
    {
        // xUnit creates a new instance for every test, so this reset runs before each one.
        TestData.Reset();
        TestData.Branch(1, 1);
    }

    [Fact]
    public async Task GoodFileQueuesOneImportRequest()
    {
        using PageSession page = await PageSession.Open();
        await page.Import("tds.txt", TestData.Lines(Line("C001", "ABCPE1234F", "10000", "1000"), Line("C002", "ABCPE1235F", "20000", "2000")));

        Assert.Contains("Importing request has been initiated. \nKindly revisit the Custom Import screen after some time.", page.Alerts);
        string message = Assert.Single(Directory.GetFiles(TestData.Queue));
        string[] data = File.ReadAllText(message).Split('^');
        // The message's second to fifth fields must be the configured branch ID, then "2", "Head
        // Office" and "1".
        Assert.Equal(new[] { Site.BranchID, "2", "Head Office", "1" }, data.Skip(1).Take(4));
        Assert.Equal("tds.txt", data[10]);
        object[] status = Assert.Single(Site.Query("SELECT QUEUEID, CURSTATUS, MONTHID FROM IMPORTSTATUS WHERE ISREQUESTACTIVE"));
        // QUEUEID must equal the message's file name, which ties the status row to the queued
        // file.
        Assert.Equal(new object[] { Path.GetFileName(message), 1, 5 }, status);
        Assert.Equal("Under Progress...", page.Text("lblstatus"));

        using PageSession next = await PageSession.Open();
        // A fresh session shows the same label, so the status outlives the page that made the
        // request.
        Assert.Equal("Under Progress...", next.Text("lblstatus"));
    }

    [Fact]
    public async Task FileWithABadFieldGivesTheErrorReportAndQueuesNothing()
    {
        using PageSession page = await PageSession.Open();
        await page.Import("tds.txt", TestData.Lines(Line("C001", "ABCPE1234F", "10000", "1000"), Line("C002", "ABCPE1235F", "20,0x0", "2000")));

        Assert.Contains("Some Error(s) Found.Click on View Error(s) for more Details", page.Alerts);
        Assert.Equal("View Error(s)", page.Text("hlnkOpenErrors"));
        string report = File.ReadAllText(Path.Combine(Site.KBImport, "Errors.html"));
        Assert.Contains("<tr><td>2</td><td>12</td><td>Specify Valid Amount of Payment</td></tr>", report);
        // With nothing queued and no status row, a failed check stops the import before anything
        // is recorded.
        Assert.Empty(Directory.GetFiles(TestData.Queue));
        Assert.Empty(Site.Query("SELECT 1 FROM IMPORTSTATUS"));
    }

    [Fact]
    public async Task ZipFileOfOneTextFileQueuesItsRequest()
    {
        using PageSession page = await PageSession.Open();
        await page.Choose("FileType", "rdbZipFile");
        await page.Import("tds.zip", TestData.Zip(("tds.txt", TestData.Lines(Line("C001", "ABCPE1234F", "10000", "1000")))));

        Assert.Contains(page.Alerts, alert => alert.StartsWith("Importing request has been initiated."));
        string message = Assert.Single(Directory.GetFiles(TestData.Queue));
        Assert.Equal("tds.txt", File.ReadAllText(message).Split('^')[10]);
        // The uploaded archive itself is kept in KBImport, while the message names the text file
        // inside it.
        Assert.True(File.Exists(Path.Combine(Site.KBImport, "tds.zip")));
    }

    [Fact]
    public async Task LockedQuarterIsRefusedAndQueuesNothing()
    {
        // The lock matches branch 1, created in the constructor, with form 2 and quarter 1.
        Site.Execute("INSERT INTO CHALLANLOCK (BRANCHID, FORMID, QUARTER) VALUES (1, 2, 1)");

        using PageSession page = await PageSession.Open();
        await page.Import("tds.txt", TestData.Lines(Line("C001", "ABCPE1234F", "10000", "1000")));

        Assert.Contains("Specified quarter details has locked in Bulk Challan for selected Branch. Cannot Import", page.Alerts);
        Assert.Empty(Directory.GetFiles(TestData.Queue));
        Assert.Empty(Site.Query("SELECT 1 FROM IMPORTSTATUS"));
    }
}
