/*
 * Pairs a group key with a report group type, and neither can be changed after construction.
 * StatisticsDto lists these as its GroupKeys.
 */
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics
{
    public class StatisticsGroupKeyDto
    {
        private readonly string _key;
        private readonly int _reportGroupType;

        public string Key => _key;
        public int ReportGroupType => _reportGroupType;

        public StatisticsGroupKeyDto(
            string key,
            int reportGroupType)
        {
            _key = key;
            _reportGroupType = reportGroupType;
        }
    }
}
