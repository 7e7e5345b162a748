using System.IO.Compression;

/// <summary>
/// Puts the database and the site's folders into a known state, and makes import files.
/// </summary>
public static class TestData
{
    public static readonly string Queue = Path.Combine(Site.Root, "src", "App_Data", "MSMQ", "f005import");

    public static void Reset()
    {
        // Restarting identities makes IDs start at 1 again, which the tests count on. Cascade also
        // empties tables that reference these ones.
        Site.Execute("TRUNCATE IMPORTSTATUS, ERETURN, CHALLANLOCK, PARKEDAMOUNT, CHALLAN, BANK, SECTION10DETAIL, SECTION16DETAIL, CHAPTERVIADETAIL, SALARYDETAIL, FORM15GINCOME, FORM15HINCOME, FORM15GBASIC, FORM15HBASIC, DEDUCTIONDETAIL, NONEMPLOYEE, EMPLOYEE, DEDUCTEE, DEDUCTOR, COMPANYBRANCH RESTART IDENTITY CASCADE");
        foreach (string folder in new[] { Queue, Site.BranchFolder })
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
        // The queue folder is recreated because tests list its files, and Directory.GetFiles
        // throws on a missing folder. The branch folder is left for the site to create.
        Directory.CreateDirectory(Queue);
    }

    /// <summary>
    /// A branch whose ID is the number of its code, with deductor details for the given quarters.
    /// </summary>
    public static void Branch(int code, params int[] deductorQuarters)
    {
        Site.Execute("INSERT INTO COMPANYBRANCH (BRANCHID, BRANCHCODE, BRANCHNAME, PAN, ADDRESS1, CITY) VALUES ($1, $2, $3, 'AAACB1234C', 'Main Road', 'Mumbai')", code, code.ToString(), "Branch " + code);
        foreach (int quarter in deductorQuarters)
            Site.Execute("INSERT INTO DEDUCTOR (BRANCHID, QUARTER, DEDUCTORNAME, STATEID) VALUES ($1, $2, 'Deductor', 27)", code, quarter);
    }

    /// <summary>
    /// A text file of the given lines, each of its fields separated by "||".
    /// </summary>
    public static byte[] Lines(params string[][] lines)
    {
        // Lines are joined with CRLF, with no line break after the last one.
        return System.Text.Encoding.ASCII.GetBytes(string.Join("\r\n", lines.Select(fields => string.Join("||", fields))));
    }

    /// <summary>
    /// The lines of today's daily import summary, their runs of spaces made one.
    /// </summary>
    public static string[] Summary()
    {
        // The name carries today's date, so it must be read on the day the import ran.
        string summary = File.ReadAllText(Path.Combine(Site.KBImport, "DailyImport_" + DateTime.Now.ToString("ddMMyyyy") + ".txt"));
        return summary.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(line => System.Text.RegularExpressions.Regex.Replace(line.Trim(), "\\s+", " ")).ToArray();
    }

    public static byte[] Zip(params (string Name, byte[] Content)[] files)
    {
        using MemoryStream stream = new MemoryStream();
        // The archive has to be disposed before ToArray so that its central directory is written.
        using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create))
        {
            foreach ((string name, byte[] content) in files)
            {
                using Stream entry = archive.CreateEntry(name).Open();
                entry.Write(content);
            }
        }
        return stream.ToArray();
    }
}
