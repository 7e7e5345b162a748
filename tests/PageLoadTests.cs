/*
 * Checks what the page shows before any import. A plain GET is answered with a redirect. After
 * PageSession.Open's postback, the import options are enabled and the branch's last import status
 * is shown. Choosing the Form 15G/H option is expected to swap the file-kind radios. The
 * assembly-wide attribute turns off parallel test runs for every class here, since they share one
 * site and one database.
 */
using System.Net;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PageLoadTests
{
    [Fact]
    public async Task PlainRequestIsRedirectedHomeAsTheLicenceIsRefused()
    {
        using PageSession page = new PageSession();
        // The client does not follow redirects, so the 302 and its Location header stay visible.
        HttpResponseMessage response = await page.Get();
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        Assert.EndsWith("/Shared/Home.aspx", response.Headers.Location.ToString());
    }

    [Fact]
    public async Task PostbackShowsTheFormAndTheBranchsImportStatus()
    {
        // The table is cleared first so that the label can only show the row inserted next.
        Site.Execute("DELETE FROM IMPORTSTATUS");
        // MONTHID 4 is expected to show as April and RECCOUNT 7 as "7 records". The branch ID is
        // parsed from Site.BranchID so that the row matches the site's branch.
        Site.Execute("INSERT INTO IMPORTSTATUS (BRANCHID, MONTHID, ISREQUESTACTIVE, CURSTATUS, RECCOUNT, IMPORTEDDATE) VALUES ($1, 4, true, 2, 7, '2025-05-02 10:30')", int.Parse(Site.BranchID));

        using PageSession page = await PageSession.Open();

        foreach (string radio in new[] { "rdbImportTDS", "rdbDailyImport", "rdbForm15GHFileImport", "rdbParkedAmount", "rdbCINFileImport", "rdbSalaryBulkImport" })
            Assert.True(page.IsEnabled(radio), radio);
        Assert.StartsWith("Import Successfull. <br />7 records of April month imported at 02/05/2025 10:30", page.Text("lblstatus"));
    }

    [Fact]
    public async Task ChoosingForm15GHTurnsTheZipOptionOnAndTheTextOptionOff()
    {
        using PageSession page = await PageSession.Open();
        // Before the postback, the text-file option is the checked default.
        Assert.True(page.IsChecked("rdbTextFile"));

        await page.Choose("ImportType", "rdbForm15GHFileImport", postBack: true);

        Assert.True(page.IsChecked("rdbZipFile"));
        Assert.True(page.IsEnabled("rdbZipFile"));
        Assert.False(page.IsChecked("rdbTextFile"));
        Assert.False(page.IsEnabled("rdbTextFile"));
    }
}
