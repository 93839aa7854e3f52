namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.PinnedTags
{
    /// <summary>
    /// Tags with their notes, pinned for quick use.
    /// </summary>
    public class PinnedTag
    {
        public string[] Tags { get; set; }

        public string Notes { get; set; }
    }
}
