/*
 * Converts a batch of source activities into change-log entries. It first loads from SourceReader
 * the group lists, groups and folders that the caller's id maps do not already cover, then walks
 * the activities in order and emits an activity change after its group and group list have been
 * handled. Each migrated source id is recorded in the shared id maps against the new LogId, so
 * later lookups treat it as already done. Sequence and globalIdSequence pass by ref through the
 * helpers, so each new change takes the next sequence value and a global id one higher than the
 * last.
 */
using Oblatix.ManicTime.Shared.StartupServices;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using Shared.Storage.Databases;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Threading;
using System;
using Shared.Storage.Timelines.ChangeLogs;
using Oblatix.ManicTime.Shared.Helpers;
using Shared.Storage;
using System.Linq;

internal partial class MigrationStartupService : IStartupService
{
    private Change[] BuildChanges(string path, ChangeLogSchema sourceChangeLogSchema, SourceActivity[] activities,
        Dictionary<int, int> folderIdMap, Dictionary<int, int> groupIdMap, Dictionary<int, int> groupListIdMap,
        Dictionary<int, string> userNamesMap, Dictionary<string, int> groupKeyMap,
        Dictionary<string, int> groupListKeyMap, Dictionary<int, int> activityIdMap, RandomSequence sequence, int globalIdSequence,
        CancellationToken token)
    {
        token.ThrowIfCancellationRequested();

        // Only group lists not yet mapped are fetched, so a list migrated in an earlier batch is
        // never read again.
        var groupListIds = activities.Where(x => x.GroupListId.HasValue)
            .Select(x => x.GroupListId.Value)
            .Distinct()
            .Where(x => groupListIdMap.ContainsKey(x) == false)
            .ToArray();

        var groupLists = new Dictionary<int, SourceGroupList>();

        if (groupListIds.Any()) {
            // Results are keyed by GroupListId. An id the reader does not return stays absent,
            // which later makes TryMigrateItem return false for it.
            SourceReader.GetGroupLists(groupListIds, token).Each(x => groupLists[x.GroupListId] = x);

            // Missing ids are only logged. Activities that reference them are dropped in the loop
            // below instead of failing the batch.
            var missingGroupListIds = groupListIds.Where(x => groupLists.ContainsKey(x) == false).ToArray();

            if (missingGroupListIds.Any()) {
                Console.WriteLine(
                    $"Failed to fetch GroupIds for folderIds '{string.Join(", ", missingGroupListIds)}'");
            }
        }

        token.ThrowIfCancellationRequested();

        // Member groups of the fetched group lists are included, so TryMigrateItem can find them
        // in groups when it migrates each list's members.
        var groupIds = activities.Where(x => x.GroupId.HasValue)
            .Select(x => x.GroupId.Value)
            .Concat(groupLists.Values.SelectMany(x => x.GroupIds))
            .Distinct()
            .Where(x => groupIdMap.ContainsKey(x) == false)
            .ToArray();

        var groups = new Dictionary<int, SourceGroup>();

        if (groupIds.Any()) {
            SourceReader.GetGroups(groupIds, token).Each(x => groups[x.GroupId] = x);

            var missingGroupIds = groupIds.Where(x => groups.ContainsKey(x) == false).ToArray();

            if (missingGroupIds.Any()) {
                Console.WriteLine(
                    $"Failed to fetch UserIds for groupIds '{string.Join(", ", missingGroupIds)}'");
            }
        }

        token.ThrowIfCancellationRequested();

        // Folder ids come only from groups fetched in this call. Groups that were already mapped
        // add no folders.
        var folderIds = groups.Values.Where(x => x.FolderId.HasValue)
            .Select(x => x.FolderId.Value)
            .Distinct()
            .Where(x => folderIdMap.ContainsKey(x) == false)
            .ToArray();

        var folders = new Dictionary<int, SourceFolder>();

        if (folderIds.Any()) {
            SourceFolderLoader.Load(SourceReader, folderIds, token).Each(x => folders[x.FolderId] = x);

            var missingFolderIds = folderIds.Where(x => folders.ContainsKey(x) == false).ToArray();

            if (missingFolderIds.Any()) {
                Console.WriteLine(
                    $"Failed to fetch ProjectIds for groupIds '{string.Join(", ", missingFolderIds)}'");
            }
        }

        var changes = new List<Change>();

        // Per activity, the group is handled first, then the group list, then the activity itself.
        // That way groupIdMap and groupListIdMap already hold the new ids when
        // EntityValues.Activity reads them.
        foreach (var activity in activities) {
            if (activity.GroupId.HasValue &&
                TryMigrateGroup(path,
                    sourceChangeLogSchema,
                    activity.GroupId.Value,
                    folderIdMap,
                    groupIdMap,
                    userNamesMap,
                    groups,
                    folders,
                    changes,
                    groupKeyMap,
                    ref sequence,
                    ref globalIdSequence) == false) {
                continue;
            }

            if (activity.GroupListId.HasValue &&
                TryMigrateItem(path,
                    sourceChangeLogSchema,
                    activity.GroupListId.Value,
                    folderIdMap,
                    groupIdMap,
                    groupListIdMap,
                    userNamesMap,
                    groupLists,
                    groups,
                    folders,
                    changes,
                    groupKeyMap,
                    groupListKeyMap,
                    ref sequence,
                    ref globalIdSequence) == false) {
                continue;
            }

            // A null result drops the activity without advancing sequence or globalIdSequence.
            var values = EntityValues.Activity(path,
                activity,
                userNamesMap,
                groupIdMap,
                groupListIdMap,
                activityIdMap);

            if (values == null) {
                continue;
            }

            sequence = sequence.Next();

            var change = Change.Create(sequence,
                EntityTypes.Activity,
                ++globalIdSequence,
                values);

            changes.Add(change);

            // The source-to-new activity id mapping is kept only for the Application schema. Add
            // throws if the same ActivityId appears twice.
            if (sourceChangeLogSchema.Id.Value == ChangeLogSchemas.Application.Id.Value) {
                activityIdMap.Add(activity.ActivityId, change.LogId);
            }
        }

        return changes.ToArray();
    }

