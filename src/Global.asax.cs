using System;
using System.Configuration;
using System.Web;

/// <summary>
/// Fills a new session with the theme that Web.config names.
/// </summary>
public class Global : HttpApplication
{
    protected void Session_Start(object sender, EventArgs e)
    {
        Session["SelectTheme"] = ConfigurationManager.AppSettings["SelectTheme"];
    }
}
