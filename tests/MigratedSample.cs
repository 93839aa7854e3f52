using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;
using Xunit;

namespace CyveTor.Client.Win.Migrator.Tests
{
    /// <summary>
    /// One `migrate` run on the sample source, shared by the job tests that read what it left in the store.
    /// </summary>
    public sealed class MigratedSample : IDisposable
    {
        public MigratorRun Run { get; } = new MigratorRun().WithSampleSource();

        public int ExitCode { get; }

        public MigratedSample()
        {
            ExitCode = Run.Run("migrate");
        }

        /// <summary>The rows a query gives on the migrated store, each as its column values.</summary>
        public List<object[]> Query(string sql)
        {
            var rows = new List<object[]>();
            using (var connection = Run.OpenStore())
            {
                var command = connection.CreateCommand();
                command.CommandText = sql;
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        public void Dispose() => Run.Dispose();
    }

    [CollectionDefinition(Name)]
    public class MigratedSampleCollection : ICollectionFixture<MigratedSample>
    {
        public const string Name = "migrated sample";
    }
}
