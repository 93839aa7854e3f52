using System;
using System.Collections.Generic;
using System.Threading;
using ActiveTag;
using ActiveTagRule;
using ActiveTime;
using ActiveTimeTypeDocument;
using Calendar;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTagRule;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTime;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTimeType;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Calendars;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ComputerAggregatedActivity;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ComputerAggregatedApplication;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ComputerAggregatedKeyboardMouse;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ComputerIntegrityRun;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ComputerSession;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ComputerTime;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Exclusion;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.IntegrityRun;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.KeyboardMouseActivity;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.KeyboardMouseIdle;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ServerComputers;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ServerComputerTimeInterval;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Setting;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Tag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagTags;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TeamServerSettings;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TeamSettings;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TimelineAggregation;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TimelineComment;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TimelineComputer;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TimelineLayout;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TimelineState;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TimelineTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TimelineTimeType;
using System.Data.SqlServerCe;
using Newtonsoft.Json;
using User;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// Because this is an iterator, nothing here runs when the method is called. The
        /// cancellation check, scope and connection start on the first MoveNext. The connection
        /// stays open until the caller finishes enumerating or disposes the enumerator, so callers
        /// should enumerate inside a using or foreach.
        /// </summary>
        public IEnumerable<SourceTagSourceInstanceDocument> GetTagSourceInstanceDocuments(CancellationToken cancellationToken)
        {
            // The token is checked only here, before opening, and is passed on to the connection
            // factory. It is not checked again between rows, so a cancel during a long read takes
            // effect only through whatever the row reader and connection do.
            cancellationToken.ThrowIfCancellationRequested();
            using (IDisposable disposable = ScopeFactory.Begin(StringResolver.GetString(2695), null))
            using (SqlCeConnection connection = ConnectionFactory.Open(this, cancellationToken))
            {
                string sql = StringResolver.GetString(2593);
                // The query has no parameters. The row layout this loop relies on is JSON text in
                // column 0 and the integer id in column 1.
                using (IEnumerator<object[]> rows = RowReaderFactory.Read(CommandBuilder.Create(connection, sql, Array.Empty<KeyValuePair<string, object>>())))
                {
                    while (rows.MoveNext())
                    {
                        object[] row = rows.Current;
                        // The id is not part of the stored JSON. It comes from the row and is
                        // attached after deserializing.
                        SourceTagSourceInstanceDocument document = JsonConvert.DeserializeObject<SourceTagSourceInstanceDocument>(
                            NullableValueConverter.ToText(row[0], null),
                            ConsoleStyleProvider.GetJsonSettings());
                        // The id is set before yielding, so consumers never see a document without
                        // its row id.
                        InstanceHolder049.SetId(document, IntConverter.ToInt32(row[1]));
                        yield return document;
                    }
                }
            }
        }

        public IEnumerable<SourceTagSourceInstanceCacheDocument> GetTagSourceInstanceCacheDocuments(CancellationToken cancellationToken)
        {
            // This follows the same deferred pattern as the instance documents. The check, scope
            // and connection only start once enumeration begins.
            cancellationToken.ThrowIfCancellationRequested();
            using (IDisposable disposable = ScopeFactory.Begin(StringResolver.GetString(2928), null))
            using (SqlCeConnection connection = ConnectionFactory.Open(this, cancellationToken))
            {
                string sql = StringResolver.GetString(2715);
                using (IEnumerator<object[]> rows = RowReaderFactory.Read(CommandBuilder.Create(connection, sql, Array.Empty<KeyValuePair<string, object>>())))
                {
                    while (rows.MoveNext())
                    {
                        object[] row = rows.Current;
                        // The cache rows convert column 0 to text through a different converter
                        // than the instance documents. Both must yield the JSON string that the
                        // deserializer expects.
                        SourceTagSourceInstanceCacheDocument document = JsonConvert.DeserializeObject<SourceTagSourceInstanceCacheDocument>(
                            JsonTextReader.ToText(row[0]),
                            ConsoleStyleProvider.GetJsonSettings());
                        // This attaches the row's integer id from column 1, as with the instance
                        // documents.
                        InstanceHolder055.SetId(document, IntConverter.ToInt32(row[1]));
                        yield return document;
                    }
                }
            }
        }
    }
}
