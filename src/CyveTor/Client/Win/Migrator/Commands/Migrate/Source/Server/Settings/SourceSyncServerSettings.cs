/*
 * One key and value pair of the sync server settings, with an IsSecured flag.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server.Settings
{
    public class SourceSyncServerSettings
    {
        public string SetKey { get; set; }

        public string SetValue { get; set; }

        public bool IsSecured { get; set; }
    }
}
