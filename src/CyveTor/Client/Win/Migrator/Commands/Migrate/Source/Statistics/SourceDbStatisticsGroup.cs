/*
 * Holds one statistics group row; ParentId is a plain int, so a missing parent reads as 0, not
 * null.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    public class SourceDbStatisticsGroup
    {
        public int StatisticsGroupId { get; set; }

        public string Name { get; set; }

        public int DisplayOrder { get; set; }

        public int StatisticsGroupType { get; set; }

        /// <summary>
        /// GraphType and TimelineId are the only nullable fields, so they stay null when no value
        /// is given.
        /// </summary>
        public int? GraphType { get; set; }

        public int GroupBy { get; set; }

        public int UpdatedTimestamp { get; set; }

        public int? TimelineId { get; set; }

        public int Color { get; set; }

        public bool IsEnabled { get; set; }

        public int ParentId { get; set; }

        public bool IsHidden { get; set; }
    }
}
