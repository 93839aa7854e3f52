// Stands in for the maker's storage library: the SQLite providers of SQL and document databases and the id sequence.
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql;
using Shared.Storage.Databases.Sql.Timelines.Reocrds;

namespace Shared.Storage.Sqlite
{
    public class SqliteSqlDatabaseProvider
    {
        public ISqlDatabase Create(string connectionString)
        {
            return new SqliteSqlDatabase(connectionString);
        }
    }
}

namespace Shared.Storage.Sqlite.DocumentDb
{
    // Transactions on the configured store, for document calls made without one.
    public class SqliteDocumentDatabaseProvider
    {
        private readonly ISqliteDatabaseProvider databaseProvider;

        public SqliteDocumentDatabaseProvider(ISqliteDatabaseProvider databaseProvider)
        {
            this.databaseProvider = databaseProvider;
        }

        public IDatabaseTransaction BeginTransaction()
        {
            return new SqliteDatabaseTransaction(databaseProvider.OpenConnection());
        }
    }
}

namespace Shared.Storage.Sqlite.Sequences
{
    // Named counters kept in the sequence table.
    public class SqliteSequence
    {
        public async Task<int> NextAsync(IDatabaseTransaction transaction, string name, CancellationToken cancellationToken)
        {
            var parameters = new[] { DbQueryParameter.Create("name", name) };
            await transaction.ExecuteSqlAsync($"insert or ignore into {SequenceSchema.Name} ({SequenceSchema.NameColumn}, {SequenceSchema.ValueColumn}) values (@name, 0)", parameters, cancellationToken).ConfigureAwait(false);
            await transaction.ExecuteSqlAsync($"update {SequenceSchema.Name} set {SequenceSchema.ValueColumn} = {SequenceSchema.ValueColumn} + 1 where {SequenceSchema.NameColumn} = @name", parameters, cancellationToken).ConfigureAwait(false);
            using (var command = ((SqliteDatabaseTransaction)transaction).CreateCommand($"select {SequenceSchema.ValueColumn} from {SequenceSchema.Name} where {SequenceSchema.NameColumn} = @name", parameters))
                return System.Convert.ToInt32(await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false));
        }
    }
}
