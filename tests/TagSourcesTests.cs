/*
 * Checks how tag sources move to the new store. On the shared sample it checks the saved source
 * documents, their combination lists keyed by the new ids, the recent searches and one settings
 * document. On fresh runs or hand-made documents it checks the helpers that map old ids to new
 * ones, keep or drop server tag sources, and index daily entries by day and project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.ServerTags;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CyveTor.Client.Win.Migrator.Tests
{
    [Collection(MigratedSampleCollection.Name)]
    public class TagSourcesTests
    {
        private readonly MigratedSample sample;

        public TagSourcesTests(MigratedSample sample)
        {
            this.sample = sample;
        }

        [Fact]
        public void Migrate_saves_each_tag_source_under_a_new_id_and_points_its_combination_list_at_it()
        {
            // The table name is resolved at run time and quoted in the query.
            var sources = sample.Query($"select Id, Content from \"Document_{StringResolver.GetString(6872)}\"");
            Assert.Equal(3, sources.Count);
            var projectList = sources.Single(row => (string)JObject.Parse((string)row[1])["Name"] == "Project list");
            Assert.Equal("/home/sample/projects.csv", (string)JObject.Parse((string)projectList[1])["Settings"]["Path"]);
            var jiraIssues = sources.Single(row => (string)JObject.Parse((string)row[1])["Name"] == "Jira issues");
            Assert.Equal(new[] { "Globex" }, JObject.Parse((string)jiraIssues[1])["StartingTags"].ToObject<string[]>());

            var lists = sample.Query($"select SecondaryKey, Content from \"Document_{StringResolver.GetString(6660)}\"");
            // A list's SecondaryKey is the new Id of its tag source. Equals compares the boxed
            // values, where == on objects would compare references.
            var combination = JObject.Parse((string)lists.Single(list => Equals(list[0], projectList[0]))[1])["TagCombinations"][0];
            Assert.Equal(new[] { "Acme Ltd", "Website" }, combination["Tags"].ToObject<string[]>());
            Assert.Equal("homepage", (string)combination["Notes"]);
            var single = Assert.Single(JObject.Parse((string)lists.Single(list => Equals(list[0], jiraIssues[0]))[1])["TagCombinations"]);
            Assert.Equal(new[] { "GLX-12" }, single["Tags"].ToObject<string[]>());
        }

        [Fact]
        public void Migrate_saves_the_recent_searches()
        {
            var row = Assert.Single(sample.Query("select Content from Document_RecentSearchesDocument"));
            Assert.Equal(new[] { "invoice", "Acme Ltd", "standup" }, JObject.Parse((string)row[0])["Searches"].ToObject<string[]>());
        }

        [Fact]
        public void Migrate_saves_the_quickbooks_settings()
        {
            var settings = JObject.Parse((string)Assert.Single(sample.Query("select Content from Document_QuickBooksSettings"))[0]);
            Assert.True((bool)settings["IncludePendingInvoices"]);
            Assert.Equal("41", (string)settings["CommisionItemReference"]);
            Assert.Equal("52", (string)settings["MultipleShipmentChargeItemReference"]);
        }

        [Fact]
        public void Combination_lists_follow_the_old_to_new_id_map_sources_without_a_cache_get_none_and_no_starting_tag_gives_an_empty_list()
        {
            using (var run = new MigratorRun().WithSampleSource())
            {
                var reader = new SourceDatabaseReader(run.SourcePath, null);
                // Item1 is each source's old id (11, 12, 13) in order, and Item2 is its document.
                var pairs = TagSourceHelper.CreateTagSourceInstanceDocuments(reader, new MigrationInfo(), CancellationToken.None);
                Assert.Equal(new[] { 11, 12, 13 }, pairs.Select(pair => pair.Item1));
                Assert.Equal(new[] { "Acme Ltd", "Website" }, pairs[0].Item2.StartingTags);
                // The second source has no starting tag and gets an empty list, not null, since
                // Assert.Empty would throw on null.
                Assert.Empty(pairs[1].Item2.StartingTags);

                // Old ids map to new ones: 11 to 40, 12 to 41, 13 to 42. Source 12 has no cache in
                // the sample, so only the lists for 40 and 42 come back, in that order.
                var lists = TagSourceHelper.CreateTagSourceInstanceCacheDocuments(reader, new Dictionary<int, int> { { 11, 40 }, { 12, 41 }, { 13, 42 } }, CancellationToken.None);
                Assert.Equal(new[] { 40, 42 }, lists.Select(list => list.TagSourceInstanceId));
                // The list for source 11 keeps both of its combinations.
                Assert.Equal(2, lists[0].TagCombinations.Length);
            }
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(2, false)]
        public void Server_tag_sources_of_the_migrated_server_get_fresh_settings_and_others_are_dropped(int serverId, bool kept)
        {
            // Only ServerId is set, and it alone decides whether the document is kept.
            var document = new SourceTagSourceInstanceDocument { SerializedSettings = "{\"ServerId\":" + serverId + "}" };

            // The migrated server is 1: the first case (1) matches it and keeps the document,
            // while the second (2) gets null.
            var result = ServerTagsHelper.MigrateDocument(document, new MigrationInfo { ServerId = 1 });

            Assert.Equal(kept, result != null);
            // A kept document's ServerId is reset to an empty string.
            if (kept)
                Assert.Equal("", (string)JObject.Parse(result.SerializedSettings)["ServerId"]);
        }

        [Fact]
        public void FreshBooks_tag_sources_keep_their_settings_and_get_the_daily_entries_indexed_by_day_and_project()
        {
            using (var run = new MigratorRun().WithSampleSource())
            {
                // The rounding settings must come through unchanged next to the added Documents.
                var document = new SourceTagSourceInstanceDocument { SerializedSettings = "{\"EnableRounding\":true,\"RoundingPrecisionInMinutes\":15}" };

                var settings = JObject.Parse(FreshBooksHelper.MigrateDocument(document, new SourceDatabaseReader(run.SourcePath, null), CancellationToken.None).SerializedSettings);

                Assert.True((bool)settings["EnableRounding"]);
                Assert.Equal(15, (int)settings["RoundingPrecisionInMinutes"]);
                // The sample source gives one daily entry. Its Index is the day as yyyyMMdd, a
                // dash, then the project part, e.g. 20240304-7.
                Assert.Equal("20240304-7", (string)Assert.Single(settings["Documents"])["Index"]);
                Assert.Equal(new DateTime(2024, 3, 4), new FreshBooksDailyTimeEntryPerProjectDocument { Index = "20240304-7" }.GetDate());
            }
        }
    }
}
