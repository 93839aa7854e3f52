using System.IO;
using Xunit;

namespace CyveTor.Client.Win.Migrator.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void Migrate_without_a_source_file_prints_the_error_and_exits_1()
        {
            using (var run = new MigratorRun())
            {
                Assert.Equal(1, run.Run("migrate"));
                Assert.Contains("Source backup file '" + run.SourcePath + "' does not exist", run.Output);
                Assert.False(File.Exists(run.StorePath));
            }
        }
    }
}
