/*
 * Keeps the signed-in user's per-session settings in one object stored in ASP.NET session state
 * under "SessionHelper". Current returns that object, creating and storing it on first access,
 * which is when the constructor reads the branch, financial year, client and audit flag from
 * appSettings. SelectedBranchCompany loads the selected branch's company record through
 * CompanyFacade on first use and keeps it for the rest of the session.
 */
using System;
using System.Configuration;
using System.Web;
using Jalsano.Framework.Security.Service;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessObjects;

/// <summary>
/// What the signed-in user's session holds: the branch and financial year selected, the client.
/// It is filled from Web.config when the session starts.
/// </summary>
public class SessionHelper
{
    private CompanyBranch selectedBranchCompany;

    public static SessionHelper Current
    {
        get
        {
            // Works only during a request that has session state; otherwise HttpContext.Current or
            // Session is null and this throws. Any other object stored under the key is replaced.
            SessionHelper current = HttpContext.Current.Session["SessionHelper"] as SessionHelper;
            if (current == null)
            {
                current = new SessionHelper();
                HttpContext.Current.Session["SessionHelper"] = current;
            }
            return current;
        }
    }

    public SessionHelper()
    {
        // Convert.ToInt32 turns a missing setting into 0 but throws FormatException on non-numeric
        // text; a missing IsAuditTrial likewise becomes false.
        SelectedBranchID = Convert.ToInt32(ConfigurationManager.AppSettings["SelectedBranchID"]);
        BranchName = ConfigurationManager.AppSettings["BranchName"];
        FinYear = ConfigurationManager.AppSettings["FinYear"];
        // FinYear is parsed again as a number, so its setting must be a whole number or this
        // constructor throws.
        FinancialYear = Convert.ToInt32(FinYear);
        ClientName = Convert.ToInt32(ConfigurationManager.AppSettings["ClientName"]);
        IsAuditTrial = Convert.ToBoolean(ConfigurationManager.AppSettings["IsAuditTrial"]);
        AuthenticationService = new AuthenticationService();
    }

    public int SelectedBranchID { get; set; }
    public string BranchName { get; set; }
    public string FinYear { get; set; }
    public int FinancialYear { get; set; }
    public int ClientName { get; set; }
    public bool IsAuditTrial { get; set; }
    public AuthenticationService AuthenticationService { get; private set; }

    public CompanyBranch SelectedBranchCompany
    {
        get
        {
            if (selectedBranchCompany == null)
            {
                // Loaded once and then cached. Changing SelectedBranchID afterwards does not
                // refresh it, while a null result is fetched again on the next read.
                selectedBranchCompany = new CompanyFacade().GetCompanyBranch(SelectedBranchID);
            }
            return selectedBranchCompany;
        }
    }
}
