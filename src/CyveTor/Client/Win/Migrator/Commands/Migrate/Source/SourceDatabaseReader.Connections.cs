using CyveTor.Client.Win.Migrator.Helpers;
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public partial class SourceDatabaseReader
	{
		internal string ConnectionString => connectionString;

		private static JsonSerializerSettings JsonSerializerSettings
		{
			get { return JsonSerializerSettingsFactory.CreateRaw(); }
		}

		// The server-sync and local database files the server-sync readers open; nothing sets them yet.
		internal static class ServerSyncDatabaseFiles
		{
			public static string ServerDatabaseFile { get; set; }

			public static string LocalDatabaseFile { get; set; }
		}
	}
}
