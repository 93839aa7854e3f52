// Stands in for the maker's storage library: the index of entity keys (e.g. a group's key) of change logs.
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.Storage.Databases;

namespace Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey
{
    public class EntityKeyItem
    {
        public string EntityType { get; }

        public int EntityId { get; }

        public string KeyName { get; }

        public object KeyValue { get; }

        private EntityKeyItem(string entityType, int entityId, string keyName, object keyValue)
        {
            EntityType = entityType;
            EntityId = entityId;
            KeyName = keyName;
            KeyValue = keyValue;
        }

        public static EntityKeyItem Create(string entityType, int entityId, string keyName, object keyValue)
        {
            return new EntityKeyItem(entityType, entityId, keyName, keyValue);
        }
    }

    public interface IChangeLogEntityKeyIndexDatabase
    {
        Task AddKeysAsync(IDatabaseTransaction transaction, string changeLogKey, EntityKeyItem[] items, CancellationToken cancellationToken);
    }

    public class SqliteChangeLogEntityKeyIndexDatabase : IChangeLogEntityKeyIndexDatabase
    {
        public const string TableName = "EntityKeys";

        public static readonly string CreateTableSql =
            $"create table if not exists {TableName} (ChangeLogKey text not null, EntityType text not null, EntityId integer not null, " +
            "KeyName text not null, KeyValue text, primary key (ChangeLogKey, EntityType, EntityId))";

        public Task AddKeysAsync(IDatabaseTransaction transaction, string changeLogKey, EntityKeyItem[] items, CancellationToken cancellationToken)
        {
            var table = new SqlTable(TableName, "ChangeLogKey", "EntityType", "EntityId", "KeyName", "KeyValue");
            // Values that are not text (e.g. the group ids of a group list) are kept as JSON.
            var rows = System.Array.ConvertAll(items, item => new DbRow(changeLogKey, item.EntityType, item.EntityId, item.KeyName,
                item.KeyValue as string ?? JsonConvert.SerializeObject(item.KeyValue)));
            return transaction.InsertManySqlAsync(table, rows, cancellationToken);
        }
    }
}
