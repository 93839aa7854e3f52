namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    /// <summary>
    /// Stored tag source instance record.
    /// </summary>
    public class SourceTagSourceInstanceDocument
    {
        public string ServiceProviderId { get; set; }

        public string Name { get; set; }

        public string[] StartingTags { get; set; }

        public bool IsApprovedTagSource { get; set; }

        /// <summary>
        /// Settings are kept as an opaque string and are not parsed here.
        /// </summary>
        public string SerializedSettings { get; set; }
    
        public int DocumentId { get; set; }
    }
}
