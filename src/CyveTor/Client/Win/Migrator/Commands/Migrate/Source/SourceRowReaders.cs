/*
 * Turns SQL text and parameters into a lazy sequence of rows, each an object array of column
 * values; the extensions forward to CommandBuilder.Query, which pulls rows from
 * RowReaderFactory.Read. Nothing runs until the sequence is enumerated, and the connection must
 * already be open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	internal static class CommandBuilder
	{
		public static SqlCeCommand Create(SqlCeConnection connection, string sql, KeyValuePair<string, object>[] parameters)
		{
			var command = new SqlCeCommand(sql, connection);
			foreach(var parameter in parameters)
			{
				// A null value becomes DBNull.Value so that the parameter carries SQL NULL;
				// parameters itself must not be null.
				command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
			}
			return command;
		}

		public static IEnumerable<object[]> Query(SqlCeConnection connection, string sql, KeyValuePair<string, object>[] parameters)
		{
			// Disposing the enumerator, when the loop ends or when the caller stops early, also
			// disposes the command and the reader in Read.
			using(var rows = RowReaderFactory.Read(Create(connection, sql, parameters)))
			{
				while(rows.MoveNext())
				{
					yield return rows.Current;
				}
			}
		}
	}

	internal static class RowReaderFactory
	{
		/// <summary>
		/// Runs the command when first moved and yields each row's values; the command goes with the enumerator.
		/// </summary>
		public static IEnumerator<object[]> Read(SqlCeCommand command)
		{
			using(command)
			using(IDataReader reader = command.ExecuteReader())
			{
				while(reader.Read())
				{
					// A fresh array per row keeps each yielded row intact after the reader moves
					// on.
					var values = new object[reader.FieldCount];
					reader.GetValues(values);
					yield return values;
				}
			}
		}
	}

	internal static class SourceConnectionExtensions
	{
		public static IEnumerable<object[]> Query(this SqlCeConnection connection, string sql, KeyValuePair<string, object>[] parameters)
		{
			return CommandBuilder.Query(connection, sql, parameters);
		}

		public static IEnumerable<object[]> Query(this SqlCeConnection connection, string sql)
		{
			return CommandBuilder.Query(connection, sql, Array.Empty<KeyValuePair<string, object>>());
		}
	}
}
