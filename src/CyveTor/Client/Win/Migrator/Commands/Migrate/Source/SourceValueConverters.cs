/*
 * Shared helpers of the source readers: column value converters, folder relation keys, a group
 * lookup, string protection, Json.NET settings and the query texts. The converters treat null and
 * DBNull alike and convert other values with the invariant culture, so results don't depend on the
 * machine's locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	// Column values as the row readers hand them out: DBNull becomes null, 0 or false.
	internal static class SourceSqlCeValueHelper
	{
		public static int GetInt(object value)
		{
			// Other values go through Convert.ToInt32: "12" gives 12, a double 2.5 rounds to 2,
			// and non-numeric text throws instead of becoming 0.
			return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}

		public static int? GetNullableInt(object value)
		{
			return value == null || value == DBNull.Value ? (int?)null : Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}

		public static string GetString(object value)
		{
			return value == null || value == DBNull.Value ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public static bool GetBoolean(object value)
		{
			// An int 1 gives true, but the text "1" throws; only text such as "true" or "False"
			// converts.
			return value != null && value != DBNull.Value && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
		}

		public static DateTime GetDateTime(object value)
		{
			return value == null || value == DBNull.Value ? default(DateTime) : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
		}
	}

	internal static class NullableValueConverter
	{
		public static string Convert(object value, IFormatProvider provider) => value == null || value == DBNull.Value ? null : System.Convert.ToString(value, provider);
	}

	internal static class JsonHelpers
	{
		public static readonly JsonSerializerSettings CommonJsonSerializerSettings = new JsonSerializerSettings();
	}

	/// <summary>
	/// Folder id 42 gives "42" whatever the culture.
	/// </summary>
	internal static class SourceFolderRelationKeyHelper
	{
		// FolderRelation rows of a folder id are keyed by the id's text.
		public static string Create(int folderId) => folderId.ToString(CultureInfo.InvariantCulture);
	}

	internal static class SourceGroupReader
	{
		/// <summary>
		/// An id with no entry gives an empty array, never null.
		/// </summary>
		public static int[] ReadSourceGroupsForStatisticsGroups(Dictionary<int, int[]> groupPaths, int groupId)
		{
			int[] groupIds;
			return groupPaths.TryGetValue(groupId, out groupIds) ? groupIds : new int[0];
		}
	}

	internal static class SecureStringHelper
	{
		public static string ProtectString(string text) => new DpapiStringProtector().Protect(text);
	}

	internal static class SourceQueries
	{
		public const string GetStatisticsGroupsScope = "GetStatisticsGroups";
		public const string GetTagShortcutScope = "GetTagShortcuts";
		public const string GetTimeSheetsScope = "GetTimeSheets";

		/// <summary>
		/// The tag shortcut and timesheet queries return only the jsonData column, one JSON
		/// document per row; the statistics groups query returns every column.
		/// </summary>
		public const string GetStatisticsGroups = "SELECT * FROM StatisticsGroup";
		public const string GetTagShortcut = "SELECT jsonData FROM TagShortcuts";
		public const string GetTimeSheets = "SELECT jsonData FROM TimeSheets";
	}
}
