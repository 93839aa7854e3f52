/*
 * Holds the fields of one timeline on the target side of the migration as a plain property bag
 * with no behavior; besides fixed fields such as key, schema names, source address and timing
 * values, it carries a free-form Properties dictionary whose keys and value types are not fixed by
 * this class.
 */
using System;
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core
{
    public class ViewTimeline
    {
        public int TimelineId { get; set; }

        public string TimelineKey { get; set; }

        public string SchemaName { get; set; }

        public string BaseSchemaName { get; set; }

        public string DisplayName { get; set; }

        public int DisplayOrder { get; set; }

        public string SourceType { get; set; }

        public string SourceAddress { get; set; }

        public int UpdateInterval { get; set; }

        public string Timestamp { get; set; }

        public DateTime UpdatedUtcTime { get; set; }

        public Dictionary<string, object> Properties { get; set; }

        /// <summary>Id of the timeline in the source database.</summary>
        public int MigratedId { get; set; }

        public string ChangeLogKey { get; set; }

        public string FileType { get; set; }

        public string MergeType { get; set; }

        public bool SkipFiltering { get; set; }

        public string Options { get; set; }
    }
}
