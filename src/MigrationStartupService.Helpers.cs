using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.RecentSearch;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.PinnedTags;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Server.Dtos;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagShortcuts;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using CyveTor.Client.Win.Migrator.Infrastructure.ConsoleWriting;
using Newtonsoft.Json;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.Helpers;
using Oblatix.ManicTime.Shared.TimeSheet;
using Shared.Storage.Timesheets;
using Oblatix.ManicTime.Shared.Storage.Helpers;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Sqlite;
using Oblatix.ManicTime.Shared.AppSettings;
using Shared.Storage.Serialization.Dtos;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;
using Shared.Storage.Timelines.ChangeLogs.Schema;

// One-method helpers of MigrationStartupService.

internal static class ScopeFactory
{
    public static IDisposable Create(string name, object data) => OperationScope.Begin(name, data);
    public static IDisposable Begin(string name, object data) => OperationScope.Begin(name, data);
    public static IDisposable Start(string name, object data) => OperationScope.Begin(name, data);
    public static IDisposable dug(string name, object data) => OperationScope.Begin(name, data);
}

internal static class Log
{
    public static IDisposable Measure(string name) => OperationScope.Begin(name, null);
    public static void Write(string format, object arg) => System.Diagnostics.Trace.WriteLine(string.Format(format, arg));
}

internal static class ResourceReleaser { public static void dqc(IDisposable disposable) => disposable.Dispose(); }

internal static class InfoEntryFactory { public static ConsoleEntry Create(string message) => new ConsoleEntry.Info(message); }

internal static class ExceptionFactory { public static Exception Create(string message) => new InvalidOperationException(message); }

internal static class MigrationOptionsFactory { public static SourceDatabaseReader dsw(string path, string password) => new SourceDatabaseReader(path, password); }

internal static class SourceKeyProvider { public static string dss(MigrateConfiguration configuration) => configuration.SourceDatabasePath; }

internal static class PasswordProvider { public static string dsu(MigrateConfiguration configuration) => configuration.DatabasePassword; }

internal static class SettingsValueWriter { public static string dvq(string connectionString, string password, object options) => string.IsNullOrEmpty(password) ? connectionString : connectionString + ";Password=" + password; }

internal static class SqlDatabaseFactory { public static ISqlDatabase dvs(SqliteSqlDatabaseProvider provider, string connectionString) => provider.Create(connectionString); }

internal static class GlobalAppSettingsSnapshotExtensions { public static T Get<T>(IGlobalAppSettingsSnapshot snapshot, string key) => (T)snapshot[key]; }

internal static class DynamicSettingsUpdater
{
    public static DynamicSettings Set(DynamicSettings settings, string key, object value) => settings.With(key, value);
    public static DynamicSettings dig(DynamicSettings settings, string key, object value) => settings.With(key, value);
}

internal static class MigrationInfoReader { public static MigrationInfo Read() => new MigrationInfo(); }

internal static class MigrationInProgressLockManager { public static void Release(bool completed) => MigrationStatus.Completed = completed; }

internal static class SourceRecordReader { public static int? ReadValue(SourceDatabaseReader reader, string name, CancellationToken cancellationToken) => reader.GetSequenceValue(name, cancellationToken); }

// A folder the folder queries read twice (as a timeline's '__root__' row and as itself) is kept
// once, as its first row.
internal static class SourceFolderLoader
{
    public static IEnumerable<SourceFolder> Load(SourceDatabaseReader reader, string[] folderKeys, CancellationToken cancellationToken) => Once(reader.GetFolders(folderKeys, cancellationToken));
    public static IEnumerable<SourceFolder> Once(IEnumerable<SourceFolder> folders) => folders.GroupBy(f => f.FolderId).Select(g => g.First());
}

internal static class SourceGroupLoader { public static IEnumerable<SourceGroup> Load(SourceDatabaseReader reader, string[] groupKeys, CancellationToken cancellationToken) => reader.GetGroups(groupKeys, cancellationToken); }

internal static class SourceFolderLoaderByIds { public static IEnumerable<SourceFolder> Load(SourceDatabaseReader reader, int[] folderIds, CancellationToken cancellationToken) => SourceFolderLoader.Once(reader.GetFolders(folderIds, cancellationToken)); }

internal static class FolderLoader { public static IEnumerable<SourceFolder> Load(SourceDatabaseReader reader, int timelineId, CancellationToken cancellationToken) => SourceFolderLoader.Once(reader.GetFolders(timelineId, cancellationToken)); }

