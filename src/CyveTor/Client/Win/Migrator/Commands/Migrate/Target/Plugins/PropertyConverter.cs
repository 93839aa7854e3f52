namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins
{
    /// <summary>
    /// Converts plugin values of the old timelines into the form of the new timeline properties:
    /// numeric states become their names, text values are kept as stored.
    /// </summary>
    public static class PropertyConverter
    {
        public enum HoldState
        {
            Free,
            Tentative,
            Busy,
            OutOfOffice,
            WorkingElsewhere,
            NoData
        }

        public enum RecurringState
        {
            NotRecurring,
            Master,
            Occurrence,
            Exception
        }

        public static string MigrateHoldState(int holdState)
        {
            return ((HoldState)holdState).ToString();
        }

        public static string MigrateRecurringState(int recurringState)
        {
            return ((RecurringState)recurringState).ToString();
        }

        public static string[] MigrateExchangeAttendees(string[] attendees)
        {
            return attendees ?? new string[0];
        }

        public static string MigrateActivity(string activity)
        {
            return activity;
        }

        public static string MigratePlatform(string platform)
        {
            return platform;
        }
    }
}
