/*
 * Reads a Google calendar timeline's JSON text and yields both a view-timeline key and target
 * properties. The key is the deserialized SourceAddress, which replaces whatever key the caller
 * held, and the properties hold the converted recurring state and the URL; the method always
 * returns true.
 */
using System.Collections.Generic;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.GoogleCalendar;
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.GoogleCalendar
{
    public static class GoogleCalendarHelper
    {
        public static bool MigrateTargetValues(string textData, out string viewTimelineKey, out Dictionary<string, object> properties)
        {
            var googleCalendarTextData = JsonConvert.DeserializeObject<GoogleCalendarTextData>(textData);

            viewTimelineKey = googleCalendarTextData.SourceAddress;

            properties = new Dictionary<string, object>
                             {
                                 { "RecurringState", PropertyConverter.MigrateRecurringState(googleCalendarTextData.RecurringState) },
                                 { "Url", googleCalendarTextData.Url }
                             };

            return true;
        }
    }
}
