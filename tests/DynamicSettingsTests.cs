using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CyveTor.Client.Win.Migrator.Tests
{
    [Collection(MigratedSampleCollection.Name)]
    public class DynamicSettingsTests
    {
        private readonly MigratedSample sample;

        public DynamicSettingsTests(MigratedSample sample)
        {
            this.sample = sample;
        }

        // The settings keys are hidden strings; they are written and read through the same call.
        private static string Key(int id) => StringResolver.GetString(id);

        private static JObject Settings(MigratorRun run)
        {
            using (var connection = run.OpenStore())
            {
                var command = connection.CreateCommand();
                command.CommandText = "select Content from Document_DynamicSettings";
                return (JObject)JObject.Parse((string)command.ExecuteScalar())["Values"];
            }
        }

        [Fact]
        public void Migrate_stores_the_servers_last_record_id_pinned_tags_and_shortcuts_in_the_settings()
        {
            var settings = Settings(sample.Run);
            var primary = settings[Key(5772)];
            Assert.Equal("https://time.example.com", (string)primary["Url"]);
            // The source keeps the password in its old cipher; the store keeps it protected for this user.
            Assert.Equal("pass994", new DpapiStringProtector().Unprotect((string)primary["Password"]));
            Assert.Equal(new[] { "https://old.example.com" }, settings[Key(5781)].Select(s => (string)s["Url"]));
            Assert.Equal(1200, (int)settings[Key(5861)]);
            Assert.Equal(new[] { "redesign", null }, settings[Key(5672)].Select(p => (string)p["Notes"]));
            Assert.Equal(new[] { "w", "m" }, settings[Key(5644)].Select(s => (string)s["Key"]));
        }

        [Theory]
        // No servers: neither the primary nor the others are stored.
        [InlineData("DELETE FROM Servers", null, 5772, 5781)]
        // No shortcuts: the settings keep no shortcut entry.
        [InlineData("DELETE FROM TagShortcuts", null, 5644)]
        // No pinned tags setting (null) leaves the key out; an empty list is stored as such.
        [InlineData("DELETE FROM Setting WHERE Name='PinnedTags'", null, 5672)]
        [InlineData("UPDATE Setting SET Value='{\"PinnedTags\":[]}' WHERE Name='PinnedTags'", "[]", 5672)]
        public void Migrate_leaves_out_what_the_source_lacks_and_keeps_the_rest(string sourceChange, string expected, params int[] keys)
        {
            using (var run = new MigratorRun().WithSampleSource())
            {
                run.ExecuteOnSource(sourceChange);
                Assert.Equal(0, run.Run("migrate"));
                var settings = Settings(run);
                Assert.All(keys, key => Assert.Equal(expected, settings[Key(key)]?.ToString(Newtonsoft.Json.Formatting.None)));
                Assert.Equal(1200, (int)settings[Key(5861)]);
            }
        }
    }
}
