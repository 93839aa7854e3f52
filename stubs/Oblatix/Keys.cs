// Stand-in for the maker's document-folder and computer-usage key helpers.
using System.Security.Cryptography;
using System.Text;

namespace Oblatix.ManicTime.Shared.DocumentTracking
{
    public static class DocumentTypes
    {
        public const string WebSite = "WebSite";
        public const string File = "File";
    }
}

namespace Oblatix.ManicTime.Shared.Storage.Helpers
{
    // Source hashes are the old store's (lower-case hex MD5 of the UTF-8 key); the others the new store's (SHA-256).
    public static class KeyHelpers
    {
        public static string EnsureComputerUsageKeyPrefix(this string key)
        {
            return key.Contains("/") ? key : "ComputerUsage/" + key;
        }

        public static string GetDocumentFolderKey(this string documentType)
        {
            return "DocumentFolder/" + documentType;
        }

        public static string GetSourceComputerUsageKeyHash(this string key) => Hash(MD5.Create(), key);

        public static string GetComputerUsageKeyHash(this string key) => Hash(SHA256.Create(), key);

        public static string GetSourceDocumentFolderKeyHash(this string key) => Hash(MD5.Create(), key);

        public static string GetDocumentFolderKeyHash(this string key) => Hash(SHA256.Create(), key);

        private static string Hash(HashAlgorithm algorithm, string key)
        {
            using (algorithm)
            {
                var text = new StringBuilder();
                foreach (var b in algorithm.ComputeHash(Encoding.UTF8.GetBytes(key)))
                    text.Append(b.ToString("x2"));
                return text.ToString();
            }
        }
    }
}
