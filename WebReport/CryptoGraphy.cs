/*
 * Encrypts text with AES and reverses it. The key and the IV both come from one 48-byte value,
 * derived once per process from a fixed passphrase and salt. Because of that, equal input always
 * gives equal Base64 output.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Symmetric, deterministic text encryption of the settings and passwords
/// </summary>
public static class CryptoGraphy
{
    private static readonly byte[] _key = new Rfc2898DeriveBytes("WebReport.CryptoGraphy", Encoding.UTF8.GetBytes("WebReportSalt"), 1000).GetBytes(48);

    private static SymmetricAlgorithm algorithm()
    {
        Aes aes = Aes.Create();
        // The first 32 bytes form an AES-256 key. The last 16 form the IV, which matches the AES
        // block size.
        aes.Key = _key.Take(32).ToArray();
        aes.IV = _key.Skip(32).ToArray();
        return aes;
    }

    public static string EncryptText(string text)
    {
        // Null and empty strings are returned unchanged in both directions, so unset settings need
        // no check by the caller.
        if (string.IsNullOrEmpty(text))
            return text;
        using (SymmetricAlgorithm aes = algorithm())
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
        }
    }

    public static string DecryptText(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;
        using (SymmetricAlgorithm aes = algorithm())
        {
            byte[] data = Convert.FromBase64String(text);
            return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
        }
    }
}
