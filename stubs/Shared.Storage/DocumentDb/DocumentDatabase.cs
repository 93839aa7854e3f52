// Stands in for the maker's storage library: the document database, JSON documents in one SQLite table per collection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.Storage.Databases;
using Shared.Storage.Sqlite.DocumentDb;
using Shared.Storage.Sqlite.Sequences;

namespace Shared.Storage.DocumentDb
{
    public abstract class DocumentDatabase
    {
        private readonly Dictionary<Type, object> configurations = new Dictionary<Type, object>();

        public void Configure<T>(DocumentConfiguration<T> configuration)
        {
            lock (configurations)
                configurations[typeof(T)] = configuration;
        }

        public void Configure<T>(Func<DocumentConfiguration<T>, DocumentConfiguration<T>> configure)
        {
            Configure(configure(DocumentConfiguration.Create<T>()));
        }

        protected DocumentConfiguration<T> GetConfiguration<T>()
        {
            lock (configurations)
                return (DocumentConfiguration<T>)configurations[typeof(T)];
        }

        // Both return the stored copy, its id and metadata filled in through the configured initializer.
        public abstract Task<T> CreateAsync<T>(T document, CancellationToken cancellationToken);

        public abstract Task<T> UpdateAsync<T>(T document, CancellationToken cancellationToken);
    }

    public class SqlDocumentDatabase : DocumentDatabase
    {
        private readonly SqliteDocumentDatabaseProvider databaseProvider;
        private readonly SqliteSequence sequence;

        public SqlDocumentDatabase(SqliteDocumentDatabaseProvider databaseProvider, SqliteSequence sequence)
        {
            this.databaseProvider = databaseProvider;
            this.sequence = sequence;
        }

        public override Task<T> CreateAsync<T>(T document, CancellationToken cancellationToken)
        {
            return InTransactionAsync(transaction => CreateAsync(transaction, document, cancellationToken));
        }

        public override Task<T> UpdateAsync<T>(T document, CancellationToken cancellationToken)
        {
            return InTransactionAsync(transaction => UpdateAsync(transaction, document, cancellationToken));
        }

        private async Task<T> InTransactionAsync<T>(Func<IDatabaseTransaction, Task<T>> action)
        {
            using (var transaction = databaseProvider.BeginTransaction())
            {
                var result = await action(transaction).ConfigureAwait(false);
                transaction.Commit();
                return result;
            }
        }

        public async Task<T> CreateAsync<T>(IDatabaseTransaction transaction, T document, CancellationToken cancellationToken)
        {
            var configuration = GetConfiguration<T>();
            var table = await EnsureTableAsync(transaction, configuration, cancellationToken).ConfigureAwait(false);
            var id = configuration.KeySelector != null
                ? configuration.KeySelector(document)
                : (await sequence.NextAsync(transaction, "Document." + configuration.CollectionName, cancellationToken).ConfigureAwait(false)).ToString(CultureInfo.InvariantCulture);
            var metadata = NewMetadata(id);
            await transaction.ExecuteSqlAsync($"insert into {table} (Id, SecondaryKey, Timestamp, UpdatedUtcTime, Content) values (@id, @secondaryKey, @timestamp, @updated, @content)",
                Parameters(configuration, document, metadata), cancellationToken).ConfigureAwait(false);
            return Initialize(configuration, document, metadata);
        }

        public async Task<T> UpdateAsync<T>(IDatabaseTransaction transaction, T document, CancellationToken cancellationToken)
        {
            var configuration = GetConfiguration<T>();
            var table = await EnsureTableAsync(transaction, configuration, cancellationToken).ConfigureAwait(false);
            var metadata = NewMetadata(configuration.GetKey(document));
            var count = await transaction.ExecuteSqlAsync($"update {table} set SecondaryKey = @secondaryKey, Timestamp = @timestamp, UpdatedUtcTime = @updated, Content = @content where Id = @id",
                Parameters(configuration, document, metadata), cancellationToken).ConfigureAwait(false);
            if (count == 0)
                throw new InvalidOperationException($"No {typeof(T).Name} document with key '{metadata.Id}'");
            return Initialize(configuration, document, metadata);
        }

        public async Task<IEnumerable<T>> GetAsync<T>(IDatabaseTransaction transaction, DocumentQuery query, CancellationToken cancellationToken)
        {
            var configuration = GetConfiguration<T>();
            var table = await EnsureTableAsync(transaction, configuration, cancellationToken).ConfigureAwait(false);
            var sql = $"select Id, Timestamp, UpdatedUtcTime, Content from {table}";
            var parameters = new DbQueryParameter[0];
            if (query.Keys != null)
            {
                parameters = query.Keys.Select((key, i) => DbQueryParameter.Create("key" + i, key)).ToArray();
                sql += $" where Id in ({string.Join(", ", parameters.Select(p => "@" + p.Name))})";
            }

            var result = new List<T>();
            using (var command = ((SqliteDatabaseTransaction)transaction).CreateCommand(sql, parameters))
            using (var reader = await command.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
            {
                while (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                {
                    var metadata = new DocumentMetadata(reader.GetString(0), reader.GetString(1),
                        DateTime.Parse(reader.GetString(2), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));
                    var document = JsonConvert.DeserializeObject<T>(reader.GetString(3), JsonSerialization.Settings);
                    result.Add(Initialize(configuration, document, metadata));
                }
            }
            return result;
        }

        private static async Task<string> EnsureTableAsync<T>(IDatabaseTransaction transaction, DocumentConfiguration<T> configuration, CancellationToken cancellationToken)
        {
            var name = "Document_" + configuration.CollectionName;
            var table = Quote(name);
            await transaction.ExecuteSqlAsync($"create table if not exists {table} (Id text not null primary key, SecondaryKey text, Timestamp text not null, UpdatedUtcTime text not null, Content text not null)",
                new DbQueryParameter[0], cancellationToken).ConfigureAwait(false);
            foreach (var column in configuration.IndexedColumns.Distinct())
                await transaction.ExecuteSqlAsync($"create index if not exists {Quote(name + "_" + column)} on {table} ({column})", new DbQueryParameter[0], cancellationToken).ConfigureAwait(false);
            return table;
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private static DocumentMetadata NewMetadata(string id)
        {
            return new DocumentMetadata(id, Guid.NewGuid().ToString("N"), DateTime.UtcNow);
        }

        private static DbQueryParameter[] Parameters<T>(DocumentConfiguration<T> configuration, T document, DocumentMetadata metadata)
        {
            return new[]
            {
                DbQueryParameter.Create("id", metadata.Id),
                DbQueryParameter.Create("secondaryKey", configuration.SecondaryKeySelector?.Invoke(document)),
                DbQueryParameter.Create("timestamp", metadata.Timestamp),
                DbQueryParameter.Create("updated", metadata.UpdatedUtcTime.ToString("o", CultureInfo.InvariantCulture)),
                DbQueryParameter.Create("content", JsonConvert.SerializeObject(document, JsonSerialization.Settings))
            };
        }

        private static T Initialize<T>(DocumentConfiguration<T> configuration, T document, DocumentMetadata metadata)
        {
            return configuration.Initializer == null ? document : configuration.Initializer(document, metadata);
        }
    }
}
