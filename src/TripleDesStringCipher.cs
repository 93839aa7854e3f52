/*
 * Runs Triple DES with a fixed key and IV. Encrypt decodes its input from base64 and returns the
 * output bytes read as UTF-8. Decrypt encodes its input as UTF-8 and returns base64.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

internal static class TripleDesStringCipher
{
    private const string KeyText = "KEY_PLACEHOLDER_24_BYTES";
    private const string IvText = "IV_PLACE";

    internal static string Encrypt(string text)
    {
        TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider();
        // Each character is cast to one byte, which keeps only its low 8 bits, so each byte array
        // is as long as its text. TripleDES needs a 16 or 24 byte key and an 8 byte IV.
        byte[] key = KeyText.Select(c => (byte)c).ToArray();
        byte[] iv = IvText.Select(c => (byte)c).ToArray();
        ICryptoTransform encryptor = provider.CreateEncryptor(key, iv);
        byte[] input = Convert.FromBase64String(text);
        // With the provider defaults this is CBC mode with PKCS7 padding.
        byte[] output = encryptor.TransformFinalBlock(input, 0, input.Length);
        return Encoding.UTF8.GetString(output);
    }

    internal static string Decrypt(string text)
    {
        TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider();
        byte[] key = KeyText.Select(c => (byte)c).ToArray();
        byte[] iv = IvText.Select(c => (byte)c).ToArray();
        ICryptoTransform decryptor = provider.CreateDecryptor(key, iv);
        byte[] input = Encoding.UTF8.GetBytes(text);
        return Convert.ToBase64String(decryptor.TransformFinalBlock(input, 0, input.Length));
    }
}
