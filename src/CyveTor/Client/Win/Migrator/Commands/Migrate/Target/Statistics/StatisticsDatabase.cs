/*
 * Stores statistics groups in a shared document database. The constructor registers how a group
 * maps to storage: its id, a shard key, indexed metadata, and how stored metadata is copied back
 * into the group. SaveAsync then creates or updates the group depending on its id. Because the
 * registration runs in the constructor, it comes before every save made through this instance.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics
{
    public class StatisticsDatabase
    {
        private readonly DocumentDatabase _documentDatabase;

        public StatisticsDatabase(DocumentDatabase documentDatabase)
        {
            _documentDatabase = documentDatabase;
            // The shard key is the group id as text, so id 42 is stored under shard key "42".
            // Stored id, revision and last-modified time go back through SetMetadata, which
            // returns a new group rather than changing the one it is called on.
            documentDatabase.Configure<StatisticsGroupDto>(config => config
                .WithId(dto => dto.StatisticsGroupId, false)
                .WithShardKey(dto => dto.StatisticsGroupId.ToString(), key => key)
                .WithMetadataIndexed(dto => dto.UpdatedUtcTime, false)
                .WithMetadataIndexed(dto => dto.Timestamp)
                .WithMetadataMapping((dto, metadata) => dto.SetMetadata(
                    Convert.ToInt32(metadata.Id),
                    metadata.Revision,
                    metadata.LastModified)));
        }

        public async Task<StatisticsGroupDto> SaveAsync(StatisticsGroupDto statisticsGroup, CancellationToken cancellationToken)
        {
            // Id 0 is treated as not yet stored, so the group is created. Any other id, including
            // a negative one, is sent to UpdateAsync.
            if (statisticsGroup.StatisticsGroupId == 0)
            {
                return await _documentDatabase.CreateAsync<StatisticsGroupDto>(statisticsGroup, cancellationToken).ConfigureAwait(false);
            }
            else
            {
                return await _documentDatabase.UpdateAsync<StatisticsGroupDto>(statisticsGroup, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