internal static class TagShortcutReader { public static TagShortcut[] dvu(SourceDatabaseReader reader, CancellationToken cancellationToken) => reader.GetTagShortcuts(cancellationToken).Select(s => new TagShortcut { Tags = s.TagGroups, Notes = s.Notes, Key = s.Key }).ToArray(); }

internal static class PinnedTagReader { public static PinnedTag[] dvw(SourceDatabaseReader reader, CancellationToken cancellationToken) => reader.GetPinnedTags(cancellationToken)?.Select(p => new PinnedTag { Tags = p.Tags, Notes = p.Notes }).ToArray(); }

internal static class RecentSearchesMapper { public static RecentSearchesDocument Map(SourceDatabaseReader reader, MigrationInfo info, CancellationToken cancellationToken) => reader.GetRecentSearches(cancellationToken) is SourceRecentSearches searches ? new RecentSearchesDocument { Values = searches.Values } : null; }

// Reads the source servers; the first one is the primary, and its id is returned with them. Each
// server's address is kept in info for the server timelines, and its password is protected for
// the new store.
internal static class ServerSettingsFetcher
{
    public static Tuple<int, SettingsServerDto[]> Fetch(SourceDatabaseReader reader, AuxiliaryDependencyType protector, MigrationInfo info, CancellationToken cancellationToken)
    {
        var servers = reader.GetServers(cancellationToken).ToArray();
        var primaryId = servers.Any() ? ServerIdReader.Read(servers.First()) : 0;
        foreach (var server in servers)
        {
            info.Servers[ServerIdReader.Read(server)] = server.Url;
        }
        return Tuple.Create(primaryId, servers.Select(s => new SettingsServerDto
        {
            Url = s.Url,
            Username = s.Username,
            Password = string.IsNullOrEmpty(s.Password) ? s.Password : protector.Protect(ServerPasswordReader.Read(s.Password)),
            SyncTagsFromServer = s.SyncTagsFromServer,
            IsPrimary = s == servers.First()
        }).ToArray());
    }
}

// The servers table numbers its rows in SettingsId.
internal static class ServerIdReader { public static int Read(SourceServer server) => server.SettingsId ?? server.ServerId; }

// The old store kept server passwords as its cipher text (of the base64 of the password).
internal static class ServerPasswordReader { public static string Read(string password) => Encoding.UTF8.GetString(Convert.FromBase64String(TripleDesStringCipher.Decrypt(password))); }

internal static class ServerSettingsStore { public static void Save(MigrationInfo info, int lastId) => info.ServerId = lastId; }

internal static class FolderIdResolver { public static int GetId(SourceFolder folder) => folder.FolderId; }

internal static class GroupIdResolver { public static int GetId(SourceGroup group) => group.GroupId; }

internal static class FolderKeyResolver { public static string Resolve(string key) => key.GetSourceDocumentFolderKeyHash(); }

internal static class UsageKeyResolver { public static string Resolve(string key) => key.GetSourceComputerUsageKeyHash(); }

internal static class SchemaMatcher
{
    public static bool Matches(string first, string second) => first == second;
    public static bool dws<T>(T first, T second) => Equals(first, second);
}

internal static class SchemaIdMapper
{
    public static ChangeLogSchemaId Map(ChangeLogSchema schema) => schema.Id;
    public static ChangeLogSchemaId dwo(ChangeLogSchema schema) => schema.Id;
}

internal static class SchemaFlagMapper
{
    public static string Map(ChangeLogSchemaId id) => id.Value;
    public static string dwq(ChangeLogSchemaId id) => id.Value;
}

internal static class ChangeEntityResolver { public static string ebu(Change change) => change.LogType; }

internal static class ActivityFilter { public static bool edw(string type, string excluded) => type != excluded; }

internal static class ConnectionSource { public static ChangeLogSchema ejs(Timeline timeline) => timeline.Schema; }

internal static class EntityKeyFactory { public static EntityKeyItem eju(Change change, ChangeLogSchema schema) => MigrationStartupService.CreateEntityKey(change, schema); }

internal static class EntityKeyAppender { public static void ejw(List<EntityKeyItem> keys, EntityKeyItem key) => keys.Add(key); }

internal static class ChangeQueueDrainer { public static void ejq(ConcurrentQueue<Change> queue, Change change) => queue.Enqueue(change); }

internal static class ChangeBatchWriter { public static Task<Tuple<int, int>> ekc(MigrationStartupService owner, IDatabaseTransaction transaction, IEnumerable<Change> changes, int counter, string timelineKey, string changeLogKey, bool complete, CancellationToken cancellationToken) => owner.StoreActivities(transaction, changes, counter, timelineKey, changeLogKey, complete, cancellationToken); }

