/*
 * Holds only the ServerId that ties a tag source's settings to a server record.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    public class SourceServerTagSourceSettings
    {
        public int ServerId { get; set; }
    }
}
