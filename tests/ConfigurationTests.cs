/*
 * Checks the migrate command from start to end. The shared migrated sample must have exited 0,
 * printed its progress and left both the source and the new store on disk, with settings.json
 * pointing at a Sqlite store. Separate runs cover a missing source, a source that another reader
 * holds open, and deleting the source when the settings ask for it.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CyveTor.Client.Win.Migrator.Tests
{
    [Collection(MigratedSampleCollection.Name)]
    public class ConfigurationTests
    {
        private readonly MigratedSample sample;

        public ConfigurationTests(MigratedSample sample)
        {
            this.sample = sample;
        }

        [Fact]
        public void Migrate_upgrades_and_copies_the_source_points_the_settings_at_the_new_store_and_finishes()
        {
            Assert.Equal(0, sample.ExitCode);
            Assert.Contains("Upgrading source database...", sample.Run.Output);
            Assert.Contains(" 100%", sample.Run.Output);
            Assert.Contains("Migration complete.", sample.Run.Output);
            Assert.True(File.Exists(sample.Run.StorePath));
            // Without the delete setting, the source file stays where it was.
            Assert.True(File.Exists(sample.Run.SourcePath));
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(sample.Run.ConfigurationDirectory, "settings.json")));
            Assert.Equal("Sqlite", (string)settings["DatabaseProvider"]);
            Assert.Contains(".db", (string)settings["DatabaseConnectionString"]);
        }

        [Fact]
        public void Migrate_without_a_source_file_prints_the_error_and_exits_1()
        {
            using (var run = new MigratorRun())
            {
                Assert.Equal(1, run.Run("migrate"));
                Assert.Contains("Source backup file '" + run.SourcePath + "' does not exist", run.Output);
                // A failed run must not leave a half-made store behind.
                Assert.False(File.Exists(run.StorePath));
            }
        }

        [Fact]
        public void Migrate_copies_a_source_that_another_reader_holds_open()
        {
            // The open handle shares read access only, so the migrator must copy the source
            // without asking for write access or sole use.
            using (var run = new MigratorRun().WithSampleSource())
            using (File.Open(run.SourcePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.Equal(0, run.Run("migrate"));
                Assert.Contains("Migration complete.", run.Output);
            }
        }

        [Fact]
        public void Migrate_deletes_the_source_when_the_settings_say_so()
        {
            using (var run = new MigratorRun().WithSampleSource())
            {
                // Written before the run, so this file is what the migrator reads as its settings.
                File.WriteAllText(Path.Combine(run.ConfigurationDirectory, "settings.json"), "{\"DeleteSourceAfterMigration\":true}");
                Assert.Equal(0, run.Run("migrate"));
                Assert.False(File.Exists(run.SourcePath));
                Assert.True(File.Exists(run.StorePath));
            }
        }
    }
}
