// Stands in for the maker's query helpers (shared database library): run SQL on a SQL CE connection and turn rows into objects.
// Rows map BY POSITION, as the code's other readers read row[0], row[1] ...: column i goes to parameter i of the first
// public constructor with as many parameters as columns (else the one with most), or to the i-th settable property
// of a type with only a parameterless constructor. Extra columns are dropped, missing ones give defaults.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using System.Reflection;

namespace Oblatix.ManicTime.Shared.Database
{
    public static class SqlCeConnectionExtensions
    {
        public static List<T> ExecuteList<T>(this SqlCeConnection connection, string sql, Dictionary<string, object> parameters = null)
        {
            var result = new List<T>();
            using (var command = CreateCommand(connection, sql, parameters ?? Enumerable.Empty<KeyValuePair<string, object>>()))
            using (var reader = command.ExecuteReader())
            {
                // A batch gives one result set per statement; the rows of all of them are read.
                do
                {
                    var values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(values);
                        result.Add((T)CreateItem(typeof(T), values));
                    }
                }
                while (reader.NextResult());
            }

            return result;
        }

        public static T ExecuteScalar<T>(this SqlCeConnection connection, string sql, params KeyValuePair<string, object>[] parameters)
        {
            using (var command = CreateCommand(connection, sql, parameters))
            {
                return (T)DbValueConverter.Convert(command.ExecuteScalar(), typeof(T));
            }
        }

        public static IDataReader ExecuteReader(this SqlCeConnection connection, string sql, KeyValuePair<string, object>[] parameters)
        {
            // The reader disposes its command when it is closed.
            return CreateCommand(connection, sql, parameters).ExecuteReader();
        }

        private static SqlCeCommand CreateCommand(SqlCeConnection connection, string sql, IEnumerable<KeyValuePair<string, object>> parameters)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var parameter in parameters)
            {
                command.Parameters.AddWithValue(parameter.Key, parameter.Value);
            }

            return command;
        }

        private static object CreateItem(Type type, object[] values)
        {
            if (DbValueConverter.IsValue(type))
            {
                return DbValueConverter.Convert(values[0], type);
            }

            var constructors = type.GetConstructors().OrderBy(c => c.MetadataToken).ToArray();
            var constructor = constructors.FirstOrDefault(c => c.GetParameters().Length == values.Length)
                ?? constructors.OrderByDescending(c => c.GetParameters().Length).First();
            var parameters = constructor.GetParameters();
            if (parameters.Length > 0)
            {
                return constructor.Invoke(parameters
                    .Select((p, i) => DbValueConverter.Convert(i < values.Length ? values[i] : null, p.ParameterType))
                    .ToArray());
            }

            var item = constructor.Invoke(new object[0]);
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0)
                .OrderBy(p => p.MetadataToken)
                .ToArray();
            for (var i = 0; i < properties.Length && i < values.Length; i++)
            {
                properties[i].SetValue(item, DbValueConverter.Convert(values[i], properties[i].PropertyType));
            }

            return item;
        }
    }
}
