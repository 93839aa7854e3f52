/*
 * Migrates one source timeline into the target database inside the caller's transaction, building
 * changes in three phases: fixed changes, folder changes, then batches of source activities. Every
 * change goes through one callback into a shared pending list and entity key list. The first and
 * last sequence and the highest log id are carried forward, so each phase continues from the one
 * before. Progress is reported per batch on a background task that is awaited before the next
 * report and once more after the loop. Pending changes are stored last, then the change log range
 * and a sequence counter are updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.Helpers;
using Oblatix.ManicTime.Shared.StartupServices;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using Shared.Storage;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;

    internal partial class MigrationStartupService : IStartupService
    {
        public async Task<Tuple<ChangeLog, EntityKeyItem[]>> TryMigrateTimeline(Timeline timeline, SourceTimeline sourceTimeline, Dictionary<int, int> activityIdMap, IDatabaseTransaction transaction, int stepsEstimate, int stepsTotal, CancellationToken cancellationToken)
        {
            using (Log.Measure("Migrate Timeline"))
            {
                Log.Write(StringResolver.GetString(5182), timeline.Key.TimelineType.ToString());
                // A zero estimate returns null before any progress step is created or the database
                // is read.
                if (stepsEstimate == 0)
                    return null;

                // The step weight uses integer division, so stepsTotal must be non-zero; for
                // example, stepsEstimate 30 and stepsTotal 200 give 15.
                var progress = this.progressReport.CreateStep(stepsEstimate, 100 * stepsEstimate / stepsTotal);

                SqlChangeLog changeLog = await this.targetCoreDatabase.GetChangeLogAsync(transaction, timeline.FileName, cancellationToken).ConfigureAwait(false);
                Dictionary<int, int> folderIdMap = new Dictionary<int, int>();
                Dictionary<int, int> groupIdMap = new Dictionary<int, int>();
                Dictionary<int, int> groupListIdMap = new Dictionary<int, int>();
                Dictionary<int, string> groupNames = new Dictionary<int, string>();
                List<Change> pendingChanges = new List<Change>();
                // Group keys compare without regard to case, so keys differing only in case share
                // one id, while group list keys use the default case-sensitive comparer.
                Dictionary<string, int> groupKeyMap = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                Dictionary<string, int> groupListKeyMap = new Dictionary<string, int>();
                int activityCount = 0;
                int processedBatches = 0;
                List<EntityKeyItem> entityKeys = new List<EntityKeyItem>();
                // Changes from every phase pass through this one callback, so pendingChanges and
                // entityKeys build up across all three phases.
                Action<Change> addChange = change => this.AddChange(pendingChanges, entityKeys, change, timeline.Schema);
                // The same map instances are passed on to the folder and activity builders, so
                // entries added here are visible to them.
                Change[] fixedChanges = this.BuildChangeLogs(sourceTimeline.TypeName, timeline.Schema, folderIdMap, groupIdMap, groupNames, groupKeyMap, cancellationToken);
                // The sequence range and max id are carried through three phases (fixed changes, folder
                // changes, activity batches), so the change log can cover everything imported in one
                // range.
                RandomSequence firstSequence = fixedChanges.FirstOrDefault() == null ? null : fixedChanges.FirstOrDefault().Sequence;
                RandomSequence lastSequence = fixedChanges.LastOrDefault() == null ? null : fixedChanges.LastOrDefault().Sequence;
                int maxLogId = fixedChanges.Any() ? fixedChanges.Max(x => x.LogId) : 0;
                EnumerableHelper.Each(fixedChanges, addChange);

                // The folder changes receive the last sequence and max id from the fixed changes,
                // so they continue from them.
                Change[] folderChanges = this.BuildFolderChanges(sourceTimeline.TypeName, sourceTimeline.TimelineId, folderIdMap, lastSequence, maxLogId, cancellationToken);
                // Keeps the first sequence seen in any earlier phase and only falls back to the
                // folder changes when the fixed changes were empty.
                firstSequence = firstSequence ?? (folderChanges.FirstOrDefault() == null ? null : folderChanges.FirstOrDefault().Sequence);
                RandomSequence lastFolderSequence = folderChanges.LastOrDefault() == null ? null : folderChanges.LastOrDefault().Sequence;
                // If there are no folder changes, the last sequence from the fixed changes is
                // kept.
                lastSequence = lastFolderSequence == null ? lastSequence : lastFolderSequence;
                // When there are no folder changes, the max id from the fixed changes is kept rather than
                // reset to 0.
                maxLogId = folderChanges.Any() ? folderChanges.Max(x => x.LogId) : maxLogId;
                EnumerableHelper.Each(folderChanges, addChange);

                // This measure times the wait for the next batch from the source reader. It is
                // disposed when a batch arrives and recreated at the end of each pass, so the
                // final fetch that ends the loop is timed too.
                IDisposable fetchMeasure = Log.Measure("Creating ItemsMap");
                Task progressTask = null;
                try
                {
                    // Source activities are read lazily in groups of BatchSize, so only one batch
                    // is held at a time.
                    foreach (SourceActivity[] activities in EnumerableHelper.Batch(this.SourceReader.GetActivities(sourceTimeline.TimelineId, cancellationToken), BatchSize))
                    {
                        fetchMeasure.Dispose();
                        fetchMeasure = null;

                        using (Log.Measure("Creating Chunk"))
                        {
                            Change[] changes = this.BuildChanges(sourceTimeline.TypeName, timeline.Schema, activities, folderIdMap, groupIdMap, groupListIdMap, groupNames, groupKeyMap, groupListKeyMap, activityIdMap, lastSequence, maxLogId, cancellationToken);
                            // A batch that yields no change keeps the previous values.
                            firstSequence = firstSequence ?? changes.FirstOrDefault()?.Sequence;
                            lastSequence = changes.LastOrDefault()?.Sequence ?? lastSequence;
                            maxLogId = changes.Any() ? changes.Max(x => x.LogId) : maxLogId;
                            EnumerableHelper.Each(changes, addChange);
                        }

                        using (Log.Measure(StringResolver.GetString(5337)))
                        {
                            // The previous progress report is awaited first, so at most one report
                            // runs at a time.
                            if (progressTask != null)
                                await progressTask.ConfigureAwait(false);
                        }

                        // The increment runs inside the task; because the earlier task is already
                        // awaited, reports count up in order, so the third batch reports 3.
                        progressTask = Task.Run(() => progress.ReportAsync(++processedBatches, cancellationToken), cancellationToken);
                        fetchMeasure = Log.Measure("Creating ItemsMap");
                    }
                }
                finally
                {
                    // This also disposes the open measure when the loop throws or is cancelled.
                    fetchMeasure?.Dispose();
                }

                using (Log.Measure(StringResolver.GetString(5337)))
                {
                    // The last report must finish before the changes are stored and the step is
                    // completed.
                    if (progressTask != null)
                        await progressTask.ConfigureAwait(false);
                }

                using (Log.Measure("Storing Change Log"))
                {
                    // activityCount starts at 0, so the counter update below uses only what
                    // StoreChanges reports.
                    Tuple<int, int> storeResult = await this.StoreChanges(transaction, pendingChanges, activityCount, changeLog.TimelineKey, changeLog.ChangeLog.Key, true, cancellationToken).ConfigureAwait(false);
                    activityCount = storeResult.Item1;
                }

                progress.Complete(stepsEstimate);

                // firstSequence stays null only when all three phases produced no change, and then
                // the change log is left as read.
                if (firstSequence != null)
                {
                    SqlChangeLog log = changeLog.ChangeLog.WithSequenceRange(firstSequence, lastSequence, null).WithMaxId(maxLogId).ToSqlChangeLog(changeLog.TimelineKey);
                    changeLog = await this.targetCoreDatabase.UpdateChangeLogAsync(transaction, log, cancellationToken).ConfigureAwait(false);
                }
                if (activityCount > 0)
                {
                    // The counter name is built from the change log key between two resolved
                    // strings, and it is set only when the store reported a positive count.
                    await this.targetCoreDatabase.SetSequenceAsync(transaction, string.Concat(StringResolver.GetString(5352), changeLog.ChangeLog.Key, StringResolver.GetString(5254)), activityCount, cancellationToken).ConfigureAwait(false);
                }

                // changeLog holds the updated log when a range was written, and otherwise the one
                // read at the start.
                return Tuple.Create(changeLog.ChangeLog, entityKeys.ToArray());
            }
        }
    }
