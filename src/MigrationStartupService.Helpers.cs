/*
 * Helpers of the migration startup service that read parts of the source database through
 * SourceDatabaseReader and map them into target DTOs, documents and change values. Reader-based
 * helpers take the reader and a cancellation token and return new arrays or objects, or null when
 * the source holds nothing of that kind. MigrationInfo carries the server map and the timeline
 * list between steps, and EntityValues relies on id maps, so folders, groups and group lists need
 * their new ids before the activities that refer to them are mapped.
 */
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

internal static class Log
{
    /// <summary>
    /// Wraps OperationScope.Begin with a null second argument; the caller disposes the returned
    /// scope to end the measured block.
    /// </summary>
    public static IDisposable Measure(string name) => OperationScope.Begin(name, null);
    /// <summary>
    /// Formats a single argument and writes the line to the trace listeners; a format that names
    /// {1} or higher throws FormatException.
    /// </summary>
    public static void Write(string format, object arg) => System.Diagnostics.Trace.WriteLine(string.Format(format, arg));
}

/// <summary>
/// A null or empty password returns the string unchanged; otherwise "Data Source=a.sdf" with "pw"
/// gives "Data Source=a.sdf;Password=pw".
/// </summary>
internal static class ConnectionStringHelper { public static string WithPassword(string connectionString, string password, object options) => string.IsNullOrEmpty(password) ? connectionString : connectionString + ";Password=" + password; }

/// <summary>
/// Only sets MigrationStatus.Completed to the outcome passed in.
/// </summary>
internal static class MigrationInProgressLockManager { public static void Release(bool completed) => MigrationStatus.Completed = completed; }

// A folder the folder queries read twice (as a timeline's '__root__' row and as itself) is kept
// once, as its first row.
internal static class SourceFolderLoader
{
    public static IEnumerable<SourceFolder> Load(SourceDatabaseReader reader, string[] folderKeys, CancellationToken cancellationToken) => Once(reader.GetFolders(folderKeys, cancellationToken));
    public static IEnumerable<SourceFolder> Load(SourceDatabaseReader reader, int[] folderIds, CancellationToken cancellationToken) => Once(reader.GetFolders(folderIds, cancellationToken));
    public static IEnumerable<SourceFolder> Load(SourceDatabaseReader reader, int timelineId, CancellationToken cancellationToken) => Once(reader.GetFolders(timelineId, cancellationToken));
    /// <summary>
    /// GroupBy keeps ids in order of first appearance and keeps the rows of each id in order, so
    /// rows with ids 3, 7, 3 give the first 3 and the 7. The grouping runs only when the result is
    /// enumerated.
    /// </summary>
    public static IEnumerable<SourceFolder> Once(IEnumerable<SourceFolder> folders) => folders.GroupBy(f => f.FolderId).Select(g => g.First());
}

/// <summary>
/// Each shortcut's TagGroups become Tags, with Notes and Key copied as they are; the whole list is
/// read into an array at once.
/// </summary>
internal static class TagShortcutReader { public static TagShortcut[] Read(SourceDatabaseReader reader, CancellationToken cancellationToken) => reader.GetTagShortcuts(cancellationToken).Select(s => new TagShortcut { Tags = s.TagGroups, Notes = s.Notes, Key = s.Key }).ToArray(); }

/// <summary>
/// The ?. makes a null from GetPinnedTags give a null result rather than an empty array.
/// </summary>
internal static class PinnedTagReader { public static PinnedTag[] Read(SourceDatabaseReader reader, CancellationToken cancellationToken) => reader.GetPinnedTags(cancellationToken)?.Select(p => new PinnedTag { Tags = p.Tags, Notes = p.Notes }).ToArray(); }

/// <summary>
/// A null from GetRecentSearches fails the type pattern and gives null; otherwise its Values go
/// into a new document.
/// </summary>
internal static class RecentSearchesMapper { public static RecentSearchesDocument Map(SourceDatabaseReader reader, MigrationInfo info, CancellationToken cancellationToken) => reader.GetRecentSearches(cancellationToken) is SourceRecentSearches searches ? new RecentSearchesDocument { Values = searches.Values } : null; }

