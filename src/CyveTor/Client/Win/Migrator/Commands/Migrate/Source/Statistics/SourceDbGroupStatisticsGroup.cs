/*
 * Links a group-statistics entry, through GroupStatisticsId, to a group or folder with a name and
 * a string colour.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    public class SourceDbGroupStatisticsGroup
    {
        public int GroupStatisticsGroupId { get; set; }

        public int GroupStatisticsId { get; set; }

        /// <summary>
        /// GroupId and FolderId are both nullable, so either may be absent.
        /// </summary>
        public int? GroupId { get; set; }

        public int? FolderId { get; set; }

        public string Name { get; set; }

        public string Color { get; set; }
    }
}
