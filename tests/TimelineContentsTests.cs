/*
 * Checks how timelines become change logs. On the shared sample it checks each timeline's
 * Contents, Changes, ChangeLogDto, Sequences and EntityKeys rows. On fresh runs it calls the
 * private change builders of MigrationStartupService by reflection, on an object made without its
 * constructor. Other tests cover the fixed folders and groups a schema needs, overwriting a
 * sequence inside a rolled-back transaction, and reading document folders and key hashes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core;
using Newtonsoft.Json.Linq;
using Shared.Storage;
using Shared.Storage.Databases;
using Shared.Storage.Sqlite;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Xunit;

namespace CyveTor.Client.Win.Migrator.Tests
{
    [Collection(MigratedSampleCollection.Name)]
    public class TimelineContentsTests
    {
        private readonly MigratedSample sample;

        public TimelineContentsTests(MigratedSample sample)
        {
            this.sample = sample;
        }

        [Fact]
        public void Migrate_writes_each_timelines_folders_groups_group_lists_and_activities_into_its_change_log()
        {
            // The expected order of entity types in each timeline's one change log, keyed by
            // MigratedId. Timelines not listed here are skipped.
            var expected = new Dictionary<long, string>
            {
                [1] = "Folder Group Activity Activity Group Group GroupList Activity Activity Activity",
                [2] = "Group Group Group Group Folder Activity GroupList Activity Activity",
                [3] = "Folder Folder Folder Folder Group Activity",
            };
            var changes = new Dictionary<long, JArray>();
            foreach (var view in sample.Query("select json_extract(Content, '$.MigratedId'), json_extract(Content, '$.ChangeLogKey') from Document_ViewTimeline"))
            {
                var key = (string)view[1];
                if (!expected.ContainsKey((long)view[0]))
                    continue;
                // All of a log's changes sit in one Contents row as a JSON array. The cast makes
                // it come back as a string for the parse.
                var log = changes[(long)view[0]] = JArray.Parse((string)Assert.Single(sample.Query($"select cast(Content as text) from Contents_{key}"))[0]);
                Assert.Equal(expected[(long)view[0]], string.Join(" ", log.Select(c => (string)c["EntityType"])));
                // Changes has one row: Sequence is the change count and ContentId points at
                // Contents row 1. Timeline 1 has 10 changes, so its row is (10, 1).
                Assert.Equal(new object[] { (long)log.Count, 1L }, Assert.Single(sample.Query($"select Sequence, ContentId from Changes_{key}")));
                var changeLog = JObject.Parse((string)Assert.Single(sample.Query($"select Content from Document_ChangeLogDto where Id = '{key}'"))[0]);
                // The log runs from sequence 1 to the change count, and MaxId equals that count as
                // well.
                Assert.Equal(new[] { 1, log.Count, log.Count }, new[] { (int)changeLog["FirstSequence"], (int)changeLog["LastSequence"], (int)changeLog["MaxId"] });
                // The LIKE finds the one sequence whose name contains the log key, and its value
                // must be 1.
                Assert.Equal(1L, Assert.Single(sample.Query($"select value from Sequences where name like '%{key}%'"))[0]);
                // Every change but the activities has an entity key.
                Assert.Equal((long)log.Count(c => (string)c["EntityType"] != "Activity"), sample.Query($"select count(*) from EntityKeys where ChangeLogKey = '{key}'")[0][0]);
            }

            // All three expected timelines must have been seen, so a missing view fails here.
            Assert.Equal(expected.Keys, changes.Keys.OrderBy(id => id));
            // Group lists 300 and 302 have the same members, so their three activities share one list.
            Assert.Equal(new[] { 7, 7, 7 }, changes[1].Select(c => c["Values"]["GroupListId"]).Where(id => id != null && id.Type == JTokenType.Integer).Select(id => (int)id));
            // The document's group points at its folder (Reports) and its text data at activity 1001 of the first log.
            Assert.Equal(4, (int)changes[3][4]["Values"]["FolderId"]);
            Assert.Equal(3, (int)changes[3][5]["Values"]["foreignkey"]);
        }

        [Theory]
        // 1003: group 30 with list 300 (groups 30, 31); 1004: group 31, list 300; 1005: group 31, list 302 (same members as 300).
        [InlineData(1003, 1004, "Activity", 2, 3)]
        [InlineData(1003, 1005, "Activity", 2, 3)]
        [InlineData(1001, 1003, "Group Group GroupList Activity", 3, 5)]
        public void A_later_batch_reuses_what_earlier_batches_mapped_and_folds_identical_group_lists(int first, int second, string secondChanges, int groupId, int groupListId)
        {
            using (var run = new MigratorRun().WithSampleSource())
            {
                var service = Service(run, out var reader);
                var activities = reader.GetActivities(1, CancellationToken.None).ToArray();
                // The seven maps are passed to both calls, so what the first batch records is what
                // the second reuses. Reflection matches arguments by position, so their types and
                // order must follow the BuildChanges parameters.
                var maps = new object[] { new Dictionary<int, int>(), new Dictionary<int, int>(), new Dictionary<int, int>(), new Dictionary<int, string>(),
                    new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase), new Dictionary<string, int>(), new Dictionary<int, int>() };
                // Builds one activity's changes, continuing after the given sequence and highest
                // log id.
                Change[] BuildChanges(int activityId, RandomSequence sequence, int maxId) => (Change[])Call(service, "BuildChanges",
                    new object[] { "Applications", ChangeLogSchemas.Application, activities.Where(a => a.ActivityId == activityId).ToArray() }
                        .Concat(maps).Concat(new object[] { sequence, maxId, CancellationToken.None }).ToArray());

                // The first batch starts from no sequence and 0 as the highest id.
                var batch = BuildChanges(first, null, 0);
                // The second batch starts from the first batch's last sequence and highest LogId,
                // so ids keep rising across batches.
                batch = BuildChanges(second, batch.Last().Sequence, batch.Max(c => c.LogId));

                // If the first batch already mapped the groups and the list, the second emits only
                // its Activity. Otherwise it first adds the missing groups and list.
                Assert.Equal(secondChanges, string.Join(" ", batch.Select(c => c.LogType)));
                // The last change is the activity, carrying the new ids. For example, 1005's list
                // 302 folds into list 300's new id 3.
                Assert.Equal(new object[] { groupId, groupListId }, new[] { batch.Last().GetValue("GroupId"), batch.Last().GetValue("GroupListId") });
            }
        }

        [Theory]
        [InlineData("Documents", "delete from FolderRelation where FolderId = 21", "File", "WebSite")]
        [InlineData("ComputerUsage", "delete from GroupNode where GroupNodeId = 41", "SessionLocked", "Away")]
        public void The_fixed_folders_or_groups_fail_with_the_missing_ones_named(string schemaName, string removal, string missing, string present)
        {
            using (var run = new MigratorRun().WithSampleSource())
            {
                // Deletes one fixed folder relation or group node from the source before building.
                run.ExecuteOnSource(removal);

                var schema = new[] { ChangeLogSchemas.Document, ChangeLogSchemas.ComputerUsage }.Single(s => s.Id.Value == schemaName);
                // Call unwraps the reflection wrapper, so Assert.Throws sees the
                // InvalidOperationException itself.
                var error = Assert.Throws<InvalidOperationException>(() => Call(Service(run, out _), "BuildChangeLogs", schemaName, schema,
                    new Dictionary<int, int>(), new Dictionary<int, int>(), new Dictionary<int, string>(), new Dictionary<string, int>(), CancellationToken.None));
                // The message names only what is missing, e.g. File but not WebSite, which is
                // still in the source.
                Assert.Contains(missing, error.Message);
                Assert.DoesNotContain(present, error.Message);
            }
        }

        [Fact]
        public void Setting_a_sequence_that_exists_overwrites_its_value()
        {
            // Created without running its constructor, since only SetSequenceAsync is called on
            // it.
            var target = (TargetCoreDatabase)FormatterServices.GetUninitializedObject(typeof(TargetCoreDatabase));
            // Takes a name that already exists in the migrated store, so the call must overwrite
            // rather than add.
            var name = (string)sample.Query("select name from Sequences").First()[0];
            // Rolled back when disposed, so the shared store stays as migrated.
            using (var transaction = new SqliteDatabaseTransaction(SqliteDatabaseProvider.Open("Data Source=" + sample.Run.StorePath + ";Pooling=False")))
            {
                target.SetSequenceAsync(transaction, name, 42, CancellationToken.None).GetAwaiter().GetResult();
                using (var command = transaction.CreateCommand("select value from Sequences where name = @name", DbQueryParameter.Create("name", name)))
                    Assert.Equal(42L, command.ExecuteScalar());
            }
        }

        [Fact]
        public void Document_folders_are_read_by_name_and_computer_usage_keys_by_their_source_hash()
        {
            using (var run = new MigratorRun().WithSampleSource())
            {
                // Adds a folders table with one row, folder 23 named Reports under Files, for
                // GetDocuments to find by name.
                run.ExecuteOnSource("create table folders (FolderCode INT, ParentFolderCode INT, Name NVARCHAR(256), ParentPath NVARCHAR(256)); insert into folders values (23, 21, 'Reports', 'Files')");

                var folder = Assert.Single(new SourceDatabaseReader(run.SourcePath, null).GetDocuments(CancellationToken.None, "Reports"));
                // FolderCode gives FolderId, Name gives DisplayName, and ParentPath gives Key.
                Assert.Equal(new object[] { 23, "Reports", "Files" }, new object[] { folder.FolderId, folder.DisplayName, folder.Key });
            }
            // The sample's hash of Away (group 40) gives its key, as a document folder hash gives the folder's key.
            Assert.Equal(ComputerUsageKeys.Away, ComputerUsageKeys.GetKeyFromKeyHash("fe3018ed18c697203caad563bcba2c38"));
            Assert.Equal(DocumentFolderKeys.Files, DocumentFolderKeys.GetKeyFromKeyHash("24478fd6bb4b3edb9c168920bba4d5ad"));
        }

        // The service with only its source reader set, which is all the change builders use.
        private static MigrationStartupService Service(MigratorRun run, out SourceDatabaseReader reader)
        {
            var service = (MigrationStartupService)FormatterServices.GetUninitializedObject(typeof(MigrationStartupService));
            reader = new SourceDatabaseReader(run.SourcePath, null);
            // The field is looked up by name, so renaming SourceReader makes GetField return null
            // and this line throw at run time.
            typeof(MigrationStartupService).GetField("SourceReader", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(service, reader);
            return service;
        }

        private static object Call(MigrationStartupService service, string method, params object[] arguments)
        {
            try
            {
                // Methods are found by name alone, so an overload would make GetMethod throw as
                // ambiguous.
                return typeof(MigrationStartupService).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, arguments);
            }
            catch (TargetInvocationException exception)
            {
                // Rethrows the invoked method's own exception so tests can assert its type. Its
                // stack trace starts again from here.
                throw exception.InnerException;
            }
        }
    }
}
