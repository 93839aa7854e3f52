/*
 * Holds cached tags for one tag source instance: an array of tag items, plus Timestamp and
 * StartTime kept as strings rather than DateTime.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    public class SourceTagSourceInstanceCacheDocument
    {
        public SourceTagSourceItem[] Tags { get; set; }

        public string Timestamp { get; set; }

        public int TagSourceInstanceId { get; set; }

        /// <summary>
        /// Id, InstanceId and Kind are nullable, so absent values stay null, while
        /// TagSourceInstanceId defaults to 0.
        /// </summary>
        public int? Id { get; set; }

        public int? InstanceId { get; set; }

        public int? Kind { get; set; }

        public string XElementCacheData { get; set; }

        public string StartTime { get; set; }
    }
}
