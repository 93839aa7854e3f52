/*
 * Stores tag source instance documents in a document database. The constructor registers how the
 * document maps to the store: its key, a secondary key on Name, the timestamp and update-time
 * fields, and how a loaded record is rebuilt. SaveAsync then creates a record through that
 * configuration.
 */
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage;
using Shared.Storage.DocumentDb;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    public class TagSourceInstanceDatabase
    {
        private readonly DocumentDatabase _documentDatabase;

        public TagSourceInstanceDatabase(DocumentDatabase documentDatabase)
        {
            _documentDatabase = documentDatabase;

            _documentDatabase.Configure(
                DocumentConfiguration.Create<TagSourceInstanceDocument>()
                    .WithCollectionName(StringResolver.GetString(6872))
                    .UsingKey(document => document.TagSourceInstanceId, false)
                    .BySecondaryKey(document => document.Name, key => key.ToLowerInvariant())
                    .WithTimestamp(document => document.Timestamp)
                    .WithUpdatedTime(document => document.UpdatedUtcTime, false)
                    .WithInitializer((document, metadata) => new TagSourceInstanceDocument
                    (
                        int.Parse(metadata.Id),
                        document.ServiceProviderId,
                        document.Name,
                        document.StartingTags,
                        document.IsApprovedTagSource,
                        document.Settings,
                        metadata.UpdatedUtcTime,
                        metadata.Timestamp
                    )));
        }

        public async Task<TagSourceInstanceDocument> SaveAsync(TagSourceInstanceDocument tagSourceInstance,
            CancellationToken cancellationToken)
        {
            // ConfigureAwait(false) lets the continuation run without returning to the caller's
            // synchronization context.
            return await _documentDatabase
                .CreateAsync(tagSourceInstance, cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
        }
    }
}