internal static class SqlCacheReader { public static string ejy(SqlChangeLog changeLog) => changeLog.TimelineKey; }

internal static class SqlCacheKeyBuilder { public static ChangeLog eka(SqlChangeLog changeLog) => changeLog.ChangeLog; }

internal static class FlagMapper { public static string eik(ChangeLog changeLog) => changeLog.Key; }

internal static class ChangeIdReader { public static int ekg(Tuple<int, int> result) => result.Item1; }

internal static class ChangeSizeReader { public static int eki(Tuple<int, int> result) => result.Item2; }

internal static class ProgressReporter { public static void dqm(Action<long> report, long value) => report(value); }

internal static class IntConstants { public static int daq(int value) => value; }

internal static class EqualityHelper { public static bool dkg(string first, string second) => string.Equals(first, second); }

internal static class TimelineTagReader { public static string efo(SourceTimeline timeline) => timeline.SourceTypeName; }

internal static class TimelineAppReader { public static string ees(SourceTimeline timeline) => timeline.TypeName; }

internal static class SourceIdReader { public static int? dze(SourceActivity activity) => activity.GroupId; }

internal static class ActivityIdReader { public static int? dzc(SourceActivity activity) => activity.GroupListId; }

internal static class GroupIdLister { public static IEnumerable<int> eaa(SourceGroupList groupList) => groupList.GroupIds; }

internal static class GroupIdReader { public static int? eaw(SourceGroup group) => group.GroupId; }

internal static class NullableHelper { public static bool dwa(ref int? value) => value.HasValue; }

internal static class ValueConverter { public static int dwe(ref int? value) => value.Value; }

internal class Pair<T1, T2> : Tuple<T1, T2> { public Pair(T1 item1, T2 item2) : base(item1, item2) { } }

internal class Triple<T1, T2, T3> : Tuple<T1, T2, T3> { public Triple(T1 item1, T2 item2, T3 item3) : base(item1, item2, item3) { } }

internal static class PairFactory { public static Pair<int, Change[]> efc(int key, Change[] changes) => new Pair<int, Change[]>(key, changes); }

internal static class ChangeKeyBuilder { public static int efe(Pair<int, Change[]> pair) => pair.Item1; }

internal static class ChangeListBuilder { public static Change[] efg(Pair<int, Change[]> pair) => pair.Item2; }

internal static class ChangeHashBuilder { public static byte[] efi(ChangeDto[] changes) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(changes)); }

internal static class ChangePacker { public static Triple<int, Change[], byte[]> efk(int key, Change[] changes, byte[] content) => new Triple<int, Change[], byte[]>(key, changes, content); }

internal static class PayloadMeasurer { public static int efm(Triple<int, Change[], byte[]> triple) => triple.Item3.Length; }

// Statistics: one target group per source statistics group, holding the statistics of its
// timeline. A statistic that names a group statistics row is a group statistic with that row's
// groups as keys; any other is a top statistic.
internal static class ActiveTagTaskFactory
{
    public static StatisticsGroupDto[] Create(SourceDatabaseReader reader, CancellationToken cancellationToken)
    {
        var schemaNames = reader.GetTimelines(cancellationToken).ToDictionary(t => t.TimelineId, t => t.TypeName);
        var statistics = reader.GetStatistics(cancellationToken).ToArray();
        var groupStatisticsGroups = reader.GetGroupStatisticsGroups(cancellationToken).ToArray();
        return reader.GetStatisticsGroups(cancellationToken)
            .Select(g => new StatisticsGroupDto(g.Name, g.StatisticsGroupType, g.DisplayOrder, g.GraphType, g.GroupBy,
                statistics.Where(s => s.TimelineTagId == g.TimelineId)
                    .Select(s => CreateStatistics(s, g.TimelineId.HasValue && schemaNames.ContainsKey(g.TimelineId.Value) ? schemaNames[g.TimelineId.Value] : null, groupStatisticsGroups))
                    .ToArray()))
            .ToArray();
    }