    /// <summary>
    /// Returns true when the group list is migrated now, or when it is absent from groupLists but
    /// already mapped. Removing a migrated list from groupLists makes repeat calls take that early
    /// path. For example, two activities with GroupListId 7: the first call emits a change and maps
    /// 7, and the second finds 7 only in groupListIdMap and returns true.
    /// </summary>
    private bool TryMigrateItem(
        string path,
        ChangeLogSchema sourceChangeLogSchema,
        int id,
        Dictionary<int, int> folderIdMap,
        Dictionary<int, int> groupIdMap,
        Dictionary<int, int> groupListIdMap,
        Dictionary<int, string> userNamesMap,
        Dictionary<int, SourceGroupList> groupLists,
        Dictionary<int, SourceGroup> groups,
        Dictionary<int, SourceFolder> folders,
        List<Change> changes,
        Dictionary<string, int> groupKeyMap,
        Dictionary<string, int> groupListKeyMap,
        ref RandomSequence sequence,
        ref int globalIdSequence)
    {
        if (groupLists.TryGetValue(id,
                out var groupList) == false) {
            return groupListIdMap.ContainsKey(id);
        }

        // Every member group must migrate first, because EntityValues.GroupList reads their new
        // ids from groupIdMap. One failure returns false with no change emitted for the list.
        foreach (var groupId in groupList.GroupIds) {
            if (TryMigrateGroup(path,
                    sourceChangeLogSchema,
                    groupId,
                    folderIdMap,
                    groupIdMap,
                    userNamesMap,
                    groups,
                    folders,
                    changes,
                    groupKeyMap,
                    ref sequence,
                    ref globalIdSequence) == false) {
                return false;
            }
        }

        var values = EntityValues.GroupList(groupList, groupIdMap);

        // The key joins the list's key-column int array with commas, e.g. [3, 5] becomes "3,5".
        // Lists with equal keys count as the same entity.
        var key = string.Join(",",
            values.GetValue<int[]>(sourceChangeLogSchema.Entities[EntityTypes.GroupList].GetKeyColumnName()));

        // On a key match, the source list is mapped to the existing LogId. No change is emitted
        // and the sequence does not advance.
        if (groupListKeyMap.ContainsKey(key)) {
            var existingId = groupListKeyMap[key];

            groupLists.Remove(groupList.GroupListId);
            groupListIdMap.Add(groupList.GroupListId, existingId);

            return true;
        }

        sequence = sequence.Next();

        var change = Change.Create(sequence,
            EntityTypes.GroupList,
            ++globalIdSequence,
            values);

        changes.Add(change);
        groupListKeyMap.Add(key, change.LogId);
        groupLists.Remove(groupList.GroupListId);
        groupListIdMap.Add(groupList.GroupListId, change.LogId);

        return true;
    }

    /// <summary>
    /// Follows the same pattern as TryMigrateItem. A folder is emitted once, then removed from
    /// folders and mapped, and later calls succeed through folderIdMap.
    /// </summary>
    private static bool TryMigrateFolder(
        string path,
        int id,
        Dictionary<int, int> folderIdMap,
        Dictionary<int, SourceFolder> folders,
        List<Change> changes,
        ref RandomSequence sequence,
        ref int globalIdSequence)
    {
        if (folders.TryGetValue(id,
                out var folder) == false) {
            return folderIdMap.ContainsKey(id);
        }

        sequence = sequence.Next();

        var change = Change.Create(sequence,
            EntityTypes.Folder,
            ++globalIdSequence,
            EntityValues.Folder(path, folder));

        changes.Add(change);
        folders.Remove(folder.FolderId);
        folderIdMap.Add(folder.FolderId, change.LogId);

        return true;
    }

    /// <summary>
    /// Returns null when the change's entity type has no key column. Otherwise it pairs the
    /// change's LogId with the value it holds in that column.
    /// </summary>
    public static EntityKeyItem CreateEntityKey(Change change, ChangeLogSchema schema)
    {
        var name = schema.Entities[change.LogType].GetKeyColumnName();

        if (name == null) {
            return null;
        }

        return EntityKeyItem.Create(change.LogType, change.LogId, name, change.GetValue(name));
    }

    private static string ToDisplayString(object value)
    {
        // Formats the value as an integer padded to at least two digits: 5 gives "05", while 123
        // stays "123".
        return Convert.ToInt32(value).ToString("D2");
    }
}
