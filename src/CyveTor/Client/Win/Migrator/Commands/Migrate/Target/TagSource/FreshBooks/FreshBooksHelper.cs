/*
 * Rewrites a FreshBooks tag source instance document in place for the target format. It
 * deserializes the source settings JSON and copies each setting field across. It then replaces
 * Documents with the per-project daily documents read separately from the source database,
 * re-serializes the result into SerializedSettings and returns the same document instance.
 */
using System.Linq;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Json;
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks
{
    public static class FreshBooksHelper
    {
        public static SourceTagSourceInstanceDocument MigrateDocument
        (
            SourceTagSourceInstanceDocument document,
            SourceDatabaseReader sourceDatabaseReader,
            CancellationToken cancellationToken
        )
        {
            var settings = (SourceFreshBooksTagSourceSettings) JsonConvert.DeserializeObject(document.SerializedSettings,
                typeof(SourceFreshBooksTagSourceSettings));

            // The time-entry documents come from the source database rather than from the
            // deserialized settings, so both reads are needed to build the target settings.
            var timeEntryPerProjectDocuments =
                sourceDatabaseReader.GetFreshBooksDailyTimeEntryPerProjectDocuments(cancellationToken);

            var targetSettings = new FreshBooksTagSourceSettings
            {
                FreshBooksOAuthCredentials = settings.FreshBooksOAuthCredentials,
                EnableRounding = settings.EnableRounding,
                LastWorkUpdateFrom = settings.LastWorkUpdateFrom,
                LastWorkUpdateTo = settings.LastWorkUpdateTo,
                ProjectModelItems = settings.ProjectModelItems,
                GroupByOption = settings.GroupByOption,
                NeverRoundToZero = settings.NeverRoundToZero,
                RoundingOption = settings.RoundingOption,
                RoundingPrecisionInMinutes = settings.RoundingPrecisionInMinutes,
                Documents = timeEntryPerProjectDocuments
                    .Select(freshBooksDocument =>
                    {
                        return new FreshBooksDailyTimeEntryPerProjectDocument
                        {
                            PluginOwnedTimeEntryIds = freshBooksDocument.PluginOwnedTimeEntryIds,
                            Index = FreshBooksDailyTimeEntryPerProjectDocument.CreateIndex(freshBooksDocument.ProjectId.ToString(), freshBooksDocument.DateReported.GetValueOrDefault())
                        };
                    })
                    .ToArray()
            };

            // This overwrites the old settings JSON on the passed document, so the caller's
            // instance is changed as well as returned.
            document.SerializedSettings = JsonConvert.SerializeObject(targetSettings, JsonConvertSettingsHelper.Default);

            return document;
        }
    }
}
