/*
 * Holds one statistic definition inside a group and cannot be changed after construction. Json.NET
 * builds it from JSON through the marked constructor, and code builds it through one of two
 * factories. The group factory fills the key, group keys, folder list, operator and visibility,
 * and leaves the top fields null. The top factory fills the top count, top type and a single
 * folder key, and leaves the key, group keys, folder list, operator and visibility null. For
 * statistics built by the factories, the fields that are not null show which kind a statistic is.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics
{
    public class StatisticsDto
    {
        private readonly string _key;
        private readonly string _name;
        private readonly int _color;
        private readonly string _schemaName;
        private readonly string _statisticsType;
        private readonly int? _topCount;
        private readonly int? _topType;
        private readonly IReadOnlyList<StatisticsGroupKeyDto> _groupKeys;
        private readonly IReadOnlyList<string> _folderKeys;
        /// <summary>
        /// Only the top factory sets this single folder key. The group factory sets the folder list
        /// in its place.
        /// </summary>
        private readonly string _folderKey;
        private readonly string _operator;
        private readonly bool? _isVisible;

        public string Key  => _key;
        public string Name  => _name;
        public int Color  => _color;
        public string SchemaName  => _schemaName;
        public string StatisticsType  => _statisticsType;
        public int? TopCount  => _topCount;
        public int? TopType  => _topType;
        public IReadOnlyList<StatisticsGroupKeyDto> GroupKeys  => _groupKeys;
        public IReadOnlyList<string> FolderKeys  => _folderKeys;
        public string FolderKey  => _folderKey;
        public string Operator  => _operator;
        public bool? IsVisible  => _isVisible;

        /// <summary>
        /// The constructor parameters are named after the JSON properties. The @ only escapes the
        /// C# keyword, so the parameter is still named "operator". The arrays are kept as given, so
        /// a null array stays null behind the read-only list property.
        /// </summary>
        [JsonConstructor]
        public StatisticsDto(
            string key,
            string name,
            int color,
            string schemaName,
            string statisticsType,
            int? topCount,
            int? topType,
            StatisticsGroupKeyDto[] groupKeys,
            string[] folderKeys,
            string folderKey,
            string @operator,
            bool? isVisible)
        {
            _key = key;
            _name = name;
            _color = color;
            _schemaName = schemaName;
            _statisticsType = statisticsType;
            _topCount = topCount;
            _topType = topType;
            _groupKeys = groupKeys;
            _folderKeys = folderKeys;
            _folderKey = folderKey;
            _operator = @operator;
            _isVisible = isVisible;
        }

        /// <summary>
        /// Here visibility is a plain bool, so every group statistic built this way has a
        /// visibility. The top count, top type and single folder key are passed as null.
        /// </summary>
        public static StatisticsDto CreateGroupStatisticsDto(
            string key,
            string name,
            int color,
            string schemaName,
            string statisticsType,
            StatisticsGroupKeyDto[] groupKeys,
            string[] folderKeys,
            string @operator,
            bool isVisible)
        {
            return new StatisticsDto(
                key,
                name,
                color,
                schemaName,
                statisticsType,
                null,
                null,
                groupKeys,
                folderKeys,
                null,
                @operator,
                isVisible);
        }

        /// <summary>
        /// Such a statistic has no Key, no group keys, no folder list and no visibility. For
        /// example, topCount 10 is kept as given, along with topType and a single folderKey.
        /// </summary>
        public static StatisticsDto CreateTopStatisticsDto(
            string name,
            int color,
            string schemaName,
            string statisticsType,
            int topCount,
            int topType,
            string folderKey)
        {
            return new StatisticsDto(
                null,
                name,
                color,
                schemaName,
                statisticsType,
                topCount,
                topType,
                null,
                null,
                folderKey,
                null,
                null);
        }
    }
}
