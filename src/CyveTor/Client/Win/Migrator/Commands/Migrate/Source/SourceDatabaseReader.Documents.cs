/*
 * Reads the data of an older SQL Server Compact database for migration, with one public method per
 * table. Three single-row settings tables keep a JSON blob in their id 0 row, which is read as a
 * scalar and deserialized with the shared serializer settings. The other tables are streamed
 * lazily through data readers, and each column is mapped by position, with DBNull turned into
 * null. Every public method gets its own connection from OpenConnection and disposes it, and the
 * tag source methods also turn each row's XML column into document properties.
 */
using Oblatix.ManicTime.Shared.Database;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.QuickBooksExport;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.RecentSearch;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using Newtonsoft.Json;
using Shared.Storage.Tracer;
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        #region Public Methods

        /// <summary>
        /// Returns null when the stored JSON comes back null, and otherwise the deserialized tag.
        /// </summary>
        public SourceLastPomodoroTag GetLastPomodoroTag(CancellationToken cancellationToken)
        {
            // The using statements unwind in reverse order, so the connection is disposed before
            // the trace context closes.
            using (Trace.WithContext(nameof(GetLastPomodoroTag)))
            using (var connection = OpenConnection(cancellationToken))
            {
                // Checked again after opening, so a cancellation that arrives while the connection
                // opens stops the call before the query runs.
                cancellationToken.ThrowIfCancellationRequested();

                // Only the row with id 0 is read, because the table holds its whole state as one
                // JSON blob.
                var queryString = @"select jsonData from LastPomodoroTags WHERE id = 0";
                var jsonData = connection.ExecuteScalar<string>(queryString);
                return jsonData == null ? null : JsonConvert.DeserializeObject<SourceLastPomodoroTag>(jsonData, JsonHelpers.CommonJsonSerializerSettings);
            }
        }

        /// <summary>
        /// Works like GetLastPomodoroTag but reads the RecentSearches table, and returns null when
        /// its JSON is null.
        /// </summary>
        public SourceRecentSearches GetRecentSearches(CancellationToken cancellationToken)
        {
            using (Trace.WithContext(nameof(GetRecentSearches)))
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var queryString = @"select jsonData from RecentSearches WHERE id = 0";
                var jsonData = connection.ExecuteScalar<string>(queryString);
                return jsonData == null ? null : JsonConvert.DeserializeObject<SourceRecentSearches>(jsonData, JsonHelpers.CommonJsonSerializerSettings);
            }
        }

        /// <summary>
        /// Reads the QuickBooks export settings from the id 0 row in the same way, and returns null
        /// when the JSON is null.
        /// </summary>
        public SourceQuickBooksExportSettings GetQuickBooksExportSettings(CancellationToken cancellationToken)
        {
            using (Trace.WithContext(nameof(GetQuickBooksExportSettings)))
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var queryString = @"select jsonData from QuickBooksExportSettings WHERE id = 0";
                var jsonData = connection.ExecuteScalar<string>(queryString);
                return jsonData == null ? null : JsonConvert.DeserializeObject<SourceQuickBooksExportSettings>(jsonData, JsonHelpers.CommonJsonSerializerSettings);
            }
        }

        /// <summary>
        /// This is an iterator, so nothing runs, not even opening the connection, until the caller
        /// starts enumerating. The connection and reader stay open until enumeration ends or the
        /// enumerator is disposed.
        /// </summary>
        public IEnumerable<SourceTagSourceInstanceDocument> GetTagSourceInstanceDocumentsByColumns(CancellationToken cancellationToken)
        {
            using (var connection = OpenConnection(cancellationToken))
            using (var reader = connection.ExecuteReader(@"select InstanceId, Kind, SettingsXml, CreationDate, Id from TagSourceInstances", System.Array.Empty<KeyValuePair<string, object>>()))
            {
                while (reader.Read())
                {
                    // Cancellation is checked once per row after Read, so a cancelled scan stops
                    // at the next row.
                    cancellationToken.ThrowIfCancellationRequested();

                    // The reader indexes must match the column order in the select. SettingsXml is
                    // stored both as text and as a parsed XElement, and CreationDate is kept both
                    // as a DateTime and as a round-trip "o" string.
                    var document = new SourceTagSourceInstanceDocument
                    {
                        InstanceId = reader[0] == DBNull.Value ? (int?)null : (int)reader[0],
                        Kind = reader[1] == DBNull.Value ? (int?)null : (int)reader[1],
                        SettingsXml = reader[2] == DBNull.Value ? null : (string)reader[2],
                        CreationDate = reader[3] == DBNull.Value ? (DateTime?)null : (DateTime)reader[3],
                        Id = reader[4] == DBNull.Value ? (int?)null : (int)reader[4],
                        XElementSettings = reader[2] == DBNull.Value ? null : System.Xml.Linq.XElement.Parse((string) reader[2]),
                        StringEndDate = reader[3] == DBNull.Value ? null : ((DateTime)reader[3]).ToString("o"),
                    };
                    // The document's own members are the settings XML's elements, read as JSON; the
                    // starting tags are read from the elements themselves, so one or none is still an array.
                    var settings = new XElement(document.XElementSettings);
                    // The starting tags are removed only from the copy. The original
                    // XElementSettings keeps them for the StartingTags assignment below.
                    settings.Elements("StartingTags").Remove();
                    // With omitRootObject set to true, the root element's name is dropped and its
                    // children become top-level JSON properties, so
                    // <Settings><Name>x</Name></Settings> fills Name with "x". Any element whose
                    // name matches a property that was set from a column overwrites that value.
                    JsonConvert.PopulateObject(JsonConvert.SerializeXNode(settings, Formatting.None, true), document, JsonHelpers.CommonJsonSerializerSettings);
                    // Each StartingTags element's text becomes one entry, in document order. Two
                    // such elements give a two-item array, and none gives an empty array.
                    document.StartingTags = document.XElementSettings.Elements("StartingTags").Select(tag => tag.Value).ToArray();
                    // DocumentId mirrors InstanceId and falls back to 0 when the column is null.
                    document.DocumentId = document.InstanceId.GetValueOrDefault();
                    yield return document;
                }
            }
        }

        /// <summary>
        /// Streams the tag source cache rows lazily with the same open, read and cancel pattern as
        /// the tag source instance documents.
        /// </summary>
        public IEnumerable<SourceTagSourceInstanceCacheDocument> GetTagSourceInstanceCacheDocumentsByColumns(CancellationToken cancellationToken)
        {
            using (var connection = OpenConnection(cancellationToken))
            using (var reader = connection.ExecuteReader(@"select InstanceId, Kind, CacheData, StartTime, Id from TagSourceInstancesCache", System.Array.Empty<KeyValuePair<string, object>>()))
            {
                while (reader.Read())
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // StartTime is turned straight into a round-trip "o" string, and the raw cache
                    // XML text is kept in XElementCacheData for parsing below.
                    var document = new SourceTagSourceInstanceCacheDocument
                    {
                        InstanceId = reader[0] == DBNull.Value ? (int?)null : (int)reader[0],
                        Kind = reader[1] == DBNull.Value ? (int?)null : (int)reader[1],
                        XElementCacheData = reader[2] == DBNull.Value ? null : (string)reader[2],
                        StartTime = reader[3] == DBNull.Value ? null : ((DateTime)reader[3]).ToString("o"),
                        Id = reader[4] == DBNull.Value ? (int?)null : (int)reader[4],
                    };
                    // The cached combinations and their tags come from the cache XML's elements, so one or none is still an array.
                    document.Tags = XElement.Parse(document.XElementCacheData).Elements("Tags").Select(item => new SourceTagSourceItem { Tags = item.Elements("Tags").Select(tag => tag.Value).ToArray(), Notes = (string)item.Element("Notes") }).ToArray();
                    // TagSourceInstanceId copies InstanceId, or 0 when it is null, and links the
                    // cache entry to its instance.
                    document.TagSourceInstanceId = document.InstanceId.GetValueOrDefault();
                    // Timestamp reuses the already formatted StartTime string, so both hold the
                    // same text.
                    document.Timestamp = document.StartTime;
                    yield return document;
                }
            }
        }

        /// <summary>
        /// Maps the ten Servers columns one to one. Unlike the other readers, the date columns here
        /// stay DateTime values and are not formatted as strings.
        /// </summary>
        public IEnumerable<SourceServer> GetServers(CancellationToken cancellationToken)
        {
            using (var connection = OpenConnection(cancellationToken))
            using (var reader  = connection.ExecuteReader(@"select OfflineSince, Url, LastConnectionError, Password, SettingsId, LastSyncDocuments, NeedSendZip, LastSaveUserUninstall, ManagementUrl, PluginId from Servers", System.Array.Empty<KeyValuePair<string, object>>()))
            {
                while (reader.Read())
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // Each column is read by position, so reordering the select list means
                    // changing the indexes too.
                    yield return new SourceServer
                    {
                        OfflineSince = reader[0] == DBNull.Value ? (DateTime?)null : (DateTime)reader[0],
                        Url = reader[1] == DBNull.Value ? null : (string)reader[1],
                        LastConnectionError = reader[2] == DBNull.Value ? null : (string)reader[2],
                        Password = reader[3] == DBNull.Value ? null : (string)reader[3],
                        SettingsId = reader[4] == DBNull.Value ? (int?)null : (int)reader[4],
                        LastSyncDocuments = reader[5] == DBNull.Value ? (DateTime?)null : (DateTime)reader[5],
                        NeedSendZip = reader[6] == DBNull.Value ? (bool?)null : (bool)reader[6],
                        LastSaveUserUninstall = reader[7] == DBNull.Value ? (DateTime?)null : (DateTime)reader[7],
                        ManagementUrl = reader[8] == DBNull.Value ? null : (string)reader[8],
                        PluginId = reader[9] == DBNull.Value ? (int?)null : (int)reader[9],
                    };
                }
            }
        }

        /// <summary>
        /// Yields the ServerSettings rows as raw key and value strings, with no parsing of Value.
        /// </summary>
        public IEnumerable<SourceServerDocument> GetServerDocuments(CancellationToken cancellationToken)
        {
            using (var connection = OpenConnection(cancellationToken))
            using (var reader = connection.ExecuteReader(@"select Key, Value, Id from ServerSettings", System.Array.Empty<KeyValuePair<string, object>>()))
            {
                while (reader.Read())
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    yield return new SourceServerDocument
                    {
                        Key = reader[0] == DBNull.Value ? null : (string)reader[0],
                        Value = reader[1] == DBNull.Value ? null : (string)reader[1],
                        Id = reader[2] == DBNull.Value ? (int?)null : (int)reader[2],
                    };
                }
            }
        }

        /// <summary>
        /// LastMergedUtcTime and LastPackageTimestamp are turned into round-trip "o" strings. The
        /// other columns stay nullable values.
        /// </summary>
        public IEnumerable<SourceTimelineShare> GetTimelineShares(CancellationToken cancellationToken)
        {
            using (var connection = OpenConnection(cancellationToken))
            using (var reader = connection.ExecuteReader(@"select Id, Name, LastMergedUtcTime, SyncErrorCount, TimelineId, Filter_ClientId, LastPackageTimestamp, IsTimelineAlreadyCreatedRemotely from TimelineShares", System.Array.Empty<KeyValuePair<string, object>>()))
            {
                while (reader.Read())
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // Casting a boxed int or bool straight to its nullable type works because the
                    // value is not DBNull at that point.
                    yield return new SourceTimelineShare
                    {
                        Id = reader[0] == DBNull.Value ? (int?)null : (int?) reader[0],
                        Name = reader[1] == DBNull.Value ? null : (string)reader[1],
                        LastMergedUtcTime = reader[2] == DBNull.Value ? null : ((DateTime)reader[2]).ToString("o"),
                        SyncErrorCount = reader[3] == DBNull.Value ? (int?)null : (int?)reader[3],
                        TimelineId = reader[4] == DBNull.Value ? (int?)null : (int?)reader[4],
                        Filter_ClientId = reader[5] == DBNull.Value ? (int?)null : (int?)reader[5],
                        StringLastPackageTimestamp = reader[6] == DBNull.Value ? null : ((DateTime)reader[6]).ToString("o"),
                        IsTimelineAlreadyCreatedRemotely = reader[7] == DBNull.Value ? (bool?)null : (bool?)reader[7]
                    };
                }
            }
        }

        /// <summary>
        /// Hours is read as a string exactly as stored, while DateReported stays a nullable
        /// DateTime.
        /// </summary>
        public IEnumerable<SourceFreshBooksDailyTimeEntryPerProjectDocument> GetFreshBooksDailyTimeEntryPerProjectDocuments(CancellationToken cancellationToken)
        {
            using (var connection = OpenConnection(cancellationToken))
            using (var reader = connection.ExecuteReader(@"select ProjectId, Hours, DateReported, Id from FreshBooksDailyTimeEntryPerProjectDocuments", System.Array.Empty<KeyValuePair<string, object>>()))
            {
                while (reader.Read())
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    yield return new SourceFreshBooksDailyTimeEntryPerProjectDocument
                    {
                        ProjectId = reader[0] == DBNull.Value ? (int?)null : (int?)reader[0],
                        Hours = reader[1] == DBNull.Value ? null : (string)reader[1],
                        DateReported = reader[2] == DBNull.Value ? (DateTime?)null : (DateTime?)reader[2],
                        Id = reader[3] == DBNull.Value ? (int?)null : (int?)reader[3],
                    };
                }
            }
        }

        /// <summary>
        /// Returns the startValue stored for the named sequence. The sequence name is also put into
        /// the trace context, so its log entries can be told apart per sequence.
        /// </summary>
        public int? GetSequenceValue(string sequenceName, CancellationToken cancellationToken)
        {
            using (Trace.WithContext($"{nameof(GetSequenceValue)} {nameof(sequenceName)}: {sequenceName}"))
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var queryString = @"select startValue from Sequences WHERE colName=@colName";
                // The name is passed as the @colName parameter, not joined into the SQL text.
                return connection.ExecuteScalar<int?>(queryString, new KeyValuePair<string, object>("@colName", sequenceName));
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Hands an open connection to the caller, who owns it and must dispose it. Every method
        /// shown does so with a using block.
        /// </summary>
        private SqlCeConnection OpenConnection(CancellationToken cancellationToken)
        {
            using (Trace.WithContext(nameof(OpenConnection)))
            {
                // Checked before any connection object exists, so a cancelled call creates nothing
                // that would need disposing.
                cancellationToken.ThrowIfCancellationRequested();
                // connectionString is the field shared by all parts of this partial class, so
                // every reader method points at the same source database.
                var result = SqlHelpers.CreateConnection(connectionString);
                SqlHelpers.TryOpenConnection(result);

                return result;
            }
        }

        #endregion
    }
}