// Reads the source servers; the first one is the primary, and its id is returned with them. Each
// server's address is kept in info for the server timelines, and its password is protected for
// the new store.
internal static class ServerSettingsFetcher
{
    public static Tuple<int, SettingsServerDto[]> Fetch(SourceDatabaseReader reader, IStringProtector protector, MigrationInfo info, CancellationToken cancellationToken)
    {
        // Read into an array once, so the servers are walked several times without rereading and
        // First() returns the same instance each time for the IsPrimary check.
        var servers = reader.GetServers(cancellationToken).ToArray();
        // With no servers, the primary id is 0 and the returned array is empty.
        var primaryId = servers.Any() ? ServerIdReader.Read(servers.First()) : 0;
        foreach (var server in servers)
        {
            // Keyed by the same id as primaryId, taken from ServerIdReader.
            info.Servers[ServerIdReader.Read(server)] = server.Url;
        }
        // A null or empty password is carried over as it is. Any other password is decoded from
        // the old cipher form by ServerPasswordReader and then protected again by protector. Only
        // the first array element gets IsPrimary true.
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

/// <summary>
/// Serializes with Json.NET default settings and then encodes as UTF-8 bytes; a null array
/// serializes to the text null.
/// </summary>
internal static class ChangeSerializer { public static byte[] Serialize(ChangeDto[] changes) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(changes)); }

// Statistics: one target group per source statistics group, holding the statistics of its
// timeline. A statistic that names a group statistics row is a group statistic with that row's
// groups as keys; any other is a top statistic.
internal static class StatisticsGroupsFactory
{
    public static StatisticsGroupDto[] Create(SourceDatabaseReader reader, CancellationToken cancellationToken)
    {
        // ToDictionary throws on a repeated TimelineId, so each source timeline id must appear
        // once.
        var schemaNames = reader.GetTimelines(cancellationToken).ToDictionary(t => t.TimelineId, t => t.TypeName);
        // Statistics and group statistics rows are read once and shared by every statistics group
        // below.
        var statistics = reader.GetStatistics(cancellationToken).ToArray();
        var groupStatisticsGroups = reader.GetGroupStatisticsGroups(cancellationToken).ToArray();
        // Each group keeps the statistics whose TimelineTagId equals its TimelineId and passes its
        // timeline's type name as the schema name. A group with no TimelineId, or with one missing
        // from schemaNames, passes null.
        return reader.GetStatisticsGroups(cancellationToken)
            .Select(g => new StatisticsGroupDto(g.Name, g.StatisticsGroupType, g.DisplayOrder, g.GraphType, g.GroupBy,
                statistics.Where(s => s.TimelineTagId == g.TimelineId)
                    .Select(s => CreateStatistics(s, g.TimelineId.HasValue && schemaNames.ContainsKey(g.TimelineId.Value) ? schemaNames[g.TimelineId.Value] : null, groupStatisticsGroups))
                    .ToArray()))
            .ToArray();
    }

