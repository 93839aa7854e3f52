/*
 * Protects strings with Windows DPAPI in the current user's scope and returns base64. Only the
 * same Windows user, giving the same entropy bytes, can unprotect them.
 */
using System;
using System.Security.Cryptography;
using System.Text;

internal class DpapiStringProtector : IStringProtector
{
    private readonly byte[] _entropy;
    private readonly string _entropyText = "ENTROPY_PLACEHOLDER";

    public DpapiStringProtector()
    {
        // The entropy uses UTF-16 bytes while the text uses UTF-8; Protect and Unprotect must keep
        // both the same.
        _entropy = Encoding.Unicode.GetBytes(_entropyText);
    }

    public string Protect(string text)
    {
        return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), _entropy, DataProtectionScope.CurrentUser));
    }

    public string Unprotect(string protectedText)
    {
        return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(protectedText), _entropy, DataProtectionScope.CurrentUser));
    }

    /// <summary>
    /// Returns null when DPAPI rejects the data. Malformed base64 still throws FormatException.
    /// </summary>
    public string TryUnprotect(string protectedText)
    {
        try
        {
            return Unprotect(protectedText);
        }
        catch (CryptographicException)
        {
            return null;
        }
    }
}
