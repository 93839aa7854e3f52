// Stands in for the maker's storage library: change logs, their changes and the serialized change.
using System.Collections.Generic;
using Shared.Storage.Databases.Sql.Timelines;

namespace Shared.Storage.Timelines.ChangeLogs
{
    // Column name to value of one entity.
    public class ChangeValues : Dictionary<string, object>
    {
        public T GetValue<T>(string name)
        {
            return TryGetValue(name, out var value) ? (T)value : default(T);
        }
    }

    public class Change
    {
        public RandomSequence Sequence { get; }

        public string LogType { get; }

        public int LogId { get; }

        public ChangeValues Values { get; }

        private Change(RandomSequence sequence, string logType, int logId, ChangeValues values)
        {
            Sequence = sequence;
            LogType = logType;
            LogId = logId;
            Values = values;
        }

        public static Change Create(RandomSequence sequence, string entityType, int id, ChangeValues values)
        {
            return new Change(sequence, entityType, id, values);
        }

        public object GetValue(string name)
        {
            return Values.GetValue<object>(name);
        }
    }

    public class ChangeLog
    {
        public string Key { get; }

        public RandomSequence FirstSequence { get; }

        public RandomSequence LastSequence { get; }

        public RandomSequence SyncedSequence { get; }

        public int MaxId { get; }

        public ChangeLog(string key, RandomSequence firstSequence, RandomSequence lastSequence, RandomSequence syncedSequence, int maxId)
        {
            Key = key;
            FirstSequence = firstSequence;
            LastSequence = lastSequence;
            SyncedSequence = syncedSequence;
            MaxId = maxId;
        }

        public ChangeLog WithSequenceRange(RandomSequence firstSequence, RandomSequence lastSequence, RandomSequence syncedSequence)
        {
            return new ChangeLog(Key, firstSequence, lastSequence, syncedSequence, MaxId);
        }

        public ChangeLog WithMaxId(int maxId)
        {
            return new ChangeLog(Key, FirstSequence, LastSequence, SyncedSequence, maxId);
        }

        public SqlChangeLog ToSqlChangeLog(string timelineKey)
        {
            return new SqlChangeLog(this, timelineKey);
        }
    }
}

namespace Shared.Storage.Serialization.Dtos
{
    using Shared.Storage.Timelines.ChangeLogs;

    public class ChangeDto
    {
        public int Sequence { get; set; }

        public string EntityType { get; set; }

        public int Id { get; set; }

        public Dictionary<string, object> Values { get; set; }

        public static ChangeDto CreateFrom(Change change)
        {
            return new ChangeDto
            {
                Sequence = change.Sequence.Value,
                EntityType = change.LogType,
                Id = change.LogId,
                Values = change.Values
            };
        }
    }
}
