// Stands in for the maker's storage library: timelines, each with its change log and change/content tables.
using System;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Databases.Sql.Timelines.Dto;
using Shared.Storage.DocumentDb;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace Shared.Storage.Timelines
{
    public class TimelineKey
    {
        public string Value { get; }

        // The name of the timeline's change log schema.
        public string TimelineType { get; }

        public TimelineKey(string value, string timelineType)
        {
            Value = value;
            TimelineType = timelineType;
        }
    }

    public class Timeline
    {
        public TimelineKey Key { get; }

        // The key of the timeline's change log.
        public string FileName { get; }

        public ChangeLogSchema Schema { get; }

        public Timeline(TimelineKey key, string fileName, ChangeLogSchema schema)
        {
            Key = key;
            FileName = fileName;
            Schema = schema;
        }
    }

    public interface ITimelineService
    {
        Task<Timeline> CreateTimelineAsync(IDatabaseTransaction transaction, string timelineType, CancellationToken cancellationToken);
    }

    public class TimelineService : ITimelineService
    {
        private readonly SqlDocumentDatabase documentDatabase;
        private readonly ISqlTimelineDatabaseProvider databaseProvider;

        public TimelineService(SqlDocumentDatabase documentDatabase, ISqlTimelineDatabaseProvider databaseProvider)
        {
            this.documentDatabase = documentDatabase;
            this.databaseProvider = databaseProvider;
            // Change logs are found by their key.
            documentDatabase.Configure(DocumentConfiguration.Create<ChangeLogDto>().UsingKey(dto => dto.Key));
        }

        // A new timeline of the given type with an empty change log.
        public async Task<Timeline> CreateTimelineAsync(IDatabaseTransaction transaction, string timelineType, CancellationToken cancellationToken)
        {
            var timeline = new Timeline(new TimelineKey(Guid.NewGuid().ToString(), timelineType), Guid.NewGuid().ToString("N"), ChangeLogSchemas.Get(timelineType));
            await databaseProvider.CreateTablesAsync(transaction, timeline.FileName, cancellationToken).ConfigureAwait(false);
            await documentDatabase.CreateAsync(transaction, new ChangeLogDto { Key = timeline.FileName, TimelineKey = timeline.Key.Value }, cancellationToken).ConfigureAwait(false);
            return timeline;
        }
    }
}
