using Jalsano.WebLicense;

/// <summary>
/// What the application holds for every user: its licence.
/// </summary>
public class ApplicationHelper
{
    private static readonly ApplicationHelper current = new ApplicationHelper();

    public static ApplicationHelper Current
    {
        get { return current; }
    }

    private ApplicationHelper()
    {
        License = new License();
    }

    public License License { get; private set; }
}
