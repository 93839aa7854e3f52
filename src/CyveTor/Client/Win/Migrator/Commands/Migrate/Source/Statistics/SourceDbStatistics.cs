/*
 * Holds one statistics row, tied to its group through StatisticsGroupId; Color is an int here,
 * unlike the string Color in the group-statistics link.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    public class SourceDbStatistics
    {
        public int StatisticsId { get; set; }

        public string Name { get; set; }

        public int Color { get; set; }

        public bool IsVisible { get; set; }

        public string StatisticsType { get; set; }

        public int StatisticsGroupId { get; set; }

        /// <summary>
        /// Null when the row is bound to no timeline, while TimelineTagId has no null state and
        /// reads 0 when unset.
        /// </summary>
        public int? TimelineId { get; set; }

        public string Comment { get; set; }

        public int TimelineTagId { get; set; }

        public int? GroupId { get; set; }

        public int StatisticsDefault { get; set; }
    }
}
