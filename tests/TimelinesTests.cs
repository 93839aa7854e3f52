/*
 * Checks timeline migration in two ways: two facts read the settings file and the store tables of
 * one shared migrated sample, and a theory calls the plugin helper directly on a hand-built server
 * timeline. The theory's cases differ only in the source address string.
 */
using System;
using System.IO;
using System.Linq;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CyveTor.Client.Win.Migrator.Tests
{
    /// <summary>
    /// The collection attribute makes xUnit pass one shared MigratedSample to this class, so both
    /// facts inspect the same migration run.
    /// </summary>
    [Collection(MigratedSampleCollection.Name)]
    public class TimelinesTests
    {
        private readonly MigratedSample sample;

        public TimelinesTests(MigratedSample sample)
        {
            this.sample = sample;
        }

        [Fact]
        public void Migrate_puts_the_data_folder_into_the_settings_and_the_database_id_into_the_store()
        {
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(sample.Run.ConfigurationDirectory, "settings.json")));
            Assert.Equal("/home/sample/TimeData", (string)settings["DataFolder"]);
            // Assert.Single fails on zero rows and on duplicates alike.
            Assert.Single(sample.Query("select Id from Document_StringPair where Id = '4f6c2a9e-7d51-4b8a-9c3e-2a1b5d7e8f90'"));
        }

        [Fact]
        public void Migrate_makes_one_view_timeline_with_its_plugin_values_per_accepted_source_timeline()
        {
            var views = sample.Query("select json_extract(Content, '$.MigratedId'), json_extract(Content, '$.TimelineKey'), json_extract(Content, '$.SourceAddress'), " +
                "json_extract(Content, '$.SchemaName'), json_extract(Content, '$.Properties.Subject') from Document_ViewTimeline");
            // Of the 13 sample timelines, 13 is deleted and 12 has an address the server helper rejects.
            Assert.Equal(new long[] { 1, 2, 3, 4, 5, 7, 8, 9, 10, 11, 14 }, views.Select(v => (long)v[0]).OrderBy(id => id));
            // The timeline key is generated during migration, so the expected array reuses the
            // actual value and the next assertion checks only that it is non-empty.
            var outlook = views.Single(v => (long)v[0] == 4);
            Assert.Equal(new object[] { 4L, outlook[1], "outlook:calendar", "Calendar", "Weekly planning" }, outlook);
            Assert.False(string.IsNullOrEmpty((string)outlook[1]));
            // Timeline 14's key and address come from its server address, and json_extract yields
            // DBNull because it has no Subject property.
            Assert.Equal(new object[] { 14L, "sample@example.com", "https://time.example.com#sample@example.com", "Calendar", DBNull.Value },
                views.Single(v => (long)v[0] == 14));
        }

        [Theory]
        [InlineData("1#calendar-key#pc", true, "https://time.example.com#calendar-key")]
        [InlineData("not-a-server-address", false, null)]
        [InlineData("1#calendar-key#pc#more", false, null)]
        [InlineData("x#calendar-key#pc", false, null)]
        [InlineData("2#calendar-key#pc", false, null)]
        [InlineData("1#no-such-key#pc", false, null)]
        public void A_server_timeline_is_accepted_and_readdressed_only_for_a_known_server_and_an_already_migrated_key(string address, bool accepted, string newAddress)
        {
            // Only server 1 and the key "calendar-key" are known, so the rejected cases cover a
            // malformed address, an extra part, a non-numeric or unknown server number, and an
            // unmigrated key.
            var info = new MigrationInfo();
            info.Servers[1] = "https://time.example.com";
            info.ViewTimelines.Add(new ViewTimeline { TimelineKey = "calendar-key" });
            var timeline = new SourceTimeline(14, "Calendar", "6", 14, "Calendar", "ServerTimeline", address, 300000, null);

            Assert.Equal(accepted, TimelinePluginsHelper.MigrateTargetValues(timeline, "new-key", info, out var key, out var sourceAddress, out var schemaName, out var properties));
            if (accepted)
            {
                // For an accepted address, the key is taken from the address rather than the
                // "new-key" argument, and properties stay null.
                Assert.Equal(new object[] { "calendar-key", newAddress, "Calendar", null }, new object[] { key, sourceAddress, schemaName, properties });
            }
        }
    }
}
