/*
 * Text data of a calendar activity: a subject and a RecurringState int.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.OutlookCalendar
{
    public class OutlookCalendarTextData
    {
        public string Subject { get; set; }

        public int RecurringState { get; set; }
    }
}
