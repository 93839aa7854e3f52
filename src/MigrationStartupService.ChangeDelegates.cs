/*
 * Provides delegate helpers and shared state for moving changes into a target timeline.
 * DelegateCache pairs a change batch with a key, serializes it into bytes through ChangeDto,
 * measures the byte payload, and reads optional ids and status codes from source activities,
 * groups and timelines. MigrationContext holds one migration's shared, publicly set state.
 * ProcessChange queues each change, and ProcessChangesAsync later passes that queue to
 * Owner.StoreChanges inside a logger scope. It then updates the running change count and progress
 * total and reports the total.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Common.Proxies.Interfaces.Logger;
using Oblatix.ManicTime.Shared.StartupServices;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Serialization.Dtos;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using EntityTypes = Shared.Storage.Timelines.ChangeLogs.Schema.EntityTypes;

internal partial class MigrationStartupService : IStartupService
{
  private sealed partial class DelegateCache
  {
    internal Tuple<int, Change[]> PairChangesWithKey(Change[] changes, int key) => Tuple.Create(key, changes);

    /// <summary>
    /// The triple keeps the key, the original changes and their serialized bytes together, so
    /// MeasurePayload can size the batch while the changes stay available.
    /// </summary>
    internal Tuple<int, Change[], byte[]> SerializeChanges(Tuple<int, Change[]> pair) => Tuple.Create(pair.Item1, pair.Item2,
      ChangeSerializer.Serialize(pair.Item2
        .Select(ChangeDto.CreateFrom)
        .ToArray()));

    internal int MeasurePayload(Tuple<int, Change[], byte[]> triple) => triple.Item3.Length;

    internal bool IsActivityChange(Change change) => change.LogType == EntityTypes.Activity;

    internal bool HasActivityGroupId(SourceActivity activity) => activity.GroupId.HasValue;

    /// <summary>
    /// Reading Value on an empty nullable throws InvalidOperationException, so callers check
    /// HasActivityGroupId first.
    /// </summary>
    internal int GetActivityGroupId(SourceActivity activity) => activity.GroupId.Value;

    /// <summary>
    /// Unlike HasActivityGroupId, this reads the group list id, so the two Has/Get pairs can
    /// answer differently for the same activity.
    /// </summary>
    internal bool HasActivityGroupListId(SourceActivity activity) => activity.GroupListId.HasValue;

    internal int GetActivityGroupListId(SourceActivity activity) => activity.GroupListId.Value;

    internal IEnumerable<int> GetGroupIds(SourceGroupList groupList) => groupList.GroupIds;

    internal bool HasGroupId(SourceGroup group) => ((int?)group.GroupId).HasValue;

    internal int GetGroupId(SourceGroup group) => group.GroupId;

    /// <summary>
    /// Returns 0 when the source type name equals the resolved string and 4 for any other name.
    /// </summary>
    internal int GetTimelineMigrationStatus(SourceTimeline timeline) => timeline.SourceTypeName == StringResolver.GetString(6105) ? 0 : 4;

    internal int GetTimelineApplicationStatus(SourceTimeline timeline) => timeline.TypeName == ChangeLogSchemas.Application.Id.Value ? 0 : 4;
  }

  private sealed class MigrationContext
  {
    public Timeline TargetTimeline;
    public MigrationStartupService Owner;
    public IDatabaseTransaction Transaction;
    public CancellationToken Cancel;
    public ConcurrentQueue<Change> PendingChanges;
    public List<EntityKeyItem> EntityKeys;
    /// <summary>
    /// Passed into StoreChanges and replaced by the first value it returns, so the count carries
    /// across calls.
    /// </summary>
    public int ChangeCount;
    public SqlChangeLog SqlLog;
    public int ProgressTotal;
    public Action<long> ProgressReporter;
    public Func<Task> FlushHandler;

    internal void ProcessChange(Change change)
    {
      PendingChanges.Enqueue(change);
      // Activity changes are still queued but get no entity key entry.
      if (change.LogType != EntityTypes.Activity)
        EntityKeys.Add(CreateEntityKey(change, TargetTimeline.Schema));
    }

    internal async Task ProcessChangesAsync()
    {
      using (Logger.BeginScope(StringResolver.GetString(5138), null))
      {
        Tuple<int, int> result = await Owner.StoreChanges(Transaction,
                        PendingChanges,
                        ChangeCount,
                        SqlLog.TimelineKey,
                        SqlLog.ChangeLog.Key,
                        false,
                        Cancel).ConfigureAwait(false);
        ChangeCount = result.Item1;
        // The second result value is added to the total. For example, a total of 100 and a result
        // of 25 reports 125.
        ProgressTotal = ProgressTotal + result.Item2;
        ProgressReporter(ProgressTotal);
      }
    }
  }
}
