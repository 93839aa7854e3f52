using System.Collections.Generic;
using System.Linq;
using Oblatix.ManicTime.Shared.Helpers;
using Oblatix.ManicTime.Shared.Storage.Helpers;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	/// <summary>
	/// Computer usage key prefix is 'ManicTime/'
	/// </summary>
	public static class ComputerUsageKeys
	{
		private const string _prefix = "ManicTime/";
		private const string _active = "ManicTime/Active";
		private const string _away = "ManicTime/Away";
		private const string _sessionLocked = "ManicTime/SessionLocked";
		private const string _powerOff = "ManicTime/PowerOff";

		public static readonly string Active;
		public static readonly string Away;
		public static readonly string SessionLocked;
		public static readonly string PowerOff;

		private static readonly Dictionary<string, string> _displayNameByComputerUsageKey;
		private static readonly Dictionary<string, string> _keyByDisplayName;
		private static readonly Dictionary<string, string> _displayNameByComputerUsageKeyHash;

		/// <summary>
		/// Runs once, before the first use of any member, so the lookups below always see the
		/// prefixed keys.
		/// </summary>
		static ComputerUsageKeys()
		{
			Active = _active.EnsureComputerUsageKeyPrefix();
			Away = _away.EnsureComputerUsageKeyPrefix();
			SessionLocked = _sessionLocked.EnsureComputerUsageKeyPrefix();
			PowerOff = _powerOff.EnsureComputerUsageKeyPrefix();

			_displayNameByComputerUsageKey = new Dictionary<string, string>
			{
				{Active, _active},
				{Away, _away},
				{SessionLocked, _sessionLocked},
				{PowerOff, _powerOff}
			};
			// The public keys must already be set above, since these dictionaries are built from
			// them. ToDictionary throws during type initialization if two keys produce the same
			// source hash.
			_displayNameByComputerUsageKeyHash = _displayNameByComputerUsageKey.ToDictionary(p => p.Key.GetSourceComputerUsageKeyHash(), p => p.Value);

			_keyByDisplayName = new Dictionary<string, string>
			{
				{_active, Active},
				{_away, Away},
				{_sessionLocked, SessionLocked},
				{_powerOff, PowerOff}
			};
		}

		/// <summary>
		/// Get display key from key hash or null if computer usage key hash is not from source known computer usages.
		/// </summary>
		public static string GetDisplayKeyFromKeyHash(string keyHash)
		{
			return _displayNameByComputerUsageKeyHash.GetValueOrDefault(keyHash);
		}

		/// <summary>
		/// Get key from key hash or null if computer usage key hash is not from source known computer usages.
		/// </summary>
		public static string GetKeyFromKeyHash(string keyHash)
		{
			// A hash that is not one of the four known source states yields null here and then
			// from this method.
			string displayKey = GetDisplayKeyFromKeyHash(keyHash);
			
			if (displayKey != null)
			{
				return _keyByDisplayName.GetValueOrDefault(displayKey);
			}

			return null;
		}

		public static string GetKeyHashFromKey(string key)
		{
			// This uses the general key hash, which may differ from the source hash that the
			// lookup dictionaries are keyed by.
			return key.GetComputerUsageKeyHash();
		}
	}
}
