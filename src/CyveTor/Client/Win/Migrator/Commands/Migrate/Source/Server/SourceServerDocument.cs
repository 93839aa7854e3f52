/*
 * Carries one key/value document tied to a server through ServerId; Id is nullable, so a document
 * without its own identifier stays null.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server
{
    public class SourceServerDocument
    {
        public bool IsPaused { get; set; }

        public int ServerId { get; set; }

        public string Key { get; set; }

        public string Value { get; set; }

        public int? Id { get; set; }

        public int DocumentType { get; set; }
    }
}
