namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	/// <summary>
	/// Fixed values every source database is opened with.
	/// </summary>
	public static class SourceDatabaseDefaults
	{
		public const string DatabaseTypeName = "SqlServerCe";

		public const string DatabaseUser = "";
	}
}
