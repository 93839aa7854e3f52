/*
 * Maps an Outlook calendar timeline's JSON text to target properties: the subject is copied
 * unchanged and the recurring state is converted by PropertyConverter. The method always reports
 * success.
 */
using System.Collections.Generic;

using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.OutlookCalendar;

using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.OutlookCalendar
{
    public static class OutlookCalendarHelper
    {
        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
        {
            var outlookCalendarTextData = JsonConvert.DeserializeObject<OutlookCalendarTextData>(textData);

            properties = new Dictionary<string, object>
                             {
                                 { "Subject", outlookCalendarTextData.Subject },
                                 { "RecurringState", PropertyConverter.MigrateRecurringState(outlookCalendarTextData.RecurringState) }
                             };

            return true;
        }
    }
}
