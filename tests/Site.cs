/*
 * Finds the repository root by walking up from the test binaries' folder, loads the site's
 * Web.config, and reads from it the financial year, the branch and that branch's import folder.
 * The database helpers open a new PostgreSQL connection for each call, bind the given values by
 * position and either run a statement or return every row as an object array. Static fields
 * initialize in declaration order, so Root must come before WebConfig, which every later field
 * reads.
 */
using System.Xml.Linq;
using Npgsql;

/// <summary>
/// The site the tests drive: its folders, its settings and its database.
/// </summary>
public static class Site
{
    public static readonly string Root = FindRoot();
    public static readonly XDocument WebConfig = XDocument.Load(Path.Combine(Root, "src", "Web.config"));
    public static readonly string FinYear = Setting("FinYear");
    public static readonly string BranchID = Setting("SelectedBranchID");
    /// <summary>
    /// For example, FinYear "2025" gives 2026, whose last two digits make the folder "2025-26",
    /// followed by the branch ID; a FinYear that isn't an integer makes int.Parse throw during type
    /// initialization.
    /// </summary>
    public static readonly string BranchFolder = Path.Combine(Root, "src", "UserFiles", FinYear + "-" + (int.Parse(FinYear) + 1).ToString().Substring(2), BranchID);
    public static readonly string KBImport = Path.Combine(BranchFolder, "KBImport");

    /// <summary>
    /// Uses the first "add" element named "System.Data.SqlClient"; First throws if there is none.
    /// </summary>
    private static readonly string connectionString = WebConfig.Descendants("add").First(e => (string)e.Attribute("name") == "System.Data.SqlClient").Attribute("connectionString").Value;

    private static string FindRoot()
    {
        string folder = AppContext.BaseDirectory;
        // Stops at the first ancestor holding Import_F005.csproj; past the filesystem root
        // GetDirectoryName returns null and Path.Combine throws.
        while (!File.Exists(Path.Combine(folder, "Import_F005.csproj")))
            folder = Path.GetDirectoryName(folder);
        return folder;
    }

    public static string Setting(string key)
    {
        // Elements without a key attribute cast to null and never match; a missing key makes First
        // throw.
        return WebConfig.Descendants("add").First(e => (string)e.Attribute("key") == key).Attribute("value").Value;
    }

    public static int Execute(string sql, params object[] values)
    {
        using NpgsqlConnection connection = new NpgsqlConnection(connectionString);
        connection.Open();
        using NpgsqlCommand command = new NpgsqlCommand(sql, connection);
        foreach (object value in values)
            command.Parameters.Add(new NpgsqlParameter { Value = value });
        return command.ExecuteNonQuery();
    }

    public static List<object[]> Query(string sql, params object[] values)
    {
        using NpgsqlConnection connection = new NpgsqlConnection(connectionString);
        connection.Open();
        using NpgsqlCommand command = new NpgsqlCommand(sql, connection);
        foreach (object value in values)
            command.Parameters.Add(new NpgsqlParameter { Value = value });
        using NpgsqlDataReader reader = command.ExecuteReader();
        List<object[]> rows = new List<object[]>();
        while (reader.Read())
        {
            object[] row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row);
        }
        return rows;
    }

    public static object Scalar(string sql, params object[] values)
    {
        // Reads every row and then returns the first column of the first row, or null when there
        // are no rows.
        return Query(sql, values).Select(row => row[0]).FirstOrDefault();
    }
}