    private static StatisticsDto CreateStatistics(SourceDbStatistics statistics, string schemaName, SourceDbGroupStatisticsGroup[] groupStatisticsGroups)
    {
        if (!statistics.GroupId.HasValue)
        {
            return StatisticsDto.CreateTopStatisticsDto(statistics.Name, statistics.Color, schemaName, statistics.StatisticsType, 0, 0, null);
        }

        var members = groupStatisticsGroups.Where(m => m.GroupStatisticsId == statistics.GroupId.Value).ToArray();
        return StatisticsDto.CreateGroupStatisticsDto(statistics.StatisticsId.ToString(CultureInfo.InvariantCulture), statistics.Name, statistics.Color, schemaName, statistics.StatisticsType,
            members.Select(m => new StatisticsGroupKeyDto(m.Name, 0)).ToArray(),
            members.Where(m => m.FolderId.HasValue).Select(m => m.FolderId.Value.ToString(CultureInfo.InvariantCulture)).ToArray(),
            null, statistics.IsVisible);
    }
}

internal static class TagEntryTaskFactory { public static Task<StatisticsGroupDto> Create(StatisticsDatabase database, StatisticsGroupDto group, CancellationToken cancellationToken) => database.SaveAsync(group, cancellationToken); }

// Timesheets: the selected source timelines become the keys of their new view timelines.
internal static class TargetStatisticsTaskFactory
{
    public static Timesheet[] Create(SourceDatabaseReader reader, MigrationInfo info, CancellationToken cancellationToken)
    {
        return reader.GetTimeSheets(cancellationToken).Select(t => new Timesheet
        {
            Name = t.Name,
            NameTranslationKey = t.NameTranslationKey,
            Filter = t.Filter,
            UseTimeFormat = t.UseTimeFormat,
            DateRangeType = t.DateRangeViewSave?.DateRangeType.ToString(),
            DateRangeFrom = t.DateRangeViewSave?.From ?? 0,
            DateRangeTo = t.DateRangeViewSave?.To ?? 0,
            TotalType = t.TotalByViewSave,
            IncludeComments = t.ColumnsViewSave?.IncludeComments ?? false,
            HideZeroResultColumns = t.ColumnsViewSave?.HideZeroResultColumns ?? false,
            ColumnTypes = t.ColumnsViewSave?.ColumnTypes,
            TimelineKeys = (t.TimelineSelectViewSave?.SelectedTimelines ?? new string[0]).Select(s => TimelineKeyMapper.Map(info, s)).Where(k => k != null).ToArray(),
            EnableRounding = t.RoundViewSave?.EnableRounding ?? false,
            RoundingPrecision = t.RoundViewSave?.RoundingPrecision ?? 0,
            RoundingOption = t.RoundViewSave?.RoundingOption ?? default(RoundingOption),
            NeverRoundToZero = t.RoundViewSave?.NeverRoundToZero ?? false
        }).ToArray();
    }
}

// A source timeline id becomes the key of its view timeline (null when it was not migrated); other values stay.
internal static class TimelineKeyMapper { public static string Map(MigrationInfo info, string timeline) => int.TryParse(timeline, out var id) ? info.Timelines.Where(t => t.Item1.TimelineId == id && t.Item3 != null).Select(t => t.Item3.TimelineKey).FirstOrDefault() : timeline; }

internal static class TargetStatisticsEntryFactory { public static Task<Timesheet> Create(TimesheetDatabase database, Timesheet timesheet, CancellationToken cancellationToken) => database.SaveTimesheetAsync(timesheet, cancellationToken); }

// Active tags: each lookup gives null when the source holds nothing of its kind.
internal static class ActiveTagLookupFactory { public static LastActiveTagController Create(SourceDatabaseReader reader, CancellationToken cancellationToken) => reader.GetLastActiveTagController(cancellationToken) is SourceLastActiveTagController tag ? new LastActiveTagController(tag.Tags, tag.Notes) : null; }

internal static class StopwatchTagLookupFactory { public static LastStopwatchTag Create(SourceDatabaseReader reader, CancellationToken cancellationToken) => reader.GetLastStopwatchTag(cancellationToken) is SourceLastStopwatchTag tag ? new LastStopwatchTag(tag.Tags, tag.Notes) : null; }

internal static class TimerDurationsLookupFactory { public static LastTimerDurations Create(SourceDatabaseReader reader, CancellationToken cancellationToken) => reader.GetLastTimerDurations(cancellationToken) is SourceLastTimerDurations durations ? new LastTimerDurations((durations.DurationList ?? new List<SourceLastDurationKeyValuePair>()).Select(d => new LastDurationKeyValuePair(d.Key, d.Value)).ToList()) : null; }

internal static class PomodoroTagLookupFactory { public static LastPomodoroTag Create(SourceDatabaseReader reader, CancellationToken cancellationToken) => reader.GetLastPomodoroTag(cancellationToken) is SourceLastPomodoroTag tag ? new LastPomodoroTag(TagNoteCombinationMapper.Map(tag.WorkTag), TagNoteCombinationMapper.Map(tag.BreakTag)) : null; }

