/*
 * Immutable holder for a source database id, its instance name and a nullable flag telling whether
 * that name is the default one.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public class SourceDatabaseSettings
	{
		#region Properties
		#region Public

		public string DatabaseId { get; }
		
		public string InstanceName { get; }
		
		public bool? IsDefaultInstanceName { get; }

		#endregion
		#endregion

		#region Constructors

		public SourceDatabaseSettings(string databaseId, string instanceName, bool? isDefaultInstanceName)
		{
			DatabaseId = databaseId;
			InstanceName = instanceName;
			IsDefaultInstanceName = isDefaultInstanceName;
		}

		#endregion
	}
}
