using System.Security.Cryptography;
using System.Text;

namespace CyveTor.Client.Win.Migrator.Helpers
{
	public static class StringExtensions
	{
		/// <summary>
		/// MD5 of the UTF-8 bytes of the text followed by the salt, as lowercase hex.
		/// </summary>
		public static string GetMd5String(this string text, string salt)
		{
			using(var md5 = MD5.Create())
			{
				var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text + salt));
				var result = new StringBuilder(hash.Length * 2);
				foreach(var b in hash)
				{
					result.Append(b.ToString("x2"));
				}
				return result.ToString();
			}
		}
	}
}