internal static class TagNoteCombinationMapper { public static TagNoteCombination Map(SourceTagNoteCombination tag) => tag == null ? null : new TagNoteCombination(tag.Tags, tag.Notes); }

internal static class ActiveTagSaveFactory { public static Task Create(LastActiveTagDatabase database, LastActiveTagController tag, CancellationToken cancellationToken) => database.UpdateLastActiveTagControllerAsync(tag, cancellationToken); }

internal static class StopwatchTagSaveFactory { public static Task Create(LastActiveTagDatabase database, LastStopwatchTag tag, CancellationToken cancellationToken) => database.UpdateLastStopwatchTagAsync(tag, cancellationToken); }

internal static class TimerDurationsSaveFactory { public static Task Create(LastActiveTagDatabase database, LastTimerDurations durations, CancellationToken cancellationToken) => database.UpdateLastTimerDurationsAsync(durations, cancellationToken); }

internal static class PomodoroTagSaveFactory { public static Task Create(LastActiveTagDatabase database, LastPomodoroTag tag, CancellationToken cancellationToken) => database.UpdateLastPomodoroTagAsync(tag, cancellationToken); }

// Change values of the migrated entities, with source ids mapped to the new log ids. Folder and
// group keys of the document and computer usage timelines are source key hashes; they become the
// keys the known folders and states have in the new store.
internal static class EntityValues
{
    public static ChangeValues Folder(string path, SourceFolder folder)
    {
        return new ChangeValues
        {
            ["Key"] = path == ChangeLogSchemas.Document.Id.Value ? DocumentFolderKeys.GetKeyFromKeyHash(folder.Key) ?? folder.Key : folder.Key,
            ["Name"] = folder.DisplayName,
            ["Color"] = folder.Color
        };
    }

    public static ChangeValues Group(string path, SourceGroup group, Dictionary<int, int> folderIdMap)
    {
        var values = new ChangeValues();
        values.AddRange(SourceEntityTextDataHelper.GetMappedValuesFromTextData(group.TextData, new Dictionary<int, int>()));
        values["Key"] = path == ChangeLogSchemas.ComputerUsage.Id.Value ? ComputerUsageKeys.GetDisplayKeyFromKeyHash(group.Key) ?? group.Key : group.Key ?? group.DisplayName;
        values["Name"] = group.DisplayName;
        values["Color"] = group.Color;
        values["SkipColor"] = group.SkipColor;
        values["DeleteWhenNotUsed"] = group.DeleteWhenNotUsed;
        values["FolderId"] = group.FolderId.HasValue && folderIdMap.ContainsKey(group.FolderId.Value) ? folderIdMap[group.FolderId.Value] : (int?)null;
        return values;
    }

    public static ChangeValues GroupList(SourceGroupList groupList, Dictionary<int, int> groupIdMap)
    {
        return new ChangeValues
        {
            ["GroupIds"] = groupList.GroupIds.Select(id => groupIdMap[id]).ToArray(),
            ["Color"] = groupList.Color,
            ["DeleteWhenNotUsed"] = groupList.DeleteWhenNotUsed
        };
    }

    // Null when the activity's group or group list has no new id. Foreign keys in the text data
    // name other activities and are mapped through activityIdMap.
    public static ChangeValues Activity(string path, SourceActivity activity, Dictionary<int, string> userNamesMap, Dictionary<int, int> groupIdMap,
        Dictionary<int, int> groupListIdMap, Dictionary<int, int> activityIdMap)
    {
        if ((activity.GroupId.HasValue && !groupIdMap.ContainsKey(activity.GroupId.Value)) ||
            (activity.GroupListId.HasValue && !groupListIdMap.ContainsKey(activity.GroupListId.Value)))
        {
            return null;
        }

        var values = new ChangeValues();
        values.AddRange(SourceEntityTextDataHelper.GetMappedValuesFromTextData(activity.TextData, activityIdMap));
        values["Name"] = activity.DisplayName ?? (activity.GroupId.HasValue ? userNamesMap.GetValueOrDefault(activity.GroupId.Value) : null);
        values["StartTime"] = activity.StartTime;
        values["EndTime"] = activity.EndTime;
        values["GroupId"] = activity.GroupId.HasValue ? groupIdMap[activity.GroupId.Value] : (int?)null;
        values["GroupListId"] = activity.GroupListId.HasValue ? groupListIdMap[activity.GroupListId.Value] : (int?)null;
        return values;
    }
}
