/*
 * Holds one group-statistics row: an id paired with its Operator string.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    public class SourceDbGroupStatistics
    {
        public int GroupStatisticsId { get; set; }

        public string Operator { get; set; }
    }
}
