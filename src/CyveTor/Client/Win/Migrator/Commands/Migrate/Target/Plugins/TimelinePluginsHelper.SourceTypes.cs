/*
 * One constant per plugin or timeline kind; a constant's name and text can differ, e.g.
 * SourceTypeMovesCalendar holds "Moves", not "MovesCalendar".
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins
{
    public static partial class TimelinePluginsHelper
    {
        // Source type names as the old timelines store them.
        public const string SourceTypeOutlookCalendar = "OutlookCalendar";

        public const string SourceTypeMovesCalendar = "Moves";

        public const string SourceTypeServerTimeline = "ServerTimeline";

        public const string SourceTypeGoogleCalendar = "GoogleCalendar";

        public const string SourceTypeExchangeCalendar = "ExchangeCalendar";

        public const string SourceTypeExchangeConversationHistoryCalls = "ExchangeConversationHistoryCalls";

        public const string SourceTypeAutoTagTimeline = "AutoTagTimeline";
    }
}
