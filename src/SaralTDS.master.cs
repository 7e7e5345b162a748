using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// The application's master page: the header panel and the content.
/// </summary>
public partial class SaralTDS : MasterPage
{
    protected Label lblPanelHeader;

    public string PanelHeader
    {
        get { return lblPanelHeader.Text; }
        set { lblPanelHeader.Text = value; }
    }
}
