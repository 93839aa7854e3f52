/*
 * A source record of named durations; TimerDurationsLookupFactory turns a null DurationList into
 * an empty list when it maps this record.
 */
using System;
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag
{
    public class SourceLastDurationKeyValuePair
    {
        public string Key { get; set; }

        public TimeSpan Value { get; set; }
    }

    public class SourceLastTimerDurations
    {
        public List<SourceLastDurationKeyValuePair> DurationList { get; set; }
    }
}
