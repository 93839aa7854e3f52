/*
 * Text data of a calendar activity: its source address, a RecurringState int and a link.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.GoogleCalendar
{
    public class GoogleCalendarTextData
    {
        public string SourceAddress { get; set; }

        public int RecurringState { get; set; }

        public string Url { get; set; }
    }
}
