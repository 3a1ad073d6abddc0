using System.Text.RegularExpressions;

public static class StringUtil
{
    /// <summary>
    /// True when the text has the form of an e-mail address.
    /// </summary>
    public static bool VerificationEmai(this string s)
    {
        return !string.IsNullOrEmpty(s) && Regex.IsMatch(s, @"^[\w.+-]+@[\w-]+(\.[\w-]+)+$");
    }
}
