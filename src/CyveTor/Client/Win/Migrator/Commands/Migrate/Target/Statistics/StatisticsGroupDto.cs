/*
 * Holds a statistics group together with its storage metadata: an id, a timestamp and an update
 * time. None of these values can be changed after construction. The JSON constructor sets every
 * field. The shorter constructor leaves the id at 0, so StatisticsDatabase.SaveAsync creates the
 * group. Update returns a copy with new content and the old metadata. SetMetadata returns a copy
 * with new metadata and the old content.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics
{
    public class StatisticsGroupDto
    {
        private readonly int _statisticsGroupId;
        private readonly string _name;
        private readonly int _displayOrder;
        private readonly int _statisticsGroupType;
        private readonly int? _chartType;
        private readonly int? _groupBy;
        private readonly string _timestamp;
        private readonly DateTime _updatedUtcTime;
        private readonly IReadOnlyList<StatisticsDto> _statistics;

        public int StatisticsGroupId => _statisticsGroupId;
        public string Name => _name;
        public int DisplayOrder => _displayOrder;
        public int StatisticsGroupType => _statisticsGroupType;
        public int? ChartType => _chartType;
        public int? GroupBy => _groupBy;
        public string Timestamp => _timestamp;
        public DateTime UpdatedUtcTime => _updatedUtcTime;
        public IReadOnlyList<StatisticsDto> Statistics => _statistics;

        /// <summary>
        /// Here statisticsGroupType comes before displayOrder, which is not the field order. Update
        /// and SetMetadata pass their arguments by position in this order, so reordering these
        /// parameters would swap those values.
        /// </summary>
        [JsonConstructor]
        public StatisticsGroupDto(
            int statisticsGroupId,
            string name,
            int statisticsGroupType,
            int displayOrder,
            int? chartType,
            int? groupBy,
            string timestamp,
            DateTime updatedUtcTime,
            IReadOnlyList<StatisticsDto> statistics)
        {
            _statisticsGroupId = statisticsGroupId;
            _name = name;
            _statisticsGroupType = statisticsGroupType;
            _displayOrder = displayOrder;
            _chartType = chartType;
            _groupBy = groupBy;
            _timestamp = timestamp;
            _updatedUtcTime = updatedUtcTime;
            _statistics = statistics;
        }

        /// <summary>
        /// For a new group, the id stays 0, the timestamp stays null and UpdatedUtcTime stays
        /// DateTime.MinValue.
        /// </summary>
        public StatisticsGroupDto(
            string name,
            int statisticsGroupType,
            int displayOrder,
            int? chartType,
            int? groupBy,
            IReadOnlyList<StatisticsDto> statistics)
        {
            _name = name;
            _displayOrder = displayOrder;
            _chartType = chartType;
            _groupBy = groupBy;
            _statisticsGroupType = statisticsGroupType;
            _statistics = statistics;
        }

        /// <summary>
        /// The id, timestamp and update time are kept, so a stored group with id 7 still saves
        /// through UpdateAsync.
        /// </summary>
        public StatisticsGroupDto Update(
            string name,
            int statisticsGroupType,
            int displayOrder,
            int? chartType,
            int? groupBy,
            IReadOnlyList<StatisticsDto> statistics)
        {
            return new StatisticsGroupDto(
                StatisticsGroupId,
                name,
                statisticsGroupType,
                displayOrder,
                chartType,
                groupBy,
                Timestamp,
                UpdatedUtcTime,
                statistics);
        }

        /// <summary>
        /// The metadata mapping in StatisticsDatabase calls this method. It passes the store's
        /// revision as the timestamp and the last-modified time as the update time.
        /// </summary>
        public StatisticsGroupDto SetMetadata(
            int statisticsGroupId,
            string timestamp,
            DateTime updatedUtcTime)
        {
            return new StatisticsGroupDto(
                statisticsGroupId,
                Name,
                StatisticsGroupType,
                DisplayOrder,
                ChartType,
                GroupBy,
                timestamp,
                updatedUtcTime,
                Statistics);
        }
    }
}
