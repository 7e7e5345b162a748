/*
 * Tests the salary bulk import of an Excel 97-2003 workbook built in memory with NPOI. Employee
 * fills one employee row by zero-based column index with amounts that agree with each other, and
 * With overrides a cell. Workbook writes the rows from the fourth row of a second sheet, and
 * OpenSalaryBulkImport readies the page before each post. The tests then check SALARYDETAIL and
 * its deduction tables, the Errors.html and Errors.xml reports under ExcelImport, and that any
 * rejected workbook writes no deductee or salary row.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

public class SalaryBulkImportTests
{
    /// <summary>
    /// The uploaded workbook is expected to be saved here, and the error reports are read from
    /// here.
    /// </summary>
    private static readonly string ExcelImport = Path.Combine(Site.BranchFolder, "ExcelImport");

    /// <summary>
    /// Rows are ordered by reference number, so employee 101 comes before 102.
    /// </summary>
    private const string Employees =
        "SELECT D.REFERENCENO, D.DEDUCTEEVALIDATINGAUTHORITY, D.DEDUCTEENAME, D.DEDUCTEEPAN, D.PANREFERENCE, D.CITY, D.STATEID, E.SERIALNUMBER, E.DESIGNATION, E.GENDER, " +
        "S.GROSSSALARY, S.TOTALTAXABLEINCOME, S.NETTAXPAYABLE, S.TOTALTDS, S.TAXPAYABLE FROM DEDUCTEE D JOIN EMPLOYEE E ON E.DEDUCTEEID = D.DEDUCTEEID " +
        "JOIN SALARYDETAIL S ON S.DEDUCTEEID = D.DEDUCTEEID ORDER BY D.REFERENCENO";

    public SalaryBulkImportTests()
    {
        TestData.Reset();
        TestData.Branch(1);
    }

    /// <summary>
    /// An employee's row of branch 1, its amounts adding up: a standard deduction of 50000, one section 10 exemption,
    /// 80C under Chapter VI-A, a manual income tax of 40000. Columns as the workbook with the five other incomes has them.
    /// </summary>
    private static Dictionary<int, object> Employee(int refNo, string name, string pan, double basic, double section80C, double tax, double cess)
    {
        // Income after the standard deduction: for example, 900000 − 50000 = 850000.
        double income = basic - 50000;
        // Worked for 101: taxable income 850000 − 150000 = 700000, and tax plus cess 52500 + 2100
        // = 54600. With TDS of 40000 in column 121, the stored tax payable is 14600.
        return new Dictionary<int, object>
        {
            [0] = "1", [1] = refNo, [2] = "Mr.", [3] = name, [4] = pan, [5] = "Officer", [6] = "Male", [8] = "01/04/2025", [9] = "31/03/2026",
            [10] = "Flat 1", [14] = "Mumbai", [15] = "MAHARASHTRA", [16] = "400001", [19] = basic, [22] = "10(13A)", [23] = 24000, [24] = "House rent",
            [82] = basic, [83] = 50000, [86] = 50000, [87] = income, [93] = income, [94] = "80C", [95] = section80C, [96] = section80C, [112] = section80C,
            [113] = income - section80C, [114] = tax, [116] = cess, [117] = tax + cess, [121] = 40000, [123] = tax + cess
        };
    }

    private static Dictionary<int, object> With(Dictionary<int, object> row, int column, object value)
    {
        // The same dictionary is changed and returned, so nested With calls override two cells of
        // one row.
        row[column] = value;
        return row;
    }

    /// <summary>
    /// An Excel 97-2003 workbook whose second sheet holds the employees from its fourth row on.
    /// </summary>
    private static byte[] Workbook(params Dictionary<int, object>[] employees)
    {
        HSSFWorkbook workbook = new HSSFWorkbook();
        // The first sheet holds only instructions, so the employee sheet has to be the second.
        workbook.CreateSheet("Instructions").CreateRow(0).CreateCell(0).SetCellValue("Fill in the second sheet.");
        ISheet sheet = workbook.CreateSheet("Salary Details");
        sheet.CreateRow(0).CreateCell(0).SetCellValue("Salary Details");
        // Rows 0 to 2 take only header text, leaving the employees to start at index 3.
        sheet.CreateRow(1).CreateCell(160).SetCellValue("Tax Deducted");
        sheet.CreateRow(2).CreateCell(0).SetCellValue("Branch Code");
        for (int i = 0; i < employees.Length; i++)
        {
            // Index 3 is the fourth row, which the error reports call row 4 for the first
            // employee.
            IRow row = sheet.CreateRow(3 + i);
            foreach ((int column, object value) in employees[i])
            {
                // Strings become text cells and every other value becomes a numeric cell. So refNo
                // 101 is numeric and is read back as "101".
                if (value is string text)
                    row.CreateCell(column).SetCellValue(text);
                else
                    row.CreateCell(column).SetCellValue(Convert.ToDouble(value));
            }
        }
        using MemoryStream stream = new MemoryStream();
        workbook.Write(stream);
        return stream.ToArray();
    }

    private static async Task<PageSession> OpenSalaryBulkImport()
    {
        PageSession page = await PageSession.Open();
        await page.Choose("ImportType", "rdbSalaryBulkImport", postBack: true);
        // The page's first load, which the licence stand-in refuses, writes the financial year into this field.
        page.Select("hdnFinYear", Site.FinYear);
        return page;
    }

    private static byte[] TwoEmployees(double basicOfFirst = 900000)
    {
        // The second employee is female, titled Ms., and has PANNOTAVBL instead of a PAN.
        return Workbook(
            Employee(101, "Ravi Kumar", "ABCPK1234F", basicOfFirst, 150000, 52500, 2100),
            With(With(Employee(102, "Sita Devi", "PANNOTAVBL", 400000, 50000, 2500, 0), 2, "Ms."), 6, "Female"));
    }

    [Fact]
    public async Task WorkbookOfTwoEmployeesLandsThemWithTheirSalaryAndDeductions()
    {
        using PageSession page = await OpenSalaryBulkImport();
        await page.Import("salary.xls", TwoEmployees());

        Assert.Contains("Data imported successfully.", page.Alerts);
        // PANNOTAVBL is expected to give PANREFERENCE NOPAN00001 and validating authority 3.
        // MAHARASHTRA gives state 19 and Female gives gender 1. For 102, the tax payable is 40000
        // − 2500 = 37500.
        Assert.Equal(new[]
        {
            new object[] { "101", 1, "Ravi Kumar", "ABCPK1234F", "", "Mumbai", 19, 1, "Officer", 0, 900000m, 700000m, 54600m, 40000m, 14600m },
            new object[] { "102", 3, "Sita Devi", "PANNOTAVBL", "NOPAN00001", "Mumbai", 19, 2, "Officer", 1, 400000m, 300000m, 2500m, 40000m, 37500m }
        }, Site.Query(Employees));
        // 80C rows use section 3, the standard deduction uses section 24 and 10(13A) uses section
        // 30, one row each per employee.
        Assert.Equal(new[] { new object[] { 3, 150000m, 150000m }, new object[] { 3, 50000m, 50000m } },
            Site.Query("SELECT SALARYSECTIONID, GROSSAMOUNT, DEDUCTIBLEAMOUNT FROM CHAPTERVIADETAIL ORDER BY SALARYDETAILID"));
        Assert.Equal(new[] { new object[] { 24, 50000m }, new object[] { 24, 50000m } }, Site.Query("SELECT SALARYSECTIONID, AMOUNT FROM SECTION16DETAIL ORDER BY SALARYDETAILID"));
        Assert.Equal(new[] { new object[] { 30, 24000m, "House rent" }, new object[] { 30, 24000m, "House rent" } },
            Site.Query("SELECT SALARYSECTIONID, AMOUNT, REMARKS FROM SECTION10DETAIL ORDER BY SALARYDETAILID"));
        // Exactly one uploaded .xls is kept in the folder.
        Assert.Single(Directory.GetFiles(ExcelImport, "*.xls"));
    }

    [Fact]
    public async Task NewWorkbookOfTheSameEmployeesReplacesTheirSalaryAndCountsTheirDeductions()
    {
        using PageSession page = await OpenSalaryBulkImport();
        await page.Import("salary.xls", TwoEmployees());
        int ravi = (int)Site.Scalar("SELECT DEDUCTEEID FROM DEDUCTEE WHERE REFERENCENO = '101'");
        // A salary deduction of the first quarter as the daily salary import writes it, by position: serial number,
        // 1, quarter, branch ID, form 1, deductee ID... tax deducted 16th, payment date 18th.
        Site.Execute("INSERT INTO DEDUCTIONDETAIL (DEDUCTEECODE, ASSESSMENTYEAR, FINANCIALPERIOD, SERIALNO, FORMTYPE, QUARTER, IDDETAILS, RATE) VALUES (1, 1, 1, '1', 1, $1, '5000', '2025-05-15')", ravi);

        using PageSession again = await OpenSalaryBulkImport();
        // The second workbook raises the first employee's basic pay to 950000.
        await again.Import("salary.xls", TwoEmployees(basicOfFirst: 950000));

        Assert.Contains("Data imported successfully.", again.Alerts);
        Assert.Equal(2L, Site.Scalar("SELECT count(*) FROM DEDUCTEE"));
        // The inserted deduction of 5000 is counted: TOTALTDS is 40000 + 5000 = 45000. Tax payable
        // is 52500 + 2100 − 45000 = 9600.
        Assert.Equal(new object[] { ravi, 950000m, 5000m, 45000m, 9600m },
            Site.Query("SELECT DEDUCTEEID, GROSSSALARY, INCOMETAXDEDUCTED, TOTALTDS, TAXPAYABLE FROM SALARYDETAIL ORDER BY DEDUCTEEID")[0]);
        // The counts stay at 2, so the salary and Chapter VI-A rows were replaced rather than
        // added.
        Assert.Equal(2L, Site.Scalar("SELECT count(*) FROM SALARYDETAIL"));
        Assert.Equal(2L, Site.Scalar("SELECT count(*) FROM CHAPTERVIADETAIL"));
    }

    [Fact]
    public async Task BadPanOrAmountsThatDoNotAddUpGiveTheErrorReportAndWriteNothing()
    {
        using PageSession page = await OpenSalaryBulkImport();
        // Row 4 has a nine-character PAN. In row 5, the gross in column 82 is 400100, which
        // differs from the 400000 in column 19.
        await page.Import("salary.xls", Workbook(
            Employee(101, "Ravi Kumar", "ABCPK1234", 900000, 150000, 52500, 2100),
            With(Employee(102, "Sita Devi", "PANNOTAVBL", 400000, 50000, 2500, 0), 82, 400100)));

        Assert.Contains("Invalid data found in uploaded file", page.Alerts);
        Assert.Equal("View Error(s)", page.Text("hlnkOpenErrors"));
        string report = File.ReadAllText(Path.Combine(ExcelImport, "Errors.html"));
        // The PAN error is reported at column 5 and the gross mismatch at column 83.
        Assert.Contains("<tr><td>4</td><td>5</td><td>PAN entered is not correct.\nPAN should be of 10 characters.</td></tr>", report);
        Assert.Contains("<tr><td>5</td><td>83</td><td>Gross Salary is mismatching</td></tr>", report);
        string errors = File.ReadAllText(Path.Combine(ExcelImport, "Errors.xml"));
        Assert.Contains("<ColName>PAN No</ColName>", errors);
        Assert.Contains("<ColName>Gross Income</ColName>", errors);
        // Every row of the workbook has an error, and the check is that no deductee or salary row
        // is written.
        Assert.Equal(0L, Site.Scalar("SELECT (SELECT count(*) FROM DEDUCTEE) + (SELECT count(*) FROM SALARYDETAIL)"));
    }

    [Fact]
    public async Task SurchargeAndAFurniturePerquisiteOfTenthsAreKept()
    {
        // A surcharge of 1000 in the tax payable; furniture costing 3, whose perquisite is 0.3, in the perquisites and gross salary.
        Dictionary<int, object> ravi = Employee(101, "Ravi Kumar", "ABCPK1234F", 900000, 150000, 52500, 2100);
        // Tax payable becomes 52500 + 1000 + 2100 = 55600. The 0.3 perquisite is added to gross
        // salary and income, for example 900000.3.
        foreach ((int column, object value) in new (int, object)[] { (115, 1000), (117, 55600), (123, 55600), (127, 3), (129, 0.3), (130, 0.3), (132, 0.3), (21, 0.3), (82, 900000.3), (87, 850000.3) })
            ravi[column] = value;

        using PageSession page = await OpenSalaryBulkImport();
        await page.Import("salary.xls", Workbook(ravi));

        Assert.Contains("Data imported successfully.", page.Alerts);
        // Amounts are expected to keep their tenths.
        Assert.Equal(new object[] { 1000m, 55600m, 0.3m, 900000.3m }, Assert.Single(Site.Query("SELECT SURCHARGE, TOTALITPAYABLE, PERQUISITEVALUEOFFURNITURE, GROSSSALARY FROM SALARYDETAIL")));
    }

    [Fact]
    public async Task TextInAnAmountOrDateCellIsReportedWithItsRow()
    {
        using PageSession page = await OpenSalaryBulkImport();
        // The amount cells at columns 19 and 23 hold text. Column 156 holds a day that does not
        // exist in its month, beside "LIC Fund" in column 155.
        await page.Import("salary.xls", Workbook(
            With(Employee(101, "Ravi Kumar", "ABCPK1234F", 900000, 150000, 52500, 2100), 19, "nine lakh"),
            With(Employee(102, "Sita Devi", "ABCPD5678F", 400000, 50000, 2500, 0), 23, "twenty four"),
            With(With(Employee(103, "Asha Rao", "ABCPR4321E", 400000, 50000, 2500, 0), 155, "LIC Fund"), 156, "31/02/2025")));

        Assert.Contains("Invalid data found in uploaded file", page.Alerts);
        string report = File.ReadAllText(Path.Combine(ExcelImport, "Errors.html"));
        // The asserted report columns are 20, 25 and 157, for rows 4 to 6.
        Assert.Contains("<tr><td>4</td><td>20</td><td>Specify Valid Amount</td></tr>", report);
        Assert.Contains("<tr><td>5</td><td>25</td><td>Specify Valid Amount</td></tr>", report);
        Assert.Contains("<tr><td>6</td><td>157</td><td>Specify valid date</td></tr>", report);
        Assert.Contains("<ColName>Section 10 Amount 1</ColName>", File.ReadAllText(Path.Combine(ExcelImport, "Errors.xml")));
        Assert.Equal(0L, Site.Scalar("SELECT count(*) FROM SALARYDETAIL"));
    }

    [Theory]
    [InlineData("", "")]
    [InlineData("salary.xls", "Branch Code,Employee Code")]
    public async Task ImportWithoutAnExcelWorkbookSaysInvalidFile(string fileName, string content)
    {
        using PageSession page = await OpenSalaryBulkImport();
        await page.Import(fileName, System.Text.Encoding.ASCII.GetBytes(content));

        Assert.Contains("Invalid file.", page.Alerts);
        Assert.Empty(Site.Query("SELECT 1 FROM DEDUCTEE"));
    }
}
