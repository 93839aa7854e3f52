/*
 * Checks the statistics groups, timesheets and last-tag documents in the shared sample's store by
 * parsing each document table's JSON Content. It also calls the source reader's group statistics
 * queries directly. The one test that removes source rows builds its own run, so the shared sample
 * stays as migrated.
 */
using System.Linq;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CyveTor.Client.Win.Migrator.Tests
{
    [Collection(MigratedSampleCollection.Name)]
    public class StatisticsTimesheetsActiveTagsTests
    {
        /// <summary>
        /// Order matters: the asserts below index the documents by their position in this array.
        /// </summary>
        private static readonly string[] LastTagTables = { "Document_LastActiveTagController", "Document_LastStopwatchTag", "Document_LastTimerDurations", "Document_LastPomodoroTag" };

        private readonly MigratedSample sample;

        public StatisticsTimesheetsActiveTagsTests(MigratedSample sample)
        {
            this.sample = sample;
        }

        // A statistic naming a group statistics row is a group statistic (key and group keys); any
        // other is a top statistic (top count, no key).
        [Theory]
        [InlineData("Work", "Applications", "1", "Work,Breaks", null)]
        [InlineData("Computer usage", "ComputerUsage", null, null, 0)]
        public void Migrate_stores_each_statistics_group_with_its_group_or_top_statistics(string group, string schema, string key, string groupKeys, int? topCount)
        {
            // Single fails if a group name repeats or if the group holds more than one statistic.
            var statistics = sample.Query("select Content from Document_StatisticsGroupDto")
                .Select(r => JObject.Parse((string)r[0])).Single(g => (string)g["Name"] == group)["Statistics"].Single();
            Assert.Equal(schema, (string)statistics["SchemaName"]);
            Assert.Equal(key, (string)statistics["Key"]);
            // A missing GroupKeys compares as null. Otherwise the keys are joined with commas in
            // stored order, e.g. Work,Breaks.
            Assert.Equal(groupKeys, statistics["GroupKeys"] == null ? null : string.Join(",", statistics["GroupKeys"].Select(k => (string)k["Key"])));
            // The int? cast turns a missing TopCount into null, which matches the group case's
            // null.
            Assert.Equal(topCount, (int?)statistics["TopCount"]);
        }

        [Fact]
        public void The_group_statistics_readers_run_on_the_source()
        {
            // Reads the sample source file directly, without running a migration.
            var reader = new SourceDatabaseReader(sample.Run.SourcePath, null);
            // One row per group of a timeline (the sample's group ids are in GroupTree.GroupId); no ids give no groups.
            Assert.Equal(new[] { 3381759, 16711680 }, reader.GetGroupStatistics(CancellationToken.None).Select(s => s.GroupStatisticsId));
            Assert.Empty(reader.GetInterestingGroups(CancellationToken.None, new int[0]));
        }

        [Fact]
        public void Migrate_stores_the_timesheets_pointing_at_the_new_timelines()
        {
            var timesheet = JObject.Parse((string)sample.Query("select Content from Document_Timesheet").Single()[0]);
            Assert.Equal("Monthly billing", (string)timesheet["Name"]);
            // The sample timesheet selects source timelines 1 and 4.
            var keys = sample.Query("select json_extract(Content, '$.TimelineKey') from Document_ViewTimeline where json_extract(Content, '$.MigratedId') in (1, 4) order by json_extract(Content, '$.MigratedId')");
            Assert.Equal(keys.Select(k => (string)k[0]), timesheet["TimelineKeys"].Select(k => (string)k));
        }

        [Fact]
        public void Migrate_stores_the_four_last_tag_documents()
        {
            var documents = LastTagTables.Select(t => JObject.Parse((string)sample.Query("select Content from " + t).Single()[0])).ToArray();
            Assert.Equal("homepage", (string)documents[0]["Notes"]);
            Assert.Equal("invoices", (string)documents[1]["Notes"]);
            Assert.Equal("Focus", (string)documents[2]["DurationList"][1]["Key"]);
            Assert.Equal("focus", (string)documents[3]["WorkTag"]["Notes"]);
        }

        [Fact]
        public void Migrate_saves_no_last_tag_document_the_source_lacks()
        {
            using (var run = new MigratorRun().WithSampleSource())
            {
                // Removes the source's active tag controller settings and last pomodoro tags, so
                // no last-tag document has anything to migrate.
                run.ExecuteOnSource("DELETE FROM Setting WHERE Name LIKE 'ActiveTagController%'; DELETE FROM LastPomodoroTags;");
                Assert.Equal(0, run.Run("migrate"));
                using (var store = run.OpenStore())
                {
                    var command = store.CreateCommand();
                    // Only tables that were made are listed. If none exist, the loop does nothing
                    // and the test passes.
                    command.CommandText = "select name from sqlite_master where name like 'Document_Last%'";
                    var tables = command.ExecuteReader();
                    // A table made but left empty counts as well: no row may be saved.
                    while (tables.Read())
                    {
                        var count = store.CreateCommand();
                        count.CommandText = "select count(*) from \"" + tables.GetString(0) + "\"";
                        // The count is unboxed as a long, so it is compared with 0L.
                        Assert.Equal(0L, (long)count.ExecuteScalar());
                    }
                }
            }
        }
    }
}
