/*
 * Lists the timelines a time sheet selects, as strings.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    public class SourceTimelineSelectViewSave
    {
        public string[] SelectedTimelines { get; set; }
    }
}
