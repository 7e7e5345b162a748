using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;

/// <summary>
/// Base of the application's pages.
/// </summary>
public class BasePage : Page
{
    /// <summary>
    /// Shows the message in an alert box when the current page has loaded.
    /// </summary>
    public static void ShowAlertMessage(string message)
    {
        // Outside a page request the handler is not a Page, and no alert is registered.
        Page page = HttpContext.Current.Handler as Page;
        if (page != null)
        {
            // The callers write a line break as "\\n"; any other backslash is shown as it is.
            string script = "alert('" + Regex.Replace(message, @"\\(?!n)", @"\\").Replace("'", "\\'").Replace("\r", string.Empty).Replace("\n", "\\n") + "');";
            // The key includes the message's hash, so the same message registered twice in one
            // request is shown only once.
            page.ClientScript.RegisterStartupScript(typeof(BasePage), "alert" + message.GetHashCode(), script, true);
        }
    }

    /// <summary>
    /// Encrypts a value for a query string with the given key.
    /// </summary>
    public static string Encrypt_Query_String_Others(string value, string key, bool urlEncode)
    {
        using (Aes aes = Aes.Create())
        using (SHA256 sha = SHA256.Create())
        {
            // Hashing the key text with SHA-256 always gives 32 bytes, so a key of any length
            // yields an AES-256 key.
            aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            aes.GenerateIV();
            byte[] plain = Encoding.UTF8.GetBytes(value);
            byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
            // The output is the random IV followed by the ciphertext. A decryptor takes the first
            // IV-length bytes (16 for AES) as the IV.
            byte[] result = new byte[aes.IV.Length + cipher.Length];
            System.Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
            System.Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
            string encrypted = HttpServerUtility.UrlTokenEncode(result);
            return urlEncode ? HttpUtility.UrlEncode(encrypted) : encrypted;
        }
    }
}
