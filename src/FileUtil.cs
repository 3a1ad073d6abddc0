using System;
using System.Text;
using System.Text.Json;

public static class FileUtil
{
    /// <summary>
    /// A chart file is the Base64 of its UTF-8 JSON. success is false when the text is not Base64
    /// or what it holds is not JSON.
    /// </summary>
    public static string Decrypt(string data, out bool success)
    {
        try
        {
            string json = Encoding.UTF8.GetString(Convert.FromBase64String(data));
            JsonDocument.Parse(json).Dispose();
            success = true;
            return json;
        }
        catch (Exception e) when (e is FormatException || e is JsonException || e is ArgumentNullException)
        {
            success = false;
            return null;
        }
    }
}
