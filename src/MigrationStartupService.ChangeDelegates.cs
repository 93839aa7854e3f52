using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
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
    internal Pair<int, Change[]> PairChangesWithKey(Change[] changes, int key) => PairFactory.efc(key, changes);

    /// <summary>
    /// The third element is computed from the same change list as the second element, converted to
    /// ChangeDto, so both stay in step when the pair changes.
    /// </summary>
    internal Triple<int, Change[], byte[]> SerializeChanges(Pair<int, Change[]> pair) => ChangePacker.efk(ChangeKeyBuilder.efe(pair), ChangeListBuilder.efg(pair),
      ChangeHashBuilder.efi(ChangeListBuilder.efg(pair)
        .Select(ChangeDto.CreateFrom)
        .ToArray()));

    internal int MeasurePayload(Triple<int, Change[], byte[]> triple) => PayloadMeasurer.efm(triple);

    internal bool IsActivityChange(Change change) => SchemaMatcher.dws(ChangeEntityResolver.ebu(change), EntityTypes.Activity);

    internal bool HasActivityId(SourceActivity activity)
    {
      int? id = SourceIdReader.dze(activity);
      return NullableHelper.dwa(ref id);
    }

    internal int GetActivityId(SourceActivity activity)
    {
      int? id = SourceIdReader.dze(activity);
      return ValueConverter.dwe(ref id);
    }

    /// <summary>
    /// Unlike HasActivityId, this reads through ActivityIdReader, so the two Has/Get pairs can
    /// answer differently for the same activity.
    /// </summary>
    internal bool HasSourceActivityId(SourceActivity activity)
    {
      int? id = ActivityIdReader.dzc(activity);
      return NullableHelper.dwa(ref id);
    }

    internal int GetSourceActivityId(SourceActivity activity)
    {
      int? id = ActivityIdReader.dzc(activity);
      return ValueConverter.dwe(ref id);
    }

    internal IEnumerable<int> GetGroupIds(SourceGroupList groupList) => GroupIdLister.eaa(groupList);

    internal bool HasGroupId(SourceGroup group)
    {
      int? id = GroupIdReader.eaw(group);
      return NullableHelper.dwa(ref id);
    }

    internal int GetGroupId(SourceGroup group)
    {
      int? id = GroupIdReader.eaw(group);
      return ValueConverter.dwe(ref id);
    }

    internal int GetTimelineMigrationStatus(SourceTimeline timeline) => EqualityHelper.dkg(TimelineTagReader.efo(timeline), StringResolver.GetString(6105)) ? IntConstants.daq(0) : IntConstants.daq(4);

    internal int GetTimelineApplicationStatus(SourceTimeline timeline) => EqualityHelper.dkg(TimelineAppReader.ees(timeline), SchemaFlagMapper.dwq(SchemaIdMapper.dwo(ChangeLogSchemas.Application))) ? IntConstants.daq(0) : IntConstants.daq(4);
  }

  private sealed class MigrationContext
  {
    public Timeline TargetTimeline;
    public MigrationStartupService Owner;
    public IDatabaseTransaction Transaction;
    public CancellationToken Cancel;
    public ConcurrentQueue<Change> PendingChanges;
    public List<EntityKeyItem> EntityKeys;
    public int ChangeCount;
    public SqlChangeLog SqlLog;
    public int ProgressTotal;
    public Action<long> ProgressReporter;
    public Func<Task> FlushHandler;

    /// <summary>
    /// The change is always queued, but an entity key is added only when the filter matches its
    /// entity type.
    /// </summary>
    internal void ProcessChange(Change change)
    {
      ChangeQueueDrainer.ejq(PendingChanges, change);
      if (ActivityFilter.edw(ChangeEntityResolver.ebu(change), EntityTypes.Activity))
        EntityKeyAppender.ejw(EntityKeys, EntityKeyFactory.eju(change, ConnectionSource.ejs(TargetTimeline)));
    }

    internal async Task ProcessChangesAsync()
    {
      // Writing and the progress report both run inside this scope.
      using (ScopeFactory.dug(StringResolver.GetString(5138), null))
      {
        Tuple<int, int> result = await global::ChangeBatchWriter.ekc(Owner,
                        Transaction,
                        PendingChanges,
                        ChangeCount,
                        SqlCacheReader.ejy(SqlLog),
                        FlagMapper.eik(SqlCacheKeyBuilder.eka(SqlLog)),
                        IntConstants.daq(0) != 0,
                        Cancel).ConfigureAwait(IntConstants.daq(0) != 0);
        // ChangeCount is replaced by the writer's result rather than added to, because the current
        // count is passed in and comes back updated.
        ChangeCount = ChangeIdReader.ekg(result);
        // ProgressTotal keeps growing across calls, so the reporter receives a running total, not
        // a per-batch figure.
        ProgressTotal = ProgressTotal + ChangeSizeReader.eki(result);
        global::ProgressReporter.dqm(ProgressReporter, ProgressTotal);
      }
    }
  }
}
