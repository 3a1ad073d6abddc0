/*
 * Turns text into an uppercase hexadecimal MD5 digest, two characters per byte, 32 in all.
 */
using System.Security.Cryptography;
using System.Text;

public static class EncryptUtil
{
    /// <summary>
    /// Hex MD5 of the UTF-8 text.
    /// </summary>
    public static string Md5(string value)
    {
        // A null value is hashed as the empty string.
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(value ?? string.Empty));
        StringBuilder sb = new StringBuilder();
        foreach (byte b in hash)
        {
            sb.Append(b.ToString("X2"));
        }
        return sb.ToString();
    }
}
