// Stands in for the maker's storage library: the SQL tables of timeline change logs and the stored change log.
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases.Sql.Timelines.Reocrds;
using Shared.Storage.Timelines.ChangeLogs;

namespace Shared.Storage.Databases.Sql.Timelines.Reocrds
{
    // One change row per stored batch: its last sequence and the content holding the batch.
    public static class ChangeSchema
    {
        public const string SequenceColumn = "Sequence";
        public const string ContentIdColumn = "ContentId";

        public static string GetName(string changeLogKey)
        {
            return Quote("Changes_" + changeLogKey);
        }

        internal static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }

    public static class ContentSchema
    {
        public const string ContentIdColumn = "ContentId";
        public const string ContentColumn = "Content";

        public static string GetName(string changeLogKey)
        {
            return ChangeSchema.Quote("Contents_" + changeLogKey);
        }
    }

    // Named counters, one row a name.
    public static class SequenceSchema
    {
        public const string Name = "Sequences";
        public const string NameColumn = "name";
        public const string ValueColumn = "value";
    }
}

namespace Shared.Storage.Databases.Sql.Timelines
{
    public interface ISqlTimelineDatabaseProvider
    {
        SqlTable GetContentTable(string changeLogKey);

        Task CreateTablesAsync(IDatabaseTransaction transaction, string changeLogKey, CancellationToken cancellationToken);
    }

    public class SqliteTimelineDatabaseProvider : ISqlTimelineDatabaseProvider
    {
        public SqlTable GetContentTable(string changeLogKey)
        {
            return new SqlTable(ContentSchema.GetName(changeLogKey), ContentSchema.ContentIdColumn, ContentSchema.ContentColumn);
        }

        public async Task CreateTablesAsync(IDatabaseTransaction transaction, string changeLogKey, CancellationToken cancellationToken)
        {
            await transaction.ExecuteSqlAsync($"create table if not exists {ChangeSchema.GetName(changeLogKey)} ({ChangeSchema.SequenceColumn} integer not null primary key, {ChangeSchema.ContentIdColumn} integer not null)", new DbQueryParameter[0], cancellationToken).ConfigureAwait(false);
            await transaction.ExecuteSqlAsync($"create table if not exists {ContentSchema.GetName(changeLogKey)} ({ContentSchema.ContentIdColumn} integer not null primary key, {ContentSchema.ContentColumn} blob not null)", new DbQueryParameter[0], cancellationToken).ConfigureAwait(false);
        }
    }

    // A change log together with the key of its timeline.
    public class SqlChangeLog
    {
        public ChangeLog ChangeLog { get; }

        public string TimelineKey { get; }

        public SqlChangeLog(ChangeLog changeLog, string timelineKey)
        {
            ChangeLog = changeLog;
            TimelineKey = timelineKey;
        }
    }
}

namespace Shared.Storage.Databases.Sql.Timelines.Dto
{
    // The stored form of a SqlChangeLog; converts both ways so it can be saved and read as one.
    public class ChangeLogDto
    {
        public string Key { get; set; }

        public string TimelineKey { get; set; }

        public int? FirstSequence { get; set; }

        public int? LastSequence { get; set; }

        public int? SyncedSequence { get; set; }

        public int MaxId { get; set; }

        public static implicit operator SqlChangeLog(ChangeLogDto dto)
        {
            if (dto == null)
                return null;
            var changeLog = new ChangeLog(dto.Key, ToSequence(dto.FirstSequence), ToSequence(dto.LastSequence), ToSequence(dto.SyncedSequence), dto.MaxId);
            return new SqlChangeLog(changeLog, dto.TimelineKey);
        }

        public static implicit operator ChangeLogDto(SqlChangeLog log)
        {
            if (log == null)
                return null;
            var changeLog = log.ChangeLog;
            return new ChangeLogDto
            {
                Key = changeLog.Key,
                TimelineKey = log.TimelineKey,
                FirstSequence = changeLog.FirstSequence?.Value,
                LastSequence = changeLog.LastSequence?.Value,
                SyncedSequence = changeLog.SyncedSequence?.Value,
                MaxId = changeLog.MaxId
            };
        }

        private static RandomSequence ToSequence(int? value)
        {
            return value.HasValue ? new RandomSequence(value.Value) : null;
        }
    }
}
