/*
 * Maps the two source document folders, web sites and files, between their folder keys, display
 * names and source key hashes, all built once in the static constructor. GetKeyFromKeyHash chains
 * two lookups, hash to display name and then display name back to folder key, so an unknown hash
 * yields null. GetKeyHashFromKey computes a hash through a separate extension and never reads
 * these tables.
 */
using System.Collections.Generic;
using System.Linq;
using Oblatix.ManicTime.Shared.DocumentTracking;
using Oblatix.ManicTime.Shared.Helpers;
using Oblatix.ManicTime.Shared.Storage.Helpers;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public class DocumentFolderKeys
	{
		private static readonly string _webSites = DocumentTypes.WebSite;
		private static readonly string _files = DocumentTypes.File;

		public static readonly string WebSites;
		public static readonly string Files;

		private static readonly Dictionary<string, string> _displayNameByFolderKey;
		private static readonly Dictionary<string, string> _keyByDisplayName;
		private static readonly Dictionary<string, string> _displayNameByFolderKeyHash;

		static DocumentFolderKeys()
		{
			WebSites = _webSites.GetDocumentFolderKey();
			Files = _files.GetDocumentFolderKey();
			_displayNameByFolderKey = new Dictionary<string, string>
			{
				{WebSites, _webSites},
				{Files, _files}
			};

			_keyByDisplayName = new Dictionary<string, string>{ { _webSites, WebSites },{ _files, Files } };
			// ToDictionary throws if two folder keys give the same source hash, which would make
			// type initialization fail.
			_displayNameByFolderKeyHash = _displayNameByFolderKey.ToDictionary(p => p.Key.GetSourceDocumentFolderKeyHash(), p=>p.Value);
		}

		public static string GetDisplayKeyFromKeyHash(string keyHash)
		{
			return _displayNameByFolderKeyHash.GetValueOrDefault(keyHash);
		}

		/// <summary>
		/// Get key from key hash or null if document folder key hash is not from source known document folder.
		/// </summary>
		public static string GetKeyFromKeyHash(string keyHash)
		{
			string displayKey = GetDisplayKeyFromKeyHash(keyHash);
			
			if (displayKey != null)
			{
				// The display name always comes from the same two entries, so this lookup finds a
				// key whenever the hash lookup succeeded.
				return _keyByDisplayName.GetValueOrDefault(displayKey);
			}

			return null;
		}

		public static string GetKeyHashFromKey(string key)
		{
			return key.GetDocumentFolderKeyHash();
		}
	}
}
