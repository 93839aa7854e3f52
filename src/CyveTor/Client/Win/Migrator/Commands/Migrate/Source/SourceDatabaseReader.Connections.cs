using System.Data.SqlServerCe;
using System.Threading;
using CyveTor.Client.Win.Migrator.Helpers;
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public partial class SourceDatabaseReader
	{
		// The pieces name OpenConnection in several ways; all of them open the same source database.
		private SqlCeConnection CreateConnection(CancellationToken cancellationToken)
		{
			return OpenConnection(cancellationToken);
		}

		internal SqlCeConnection Open(CancellationToken cancellationToken)
		{
			return OpenConnection(cancellationToken);
		}

		internal string ConnectionString => connectionString;

		private static JsonSerializerSettings JsonSerializerSettings
		{
			get { return JsonSerializerSettingsFactory.CreateRaw(); }
		}

		// Nested so that they shadow System.IO.Path and Newtonsoft's JsonTextReader only inside the reader.
		// Path holds the server-sync and local database files the server-sync readers open; nothing sets them yet.
		internal static class Path
		{
			public static string ServerDatabaseFile { get; set; }

			public static string LocalDatabaseFile { get; set; }
		}

		private static class JsonTextReader
		{
			public static string ToText(object value) => SourceSqlCeValueHelper.GetString(value);
		}
	}

	internal static class ConnectionFactory
	{
		public static SqlCeConnection Create(SourceDatabaseReader reader, CancellationToken cancellationToken)
		{
			return reader.Open(cancellationToken);
		}

		public static SqlCeConnection Open(SourceDatabaseReader reader, CancellationToken cancellationToken)
		{
			return reader.Open(cancellationToken);
		}
	}
}
