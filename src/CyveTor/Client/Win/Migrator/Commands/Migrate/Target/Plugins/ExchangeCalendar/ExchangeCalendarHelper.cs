/*
 * Converts the JSON text of an Exchange calendar timeline into target properties. After
 * deserialization, hold state, attendees and recurring state go through PropertyConverter, while
 * the subject is copied unchanged. The method has no false path, so a malformed text shows up only
 * as an exception from JsonConvert.
 */
using System.Collections.Generic;

using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeCalendar.Dto;

using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeCalendar
{
    public static class ExchangeCalendarHelper
    {
        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
        {
            var exchangeCalendarTextData = JsonConvert.DeserializeObject<ExchangeCalendarTextData>(textData);

            properties = new Dictionary<string, object>
                             {
                                 { "HoldState", PropertyConverter.MigrateHoldState(exchangeCalendarTextData.HoldState) },
                                 { "Subject", exchangeCalendarTextData.Subject },
                                 { "Attendees", PropertyConverter.MigrateExchangeAttendees(exchangeCalendarTextData.Attendees) },
                                 { "RecurringState", PropertyConverter.MigrateRecurringState(exchangeCalendarTextData.RecurringState) }
                             };

            // Success is unconditional; the result depends only on reaching this line.
            return true;
        }
    }
}
