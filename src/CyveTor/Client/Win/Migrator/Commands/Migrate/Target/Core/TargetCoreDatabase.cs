/*
 * Writes migrated data into the target store inside transactions supplied by the caller. Change
 * logs, an environment document and view timelines go through a document database. Content rows,
 * change rows and sequence values go through SQL against tables named per change log. The
 * constructor registers how each document type is keyed, so it must run before any document call.
 * No method here commits the transaction it is given, and most wrap their work in a call-logging
 * scope.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Databases.Sql.Timelines.Dto;
using Shared.Storage.Databases.Sql.Timelines.Reocrds;
using Newtonsoft.Json;
using Shared;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Json;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using Shared.Storage.Databases;
using Shared.Storage.DocumentDb;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core
{
    /// <summary>
    /// Holds no state of its own beyond the two injected stores, so each call depends only on its
    /// arguments and the transaction passed in.
    /// </summary>
    public class TargetCoreDatabase
    {
        private readonly SqlDocumentDatabase documentDatabase;
        private readonly ISqlTimelineDatabaseProvider databaseProvider;

        public TargetCoreDatabase(SqlDocumentDatabase documentDatabase, ISqlTimelineDatabaseProvider databaseProvider)
        {
            this.documentDatabase = documentDatabase;
            this.databaseProvider = databaseProvider;
            // Change logs are keyed by their change log key, the environment document by the
            // environment id; view timelines are numbered by the store.
            documentDatabase.Configure(DocumentConfiguration.Create<ChangeLogDto>()
                .UsingKey(changeLog => changeLog.Key));
            documentDatabase.Configure(DocumentConfiguration.Create<StringPair>()
                .UsingKey(pair => pair.Key));
            documentDatabase.Configure(DocumentConfiguration.Create<ViewTimeline>()
                .UsingKey(viewTimeline => viewTimeline.TimelineId, false)
                .WithTimestamp(viewTimeline => viewTimeline.Timestamp)
                .WithUpdatedTime(viewTimeline => viewTimeline.UpdatedUtcTime, false)
                .WithInitializer((viewTimeline, metadata) =>
                {
                    // The store's document id is a string, so an id of "42" becomes TimelineId 42;
                    // a non-numeric id would make int.Parse throw.
                    viewTimeline.TimelineId = int.Parse(metadata.Id);
                    viewTimeline.Timestamp = metadata.Timestamp;
                    viewTimeline.UpdatedUtcTime = metadata.UpdatedUtcTime;
                    return viewTimeline;
                }));
        }

        /// <summary>
        /// SingleOrDefault returns null when no change log has this key and throws if the query
        /// yields more than one.
        /// </summary>
        public async Task<SqlChangeLog> GetChangeLogAsync(IDatabaseTransaction transaction, string changeLogKey, CancellationToken cancellationToken)
        {
            using (CallLogger.LogMethodCall())
            {
                var dtos = await documentDatabase.GetAsync<ChangeLogDto>(transaction, DocumentQuery.All.WithKeys(changeLogKey), cancellationToken)
                                                 .ConfigureAwait(false);

                return dtos.SingleOrDefault();
            }
        }

        public async Task<SqlChangeLog> UpdateChangeLogAsync(IDatabaseTransaction transaction, SqlChangeLog changeLog, CancellationToken cancellationToken)
        {
            using (CallLogger.LogMethodCall())
            {
                return await documentDatabase.UpdateAsync<ChangeLogDto>(transaction, changeLog, cancellationToken)
                                             .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The document carries only its key. The task is returned without being awaited, so the
        /// logging scope closes when this method returns, not when the write finishes; the same
        /// holds for the other methods that return their task directly.
        /// </summary>
        public Task CreateEnvironmentDocumentAsync(IDatabaseTransaction transaction, string environmentId, CancellationToken cancellationToken)
        {
            using (CallLogger.LogMethodCall())
            {
                var instance = new StringPair();
                instance.Key = environmentId;
                return documentDatabase.CreateAsync(transaction, instance, cancellationToken);
            }
        }

        public Task<ViewTimeline> CreateViewTimelineAsync(IDatabaseTransaction transaction, SourceTimeline sourceTimeline,
            string timelineKey, string sourceAddress, string schemaName, MigrationInfo migrationInfo, CancellationToken cancellationToken)
        {
            // Dummy timelines produce no document: the caller gets a completed task holding null,
            // and nothing is logged for the call.
            if (sourceTimeline is SourceLastUpdateDummyTimeline)
            {
                return Task.FromResult<ViewTimeline>(null);
            }

            using (CallLogger.LogMethodCall())
            {
                // TimelineId is not assigned here; the constructor's configuration has the store
                // supply it through the initializer from document metadata.
                var viewTimeline = new ViewTimeline();
                viewTimeline.MigratedId = sourceTimeline.TimelineId;
                viewTimeline.ChangeLogKey = migrationInfo.ChangeLogKey;
                viewTimeline.TimelineKey = timelineKey;
                viewTimeline.SourceType = sourceTimeline.SourceTypeName;
                viewTimeline.SourceAddress = sourceAddress;
                viewTimeline.SchemaName = schemaName;
                // An empty file type is turned into null, so "" and null are stored the same way.
                viewTimeline.FileType = (string.IsNullOrEmpty(sourceTimeline.FileType)) ? null : sourceTimeline.FileType;
                // The merge type is stored as the enum member's name rather than its number.
                viewTimeline.MergeType = sourceTimeline.MergeType.ToString();
                viewTimeline.SkipFiltering = sourceTimeline.SkipFiltering;
                // Options are stored as JSON text; Json.NET serializes null options as the string
                // "null".
                viewTimeline.Options = JsonConvert.SerializeObject(sourceTimeline.Options);
                viewTimeline.Properties = migrationInfo.TimelineProperties;
                return documentDatabase.CreateAsync(transaction, viewTimeline, cancellationToken);
            }
        }

        public Task CreateContentRowAsync(IDatabaseTransaction transaction, string changeLogKey,
            int contentId, byte[] content, CancellationToken cancellationToken)
        {
            using (CallLogger.LogMethodCall())
            {
                // Each change log has its own content table, looked up from its key; each call
                // inserts exactly one row pairing the content id with its bytes.
                var contentTable = databaseProvider.GetContentTable(changeLogKey);
                return transaction.InsertManySqlAsync(contentTable, new[]
                {
                    new DbRow(contentId, content),
                }, cancellationToken);
            }
        }

        public Task CreateChangeRowAsync(IDatabaseTransaction transaction, string changeLogkey, int lastSequence,
            int contentId, CancellationToken cancellationToken)
        {
            using (CallLogger.LogMethodCall())
            {
                // The table name cannot be a query parameter, so it is built into the SQL text,
                // while the sequence number and content id are passed as parameters.
                var query = $"insert into {ChangeSchema.GetName(changeLogkey)} ({ChangeSchema.SequenceColumn}, " +
                    $"{ChangeSchema.ContentIdColumn}) values (@{ChangeSchema.SequenceColumn}, @{ChangeSchema.ContentIdColumn})";
                return transaction.ExecuteSqlAsync(query, new[]
                {
                    DbQueryParameter.Create(ChangeSchema.SequenceColumn, lastSequence),
                    DbQueryParameter.Create(ChangeSchema.ContentIdColumn, contentId)
                }, cancellationToken);
            }
        }

        /// <summary>
        /// Unlike the other methods, this one opens no logging scope. Both statements run in the
        /// caller's transaction.
        /// </summary>
        public async Task SetSequenceAsync(IDatabaseTransaction transaction, string name, int value, CancellationToken cancellationToken)
        {
            {
                // The value is inserted first; an existing name is ignored with zero affected rows,
                // and only then the update below runs, so an existing sequence row is overwritten
                // rather than duplicated.
                var query = $"insert or ignore into {SequenceSchema.Name} ({SequenceSchema.NameColumn}, {SequenceSchema.ValueColumn}) values (@name, @value)";
                // For example, setting "x" to 5 with no row present inserts one row and returns;
                // if "x" already holds 3, the insert affects zero rows and the update then writes
                // 5.
                var rowEffected = await transaction.ExecuteSqlAsync(query, new[]
                {
                    DbQueryParameter.Create("name", name),
                    DbQueryParameter.Create("value", value)
                }, cancellationToken).ConfigureAwait(false);
                if (rowEffected != 0)
                {
                    return;
                }
            }
            {
                var query = $"update {SequenceSchema.Name} set {SequenceSchema.ValueColumn} = @value where name = @name";
                await transaction.ExecuteSqlAsync(query, new[]
                {
                    DbQueryParameter.Create("name", name),
                    DbQueryParameter.Create("value", value)
                }, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
