/*
 * Saves a time sheet's rounding settings. RoundingOption comes from the shared time-sheet
 * namespace, and NeverRoundToZero is a flag separate from EnableRounding.
 */
using Oblatix.ManicTime.Shared.TimeSheet;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    public class SourceRoundViewSave
    {
        public bool EnableRounding { get; set; }

        public int RoundingPrecision { get; set; }

        public RoundingOption RoundingOption { get; set; }

        public bool NeverRoundToZero { get; set; }
    }
}
