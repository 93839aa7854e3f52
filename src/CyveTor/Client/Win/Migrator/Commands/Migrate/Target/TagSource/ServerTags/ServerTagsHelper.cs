/*
 * Converts a server tag source instance document only when its stored server id matches the
 * migration's server id, replacing its settings with fresh server tag settings.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Json;
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.ServerTags
{
    public static class ServerTagsHelper
    {
        public static SourceTagSourceInstanceDocument MigrateDocument
        (
            SourceTagSourceInstanceDocument document,
            MigrationInfo migrationInfo
        )
        {
            var settings = (SourceServerTagSourceSettings) JsonConvert.DeserializeObject(document.SerializedSettings,
                typeof(SourceServerTagSourceSettings));

            // On a mismatch, null is returned and the document's settings are left as they were.
            if (migrationInfo.ServerId != settings.ServerId)
                return null;

            // None of the source settings are carried over; the new settings are built from
            // string.Empty alone.
            var targetSettings = new ServerTagSourceSettings(string.Empty);

            document.SerializedSettings = JsonConvert.SerializeObject(targetSettings, JsonConvertSettingsHelper.Default);

            return document;
        }
    }
}
