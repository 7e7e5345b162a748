/*
 * Plays the browser for Import_F005.aspx over one HttpClient that keeps cookies. Each response's
 * HTML is scraped for enabled hidden inputs, checked radios and selected options. These become the
 * fields that the next post sends back, so the view state travels from request to request. Choose
 * and Select only change those stored fields, while Post and Import send them as multipart form
 * data with a file part. Alerts, IsChecked, IsEnabled and Text read the last HTML with regular
 * expressions.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;

/// <summary>
/// Drives the page as a browser does: keeps the session cookie, the form's fields as last rendered, and posts them back.
/// </summary>
public sealed class PageSession : IDisposable
{
    /// <summary>
    /// The IMPORT_F005_URL environment variable overrides the local default base address.
    /// </summary>
    public static readonly string Url = (Environment.GetEnvironmentVariable("IMPORT_F005_URL") ?? "http://127.0.0.1:8080") + "/Customization/Import_F005.aspx";
    /// <summary>
    /// This is the prefix of posted control names. Element IDs use the underscore form
    /// ctl00_cphMain_ instead.
    /// </summary>
    private const string Prefix = "ctl00$cphMain$";
    /// <summary>
    /// Because redirects are not followed, a redirect response fails the 200 assertion in Send.
    /// Every request is bounded by the five-minute timeout.
    /// </summary>
    private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { Timeout = TimeSpan.FromMinutes(5) };
    private Dictionary<string, string> fields = new Dictionary<string, string>();

    public string Html { get; private set; }

    /// <summary>
    /// The first postback: just an empty view state, which the licence check lets through.
    /// </summary>
    public static async Task<PageSession> Open()
    {
        PageSession session = new PageSession();
        await session.Send(new FormUrlEncodedContent(new Dictionary<string, string> { { "__VIEWSTATE", "" } }));
        return session;
    }

    public async Task<HttpResponseMessage> Get()
    {
        return await client.GetAsync(Url);
    }

    /// <summary>
    /// Checks a radio button of a group, as clicking it does; one with AutoPostBack posts back.
    /// </summary>
    public async Task Choose(string group, string radio, bool postBack = false)
    {
        // A radio group posts the checked radio's ID as its value.
        fields[Prefix + group] = radio;
        if (postBack)
            await Post(Prefix + radio, "", null, null);
    }

    public void Select(string list, string value)
    {
        // The value must be an option value. Nothing checks that the list offers it.
        fields[Prefix + list] = value;
    }

    public Task Import(string fileName, byte[] content)
    {
        // An empty event target makes Post add btnImport=Import, which posts as a click on the
        // Import button does.
        return Post("", "", fileName, content);
    }

    public async Task Post(string eventTarget, string eventArgument, string fileName, byte[] content)
    {
        MultipartFormDataContent form = new MultipartFormDataContent();
        // The stored fields are copied, so the event and button entries never enter them.
        Dictionary<string, string> values = new Dictionary<string, string>(fields);
        values["__EVENTTARGET"] = eventTarget;
        values["__EVENTARGUMENT"] = eventArgument;
        if (eventTarget == "")
            values[Prefix + "btnImport"] = "Import";
        foreach (KeyValuePair<string, string> field in values)
            form.Add(new StringContent(field.Value), field.Key);
        // A file part named uploadfile is always sent, with empty content when none is given.
        ByteArrayContent file = new ByteArrayContent(content ?? new byte[0]);
        file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        file.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"" + Prefix + "uploadfile\"", FileName = "\"" + fileName + "\"" };
        form.Add(file);
        await Send(form);
    }

    private async Task Send(HttpContent content)
    {
        HttpResponseMessage response = await client.PostAsync(Url, content);
        Html = await response.Content.ReadAsStringAsync();
        // The response HTML is the failure message, so a failed assertion shows what the page
        // returned.
        Assert.True(response.StatusCode == HttpStatusCode.OK, Html);
        // Fields are rebuilt from this response alone. Text inputs, unchecked radios and disabled
        // controls are not carried forward.
        fields = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(Html, "<input [^>]*>"))
        {
            string name = Attribute(input.Value, "name");
            if (name == null || Attribute(input.Value, "disabled") != null)
                continue;
            string type = Attribute(input.Value, "type");
            if (type == "hidden" || (type == "radio" && Attribute(input.Value, "checked") != null))
                fields[name] = WebUtility.HtmlDecode(Attribute(input.Value, "value") ?? "");
        }
        foreach (Match select in Regex.Matches(Html, "<select [^>]*>(.*?)</select>", RegexOptions.Singleline))
        {
            // Only an option written exactly as selected="selected" followed by value is found. A
            // list without one is not posted.
            Match option = Regex.Match(select.Groups[1].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
            if (Attribute(select.Value, "disabled") == null && option.Success)
                fields[Attribute(select.Value, "name")] = option.Groups[1].Value;
        }
    }

    private static string Attribute(string tag, string name)
    {
        // The leading whitespace keeps, for example, "name" from matching the tail of a longer
        // attribute name. Only name="value" forms are found, and a missing attribute gives null.
        Match match = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
        return match.Success ? match.Groups[1].Value : null;
    }

    /// <summary>
    /// The messages that the page shows in alert boxes.
    /// </summary>
    public List<string> Alerts
    {
        // Each alert('...'); argument is unescaped: \n becomes a newline and any other escaped
        // character loses its backslash. For example, alert('a\'b'); yields a'b.
        get { return Regex.Matches(Html, "alert\\('((?:[^'\\\\]|\\\\.)*)'\\);").Select(m => Regex.Replace(m.Groups[1].Value, "\\\\(.)", c => c.Groups[1].Value == "n" ? "\n" : c.Groups[1].Value)).ToList(); }
    }

    public bool IsChecked(string radio)
    {
        // When no input has that ID, both IsChecked and IsEnabled return false.
        Match input = Regex.Match(Html, "<input [^>]*id=\"ctl00_cphMain_" + radio + "\"[^>]*>");
        return input.Success && Attribute(input.Value, "checked") != null;
    }

    public bool IsEnabled(string radio)
    {
        Match input = Regex.Match(Html, "<input [^>]*id=\"ctl00_cphMain_" + radio + "\"[^>]*>");
        return input.Success && Attribute(input.Value, "disabled") == null;
    }

    /// <summary>
    /// The text of a label or link of the page.
    /// </summary>
    public string Text(string id)
    {
        // The \1 backreference makes the closing tag match the opening span or a. Any tags nested
        // inside stay in the returned text.
        Match element = Regex.Match(Html, "<(span|a) [^>]*id=\"ctl00_cphMain_" + id + "\"[^>]*>(.*?)</\\1>", RegexOptions.Singleline);
        return element.Success ? WebUtility.HtmlDecode(element.Groups[2].Value) : null;
    }

    public void Dispose()
    {
        client.Dispose();
    }
}
