/*
 * Pinned tags as stored: each has a tag array and notes, which PinnedTagReader copies into the
 * target type.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.PinnedTags
{
    public class SourcePinnedTag
    {
        public string[] Tags { get; set; }

        public string Notes { get; set; }
    }

    public class SourcePinnedTagsDocument
    {
        public SourcePinnedTag[] PinnedTags { get; set; }
    }
}