    private static StatisticsDto CreateStatistics(SourceDbStatistics statistics, string schemaName, SourceDbGroupStatisticsGroup[] groupStatisticsGroups)
    {
        // No GroupId gives a top statistic with both ints set to 0 and a null last argument.
        if (!statistics.GroupId.HasValue)
        {
            return StatisticsDto.CreateTopStatisticsDto(statistics.Name, statistics.Color, schemaName, statistics.StatisticsType, 0, 0, null);
        }

        // Members are the group statistics rows whose GroupStatisticsId equals GroupId. Every
        // member gives a key of its Name and 0, but only members with a FolderId give a folder id,
        // so the arrays can differ in length: members A with folder 4 and B without give keys A
        // and B and folder ids ["4"]. The statistic's own StatisticsId, as invariant text, becomes
        // the first argument.
        var members = groupStatisticsGroups.Where(m => m.GroupStatisticsId == statistics.GroupId.Value).ToArray();
        return StatisticsDto.CreateGroupStatisticsDto(statistics.StatisticsId.ToString(CultureInfo.InvariantCulture), statistics.Name, statistics.Color, schemaName, statistics.StatisticsType,
            members.Select(m => new StatisticsGroupKeyDto(m.Name, 0)).ToArray(),
            members.Where(m => m.FolderId.HasValue).Select(m => m.FolderId.Value.ToString(CultureInfo.InvariantCulture)).ToArray(),
            null, statistics.IsVisible);
    }
}

// Timesheets: the selected source timelines become the keys of their new view timelines.
internal static class TimesheetsFactory
{
    public static Timesheet[] Create(SourceDatabaseReader reader, MigrationInfo info, CancellationToken cancellationToken)
    {
        // Each view-save part may be null, and its fields then fall back to 0, false, null or
        // default(RoundingOption); a timesheet with no RoundViewSave gets EnableRounding false and
        // RoundingPrecision 0. Selected timelines pass through TimelineKeyMapper, and any that map
        // to null are dropped.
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

// Active tags: each lookup gives null when the source holds nothing of its kind.
internal static class ActiveTagLookupFactory { public static LastActiveTagController Create(SourceDatabaseReader reader, CancellationToken cancellationToken) => reader.GetLastActiveTagController(cancellationToken) is SourceLastActiveTagController tag ? new LastActiveTagController(tag.Tags, tag.Notes) : null; }

/// <summary>
/// Same shape as the active tag lookup: a null from the reader gives null, and otherwise Tags and
/// Notes go to the constructor.
/// </summary>
internal static class StopwatchTagLookupFactory { public static LastStopwatchTag Create(SourceDatabaseReader reader, CancellationToken cancellationToken) => reader.GetLastStopwatchTag(cancellationToken) is SourceLastStopwatchTag tag ? new LastStopwatchTag(tag.Tags, tag.Notes) : null; }

/// <summary>
/// A record with a null DurationList still gives a LastTimerDurations, holding an empty list,
/// rather than null.
/// </summary>
internal static class TimerDurationsLookupFactory { public static LastTimerDurations Create(SourceDatabaseReader reader, CancellationToken cancellationToken) => reader.GetLastTimerDurations(cancellationToken) is SourceLastTimerDurations durations ? new LastTimerDurations((durations.DurationList ?? new List<SourceLastDurationKeyValuePair>()).Select(d => new LastDurationKeyValuePair(d.Key, d.Value)).ToList()) : null; }

/// <summary>
/// WorkTag and BreakTag are mapped separately, so either can be null inside a non-null
/// LastPomodoroTag.
/// </summary>
internal static class PomodoroTagLookupFactory { public static LastPomodoroTag Create(SourceDatabaseReader reader, CancellationToken cancellationToken) => reader.GetLastPomodoroTag(cancellationToken) is SourceLastPomodoroTag tag ? new LastPomodoroTag(TagNoteCombinationMapper.Map(tag.WorkTag), TagNoteCombinationMapper.Map(tag.BreakTag)) : null; }

/// <summary>
/// Null in, null out.
/// </summary>
internal static class TagNoteCombinationMapper { public static TagNoteCombination Map(SourceTagNoteCombination tag) => tag == null ? null : new TagNoteCombination(tag.Tags, tag.Notes); }

// Change values of the migrated entities, with source ids mapped to the new log ids. Folder and
// group keys of the document and computer usage timelines are source key hashes; they become the
// keys the known folders and states have in the new store.
internal static class EntityValues
{
    /// <summary>
    /// DocumentFolderKeys is asked only when path is the document schema id; when it returns null,
    /// or on any other path, the stored Key stays.
    /// </summary>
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
        // Text data values are added first and the fixed entries are set after them. The empty map
        // passed here means no ids in a group's text data get translated.
        values.AddRange(SourceEntityTextDataHelper.GetMappedValuesFromTextData(group.TextData, new Dictionary<int, int>()));
        // ?? binds tighter than ?:, so on the computer usage path Key falls back only to the
        // stored Key, and on other paths a null Key falls back to DisplayName.
        values["Key"] = path == ChangeLogSchemas.ComputerUsage.Id.Value ? ComputerUsageKeys.GetDisplayKeyFromKeyHash(group.Key) ?? group.Key : group.Key ?? group.DisplayName;
        values["Name"] = group.DisplayName;
        values["Color"] = group.Color;
        values["SkipColor"] = group.SkipColor;
        values["DeleteWhenNotUsed"] = group.DeleteWhenNotUsed;
        // A folder id absent from folderIdMap gives null, so the group loses its folder link
        // instead of throwing.
        values["FolderId"] = group.FolderId.HasValue && folderIdMap.ContainsKey(group.FolderId.Value) ? folderIdMap[group.FolderId.Value] : (int?)null;
        return values;
    }

    /// <summary>
    /// Unlike Group, this requires every group id to be in groupIdMap; the dictionary indexer
    /// throws KeyNotFoundException for one that isn't.
    /// </summary>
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
        // This check runs first so that the indexer lookups below can't throw; for example,
        // GroupId 9 missing from groupIdMap gives null.
        if ((activity.GroupId.HasValue && !groupIdMap.ContainsKey(activity.GroupId.Value)) ||
            (activity.GroupListId.HasValue && !groupListIdMap.ContainsKey(activity.GroupListId.Value)))
        {
            return null;
        }

        var values = new ChangeValues();
        values.AddRange(SourceEntityTextDataHelper.GetMappedValuesFromTextData(activity.TextData, activityIdMap));
        // A null DisplayName falls back to the user name stored under the activity's GroupId, or
        // to null when none is stored.
        values["Name"] = activity.DisplayName ?? (activity.GroupId.HasValue ? userNamesMap.GetValueOrDefault(activity.GroupId.Value) : null);
        values["StartTime"] = activity.StartTime;
        values["EndTime"] = activity.EndTime;
        values["GroupId"] = activity.GroupId.HasValue ? groupIdMap[activity.GroupId.Value] : (int?)null;
        values["GroupListId"] = activity.GroupListId.HasValue ? groupListIdMap[activity.GroupListId.Value] : (int?)null;
        return values;
    }
}
