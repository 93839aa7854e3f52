/*
 * Fields of a calendar activity's text data; HoldState and RecurringState stay plain ints, with no
 * meaning given to them here.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeCalendar.Dto
{
    public class ExchangeCalendarTextData
    {
        public int HoldState { get; set; }

        public string Subject { get; set; }

        public string[] Attendees { get; set; }

        public int RecurringState { get; set; }
    }
}
