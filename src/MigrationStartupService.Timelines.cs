using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Server.Dtos;
using Oblatix.ManicTime.Shared.Helpers;
using Oblatix.ManicTime.Shared.StartupServices;
using Shared.Storage;
using Shared.Storage.Databases;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;
using Shared.Storage.Timelines.ChangeLogs.Schema;

internal partial class MigrationStartupService : IStartupService
{
    /// <summary>
    /// Activities are read, and changes are stored, in batches of this size.
    /// </summary>
    private const int BatchSize = 1000;

    /// <summary>
    /// Migrates the contents of every timeline read before, each in its own transaction. Activity
    /// ids of earlier timelines stay mapped for the later ones.
    /// </summary>
    private async Task MigrateTimelines(MigrationInfo info, CancellationToken cancellationToken)
    {
        var activityIdMap = new Dictionary<int, int>();
        var stepsEstimates = info.Timelines.Select(t => (SourceReader.CountActivities(t.Item1.TimelineId, cancellationToken) + BatchSize - 1) / BatchSize).ToArray();
        var stepsTotal = stepsEstimates.Sum();
        for (var index = 0; index < info.Timelines.Length; index++)
        {
            using (var transaction = await sqlDatabase.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
            {
                var result = await TryMigrateTimeline(info.Timelines[index].Item2, info.Timelines[index].Item1, activityIdMap, transaction, stepsEstimates[index], stepsTotal, cancellationToken).ConfigureAwait(false);
                if (result != null)
                {
                    await changeLogEntityKeyIndexDatabase.AddKeysAsync(transaction, result.Item1.Key, result.Item2, cancellationToken).ConfigureAwait(false);
                }
                transaction.Commit();
            }
        }
    }

    private bool TryMigrateGroup(
        string path,
        ChangeLogSchema sourceChangeLogSchema,
        int id,
        Dictionary<int, int> folderIdMap,
        Dictionary<int, int> groupIdMap,
        Dictionary<int, string> userNamesMap,
        Dictionary<int, SourceGroup> groups,
        Dictionary<int, SourceFolder> folders,
        List<Change> changes,
        Dictionary<string, int> groupKeyMap,
        ref RandomSequence sequence,
        ref int globalIdSequence)
    {
        // As with group lists, a group that is not loaded counts only if it was mapped earlier.
        if (groups.TryGetValue(id, out var group) == false)
        {
            return groupIdMap.ContainsKey(id);
        }

        // The group's folder is migrated first, because the group values refer to its new id.
        if (group.FolderId.HasValue &&
            TryMigrateFolder(path, group.FolderId.Value, folderIdMap, folders, changes, ref sequence, ref globalIdSequence) == false)
        {
            return false;
        }

        var values = EntityValues.Group(path, group, folderIdMap);
        var key = Convert.ToString(values.GetValue<object>(sourceChangeLogSchema.Entities[EntityTypes.Group].GetKeyColumnName()));
        groups.Remove(group.GroupId);
        userNamesMap[group.GroupId] = group.DisplayName;

        // A group with the same key reuses the existing log id and emits no change.
        if (groupKeyMap.TryGetValue(key, out var existingId))
        {
            groupIdMap.Add(group.GroupId, existingId);
            return true;
        }

        sequence = sequence.Next();
        var change = Change.Create(sequence, EntityTypes.Group, ++globalIdSequence, values);
        changes.Add(change);
        groupKeyMap.Add(key, change.LogId);
        groupIdMap.Add(group.GroupId, change.LogId);
        return true;
    }

    /// <summary>
    /// Collects a change to store and, when its entity type has a key column, its entity key.
    /// </summary>
    private void AddChange(List<Change> changes, List<EntityKeyItem> keys, Change change, ChangeLogSchema schema)
    {
        changes.Add(change);
        var key = CreateEntityKey(change, schema);
        if (key != null)
        {
            keys.Add(key);
        }
    }

    /// <summary>
    /// Writes the changes as content rows of BatchSize changes each, and one change row per content
    /// row with its last change id. Returns the last content id and the number of changes written.
    /// </summary>
    internal async Task<Tuple<int, int>> StoreChanges(IDatabaseTransaction transaction, IEnumerable<Change> changes, int counter, string timelineKey, string changeLogKey, bool complete, CancellationToken cancellationToken)
    {
        var stored = 0;
        foreach (var batch in EnumerableHelper.Batch(changes, BatchSize))
        {
            var content = DelegateCache.Instance.SerializeChanges(DelegateCache.Instance.PairChangesWithKey(batch.ToArray(), ++counter));
            await targetCoreDatabase.CreateContentRowAsync(transaction, changeLogKey, content.Item1, content.Item3, cancellationToken).ConfigureAwait(false);
            await targetCoreDatabase.CreateChangeRowAsync(transaction, changeLogKey, content.Item2.Last().LogId, content.Item1, cancellationToken).ConfigureAwait(false);
            stored += content.Item2.Length;
        }
        return Tuple.Create(counter, stored);
    }

    private sealed partial class DelegateCache
    {
        internal static readonly DelegateCache Instance = new DelegateCache();

        internal bool IsPrimaryServerSetting(SettingsServerDto setting) => setting.IsPrimary;

        internal int GetFolderId(SourceFolder folder) => folder.FolderId;

        internal bool HasFolder(SourceGroup group) => group.FolderId.HasValue;

        internal int GetGroupFolderId(SourceGroup group) => group.FolderId.Value;
    }

    private sealed class ChangeLogContext
    {
        public Dictionary<int, int> Ids;

        internal bool IsMissingId(int id) => !Ids.ContainsKey(id);
    }

    private sealed class DocumentFolderContext
    {
        public Dictionary<int, SourceFolder> Folders;

        // True for a key with no loaded folder, so the caller lists the missing ones.
        internal bool IsMissingFolder(string keyHash) => !Folders.Values.Any(f => f.Key == keyHash);

        internal SourceFolder FindFolder(string keyHash) => Folders.Values.First(f => f.Key == keyHash);
    }

    private sealed class SourceGroupLookup
    {
        public Dictionary<int, SourceGroup> Groups;

        // True for a key with no loaded group, so the caller lists the missing ones.
        internal bool IsMissingGroup(string keyHash) => !Groups.Values.Any(g => g.Key == keyHash);

        internal SourceGroup FindGroup(string keyHash) => Groups.Values.First(g => g.Key == keyHash);
    }

    private sealed class FolderContext
    {
        public Dictionary<int, int> IdMap;

        // True for a folder not yet mapped, as everywhere else the folders are filtered.
        internal bool IsUnmappedId(int id) => !IdMap.ContainsKey(id);
    }

    private sealed class FolderFilterContext
    {
        public int[] FolderIds;

        internal bool MatchesFolderId(SourceFolder folder) => FolderIds.Contains(folder.FolderId);
    }
}
