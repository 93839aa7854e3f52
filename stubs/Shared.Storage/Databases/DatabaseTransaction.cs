// Stands in for the maker's storage library: SQL transactions, rows and parameters on SQLite.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

namespace Shared.Storage.Databases
{
    public interface IDatabaseTransaction : IDisposable
    {
        void Commit();

        Task<int> InsertManySqlAsync(SqlTable table, DbRow[] rows, CancellationToken cancellationToken);

        Task<int> ExecuteSqlAsync(string sql, DbQueryParameter[] parameters, CancellationToken cancellationToken);
    }

    public class DbRow
    {
        public object[] Values { get; }

        public DbRow(params object[] values)
        {
            Values = values;
        }
    }

    public class DbQueryParameter
    {
        public string Name { get; }

        public object Value { get; }

        private DbQueryParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public static DbQueryParameter Create(string name, object value)
        {
            return new DbQueryParameter(name, value);
        }
    }

    // A table and its columns, in the order of the values of a DbRow.
    public class SqlTable
    {
        public string Name { get; }

        public string[] Columns { get; }

        public SqlTable(string name, params string[] columns)
        {
            Name = name;
            Columns = columns;
        }
    }

    public class SqliteDatabaseTransaction : IDatabaseTransaction
    {
        private readonly SqliteConnection connection;
        private readonly SqliteTransaction transaction;
        private bool committed;

        public SqliteDatabaseTransaction(SqliteConnection connection)
        {
            this.connection = connection;
            transaction = connection.BeginTransaction();
        }

        public SqliteCommand CreateCommand(string sql, params DbQueryParameter[] parameters)
        {
            var command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = sql;
            foreach (var parameter in parameters)
                command.Parameters.AddWithValue("@" + parameter.Name, parameter.Value ?? DBNull.Value);
            return command;
        }

        public async Task<int> ExecuteSqlAsync(string sql, DbQueryParameter[] parameters, CancellationToken cancellationToken)
        {
            using (var command = CreateCommand(sql, parameters))
                return await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
        }

        public async Task<int> InsertManySqlAsync(SqlTable table, DbRow[] rows, CancellationToken cancellationToken)
        {
            var sql = $"insert into {table.Name} ({string.Join(", ", table.Columns)}) values ({string.Join(", ", table.Columns.Select((c, i) => "@p" + i))})";
            var count = 0;
            foreach (var row in rows)
                count += await ExecuteSqlAsync(sql, row.Values.Select((v, i) => DbQueryParameter.Create("p" + i, v)).ToArray(), cancellationToken).ConfigureAwait(false);
            return count;
        }

        public void Commit()
        {
            transaction.Commit();
            committed = true;
        }

        // Rolls back what was not committed and closes the connection.
        public void Dispose()
        {
            if (!committed)
                transaction.Rollback();
            transaction.Dispose();
            connection.Dispose();
        }
    }
}

namespace Shared.Storage.Databases.Sql
{
    public interface ISqlDatabase
    {
        Task<IDatabaseTransaction> BeginTransactionAsync(CancellationToken cancellationToken);
    }

    public class SqliteSqlDatabase : ISqlDatabase
    {
        private readonly string connectionString;

        public SqliteSqlDatabase(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public Task<IDatabaseTransaction> BeginTransactionAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult<IDatabaseTransaction>(new SqliteDatabaseTransaction(Sqlite.SqliteDatabaseProvider.Open(connectionString)));
        }
    }
}
