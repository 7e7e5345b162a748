//------------------------------------------------------------------------------
// Controls of Customization/Import_F005.aspx; the Form 15G/H radios are declared in their own part.
//------------------------------------------------------------------------------

public partial class Customization_Import_F005
{
    protected global::System.Web.UI.HtmlControls.HtmlTable tblImport;
    protected global::System.Web.UI.WebControls.RadioButton rdbImportTDS;
    protected global::System.Web.UI.WebControls.RadioButton rdbNonImportTDS;
    protected global::System.Web.UI.WebControls.RadioButton rdbDailyImport;
    protected global::System.Web.UI.WebControls.RadioButton rdbParkedAmount;
    protected global::System.Web.UI.WebControls.RadioButton rdbCINFileImport;
    protected global::System.Web.UI.WebControls.RadioButton rdbSalaryBulkImport;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow rowDailyImport;
    protected global::System.Web.UI.WebControls.RadioButton rdbTermDeposit;
    protected global::System.Web.UI.WebControls.RadioButton rdbOtherThanTermDeposit;
    protected global::System.Web.UI.WebControls.RadioButton rdbSalary;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow rowForm15GHQ;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
    protected global::System.Web.UI.WebControls.RadioButton rdbTextFile;
    protected global::System.Web.UI.WebControls.RadioButton rdbZipFile;
    protected global::System.Web.UI.WebControls.FileUpload uploadfile;
    protected global::System.Web.UI.WebControls.Button btnImport;
    protected global::System.Web.UI.WebControls.Label lblstatus;
    protected global::System.Web.UI.WebControls.HyperLink hlnkOpenErrors;
    protected global::System.Web.UI.WebControls.HyperLink hlnkOpenWarning;
    protected global::System.Web.UI.WebControls.HyperLink hlnkErrorLines;
    protected global::System.Web.UI.WebControls.HyperLink hlnkImportStatus;
    protected global::System.Web.UI.WebControls.HiddenField hdnQuarter;
    protected global::System.Web.UI.WebControls.HiddenField hdnSectionID;
    protected global::System.Web.UI.WebControls.HiddenField hdnFinYear;
}
