/*
 * Saves a time sheet's column choices: two display flags and the column types as an int array.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    public class SourceColumnsViewSave
    {
        public bool IncludeComments { get; set; }

        public bool HideZeroResultColumns { get; set; }

        public int[] ColumnTypes { get; set; }
    }
}
