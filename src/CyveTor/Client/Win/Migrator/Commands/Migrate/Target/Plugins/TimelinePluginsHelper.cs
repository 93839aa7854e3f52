/*
 * Dispatches one source timeline to the helper for its source type and collects the target key,
 * source address, schema name and properties. The out values are first set from the inputs: the
 * passed key, the source address, the source's TypeName as schema name, and null properties. Each
 * case then overwrites only the values its helper produces. A source type that matches no case
 * keeps those starting values and still returns true.
 */
using System.Collections.Generic;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.AutoTagTimeline;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeCalendar;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeConversationHistoryCalls;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.GoogleCalendar;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.Moves;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.OutlookCalendar;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ServerTimeline;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.SkypeCalls;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins
{
    public static partial class TimelinePluginsHelper
    {
        public static bool MigrateTargetValues(SourceTimeline sourceTimeline, string timelineKey, MigrationInfo migrationInfo, out string viewTimelineKey, out string sourceAddress, out string schemaName, out Dictionary<string, object> properties)
        {
            // Starts as true so that a source type with no helper counts as migrated rather than
            // rejected.
            var isTargetTimelineSet = true;

            viewTimelineKey = timelineKey;

            sourceAddress = sourceTimeline.SourceAddress;

            var sourceType = sourceTimeline.SourceTypeName;

            // Only the SkypeCalls case replaces this default.
            schemaName = sourceTimeline.TypeName;

            // The properties stay null for server timelines, Skype calls and unmatched types,
            // because none of those paths produce a dictionary.
            properties = null;

            switch (sourceType)
            {
                case SourceTypeOutlookCalendar:
                    isTargetTimelineSet = OutlookCalendarHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);
                    break;

                case SourceTypeMovesCalendar:
                    isTargetTimelineSet = MovesHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);
                    break;

                case SourceTypeServerTimeline:
                    // Unlike the other helpers called here, this one can return false. It also
                    // replaces viewTimelineKey, which is null if it fails before the address has
                    // been split into three valid parts.
                    isTargetTimelineSet = ServerTimelineHelper.MigrateTargetValues(sourceTimeline, out viewTimelineKey, out sourceAddress, migrationInfo);
                    break;

                case SourceTypeGoogleCalendar:
                    // The passed timelineKey is discarded here in favour of the source address
                    // read from the JSON text.
                    isTargetTimelineSet = GoogleCalendarHelper.MigrateTargetValues(sourceTimeline.TextData, out viewTimelineKey, out properties);
                    break;

                case "SkypeCalls":
                    isTargetTimelineSet = SkypeCallsHelper.MigrateTargetValues(out schemaName);
                    break;

                case SourceTypeExchangeCalendar:
                    isTargetTimelineSet = ExchangeCalendarHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);
                    break;

                case SourceTypeExchangeConversationHistoryCalls:
                    isTargetTimelineSet = ExchangeConversationHistoryCallsHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);
                    break;

                case SourceTypeAutoTagTimeline:
                    isTargetTimelineSet = AutoTagTimelineHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);
                    break;

                default:
                    break;
            }

            return isTargetTimelineSet;
        }
    }
}
