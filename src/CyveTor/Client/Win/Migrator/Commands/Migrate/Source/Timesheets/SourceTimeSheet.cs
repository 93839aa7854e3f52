/*
 * Bundles one saved time sheet: nested date-range, column, timeline-selection and rounding view
 * saves, a TotalType from the shared time-sheet namespace, a filter string and names. Each nested
 * object is null until a reader assigns it.
 */
using Oblatix.ManicTime.Shared.TimeSheet;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    public class SourceTimeSheet
    {
        public SourceDateRangeViewSave DateRangeViewSave { get; set; }

        public TotalType TotalByViewSave { get; set; }

        public SourceColumnsViewSave ColumnsViewSave { get; set; }

        public SourceTimelineSelectViewSave TimelineSelectViewSave { get; set; }

        public SourceRoundViewSave RoundViewSave { get; set; }

        public string Filter { get; set; }

        public bool UseTimeFormat { get; set; }

        public string Name { get; set; }

        public string NameTranslationKey { get; set; }
    }
}
