// Stands in for SQL Server Compact's SqlCeCommand and its parameters: runs the given SQL on SQLite after SqlCeSyntax.Rewrite.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeCommand : DbCommand
    {
        private readonly SqlCeParameterCollection parameters = new SqlCeParameterCollection();

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public override string CommandText { get; set; }

        public override int CommandTimeout { get; set; }

        /// <summary>
        /// CommandType is only stored in this stub: CreateInnerCommand always runs CommandText as
        /// SQL text, while SQL Server Compact also takes TableDirect to open a table by name.
        /// </summary>
        public override CommandType CommandType { get; set; } = CommandType.Text;

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new SqlCeConnection Connection { get; set; }

        public new SqlCeParameterCollection Parameters => parameters;

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (SqlCeConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection => parameters;

        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel()
        {
        }

        /// <summary>
        /// Prepare does nothing in this stub, while SQL Server Compact's Prepare compiles the
        /// command on the data source.
        /// </summary>
        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new SqlCeParameter();
        }

        public new SqlCeDataReader ExecuteReader()
        {
            return new SqlCeDataReader(CreateInnerCommand());
        }

        /// <summary>
        /// The behavior flags are ignored here, so CloseConnection does not close the connection
        /// along with the reader, unlike in SQL Server Compact.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader();
        }

        public override int ExecuteNonQuery()
        {
            using (var command = CreateInnerCommand())
            {
                return command.ExecuteNonQuery();
            }
        }

        public override object ExecuteScalar()
        {
            using (var reader = ExecuteReader())
            {
                return reader.Read() ? reader.GetValue(0) : null;
            }
        }

        private SqliteCommand CreateInnerCommand()
        {
            var values = new List<KeyValuePair<string, object>>();
            foreach (SqlCeParameter parameter in parameters)
            {
                values.Add(new KeyValuePair<string, object>(SqlCeSyntax.ParameterName(parameter.ParameterName), parameter.Value));
            }

            var command = Connection.Inner.CreateCommand();
            command.Transaction = DbTransaction as SqliteTransaction;
            command.CommandText = SqlCeSyntax.Rewrite(CommandText, values);
            foreach (var value in values)
            {
                command.Parameters.AddWithValue(value.Key, value.Value ?? DBNull.Value);
            }

            return command;
        }
    }

    public class SqlCeParameter : DbParameter
    {
        public SqlCeParameter()
        {
        }

        public SqlCeParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        /// <summary>
        /// DbType is stored but never passed on, because CreateInnerCommand lets SQLite infer the
        /// type from Value, while SQL Server Compact binds the parameter with its DbType.
        /// </summary>
        public override DbType DbType { get; set; }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public override bool IsNullable { get; set; }

        public override string ParameterName { get; set; }

        public override int Size { get; set; }

        public override string SourceColumn { get; set; }

        public override bool SourceColumnNullMapping { get; set; }

        public override object Value { get; set; }

        public override void ResetDbType()
        {
        }
    }

    public class SqlCeParameterCollection : DbParameterCollection
    {
        private readonly List<SqlCeParameter> items = new List<SqlCeParameter>();

        public override int Count => items.Count;

        public override object SyncRoot => items;

        public SqlCeParameter AddWithValue(string parameterName, object value)
        {
            var parameter = new SqlCeParameter(parameterName, value);
            items.Add(parameter);
            return parameter;
        }

        public override int Add(object value)
        {
            items.Add((SqlCeParameter)value);
            return items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (var value in values)
            {
                Add(value);
            }
        }

        public override void Clear() => items.Clear();

        public override bool Contains(object value) => items.Contains(value as SqlCeParameter);

        public override bool Contains(string value) => IndexOf(value) >= 0;

        public override void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);

        public override IEnumerator GetEnumerator() => items.GetEnumerator();

        public override int IndexOf(object value) => items.IndexOf(value as SqlCeParameter);

        public override int IndexOf(string parameterName) => items.FindIndex(p => SqlCeSyntax.ParameterName(p.ParameterName) == SqlCeSyntax.ParameterName(parameterName));

        public override void Insert(int index, object value) => items.Insert(index, (SqlCeParameter)value);

        public override void Remove(object value) => items.Remove(value as SqlCeParameter);

        public override void RemoveAt(int index) => items.RemoveAt(index);

        public override void RemoveAt(string parameterName) => items.RemoveAt(IndexOf(parameterName));

        protected override DbParameter GetParameter(int index) => items[index];

        protected override DbParameter GetParameter(string parameterName) => items[IndexOf(parameterName)];

        protected override void SetParameter(int index, DbParameter value) => items[index] = (SqlCeParameter)value;

        protected override void SetParameter(string parameterName, DbParameter value) => items[IndexOf(parameterName)] = (SqlCeParameter)value;
    }
}
