/*
 * Checks how the migrator starts. No command or an unknown one prints help naming migrate and
 * exits 1, and a cancelled migrate exits 1 without leaving a store.
 */
using System.IO;
using Xunit;

namespace CyveTor.Client.Win.Migrator.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The empty InlineData runs the test with no arguments at all.
        /// </summary>
        [Theory]
        [InlineData]
        [InlineData("unknown")]
        public void A_missing_or_unknown_command_prints_help_and_exits_1(params string[] args)
        {
            using (var run = new MigratorRun())
            {
                Assert.Equal(1, run.Run(args));
                Assert.Contains("migrate", run.Output);
            }
        }

        [Fact]
        public void A_cancelled_migrate_stops_and_exits_1()
        {
            using (var run = new MigratorRun().WithSampleSource())
            {
                Assert.Equal(1, run.RunCancelled("migrate"));
                Assert.False(File.Exists(run.StorePath));
            }
        }
    }
}
