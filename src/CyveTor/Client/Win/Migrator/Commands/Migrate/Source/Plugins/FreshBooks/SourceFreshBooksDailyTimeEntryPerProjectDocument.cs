/*
 * A per-project daily time entry as stored by the plugin; Hours stays text and every id and date
 * is nullable, so no field is assumed present.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks
{
    public class SourceFreshBooksDailyTimeEntryPerProjectDocument
    {
        public int? ProjectId { get; set; }

        public string Hours { get; set; }

        public DateTime? DateReported { get; set; }

        public int? Id { get; set; }

        public string ClientName { get; set; }

        public string ProjectName { get; set; }

        public string[] PluginOwnedTimeEntryIds { get; set; }
    }
}
