/*
 * Streams two kinds of tag source records out of the source SQL Server Compact database: instance
 * documents and their cache documents, each stored as a JSON text column beside an integer key
 * column. Both methods are lazy iterators that open their own connection and logging scope, turn
 * each row into a typed document and yield it one at a time.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using System.Data.SqlServerCe;
using Newtonsoft.Json;
using Oblatix.ManicTime.Common.Proxies.Interfaces.Logger;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// Because this is an iterator, nothing runs until the caller first calls MoveNext, not
        /// even the cancellation check or the connection opening; the connection then stays open
        /// until enumeration ends or the enumerator is disposed.
        /// </summary>
        public IEnumerable<SourceTagSourceInstanceDocument> GetTagSourceInstanceDocuments(CancellationToken cancellationToken)
        {
            // The token is checked here and passed to OpenConnection, but the row loop below does
            // not check it again.
            cancellationToken.ThrowIfCancellationRequested();
            using (IDisposable disposable = Logger.BeginScope(StringResolver.GetString(2695), null))
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                string sql = StringResolver.GetString(2593);
                using (IEnumerator<object[]> rows = RowReaderFactory.Read(CommandBuilder.Create(connection, sql, Array.Empty<KeyValuePair<string, object>>())))
                {
                    while (rows.MoveNext())
                    {
                        object[] row = rows.Current;
                        SourceTagSourceInstanceDocument document = JsonConvert.DeserializeObject<SourceTagSourceInstanceDocument>(
                            NullableValueConverter.Convert(row[0], null),
                            JsonHelpers.CommonJsonSerializerSettings);
                        // The key from the second column is set after deserializing, so it
                        // replaces any id value the JSON held.
                        document.DocumentId = SourceSqlCeValueHelper.GetInt(row[1]);
                        yield return document;
                    }
                }
            }
        }

        /// <summary>
        /// Works like GetTagSourceInstanceDocuments, but reads the JSON with
        /// SourceSqlCeValueHelper.GetString and stores the key in Id.
        /// </summary>
        public IEnumerable<SourceTagSourceInstanceCacheDocument> GetTagSourceInstanceCacheDocuments(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            using (IDisposable disposable = Logger.BeginScope(StringResolver.GetString(2928), null))
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                string sql = StringResolver.GetString(2715);
                using (IEnumerator<object[]> rows = RowReaderFactory.Read(CommandBuilder.Create(connection, sql, Array.Empty<KeyValuePair<string, object>>())))
                {
                    while (rows.MoveNext())
                    {
                        object[] row = rows.Current;
                        SourceTagSourceInstanceCacheDocument document = JsonConvert.DeserializeObject<SourceTagSourceInstanceCacheDocument>(
                            SourceSqlCeValueHelper.GetString(row[0]),
                            JsonHelpers.CommonJsonSerializerSettings);
                        document.Id = SourceSqlCeValueHelper.GetInt(row[1]);
                        yield return document;
                    }
                }
            }
        }
    }
}
