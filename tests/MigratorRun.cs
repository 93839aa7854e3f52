/*
 * Runs the migrator program inside the test process, in a configuration directory of its own under
 * the temp folder. Tests build an SQLite source file there with the sample script or their own
 * SQL, then call Run or RunCancelled. Capture points the environment variable and Console.Out at
 * this run and restores both afterwards, and OpenStore reads the store the program wrote. Capture
 * changes state shared by the whole process, so the assembly attribute below stops tests from
 * running in parallel.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyveTor.Client.Win.Migrator.Tests
{
    /// <summary>
    /// Runs the program as its user does, in a configuration directory of its own, and keeps what it printed.
    /// </summary>
    public sealed class MigratorRun : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form is 32 hex digits without hyphens, so each instance gets its own
        /// directory and never sees another run's files.
        /// </summary>
        public string ConfigurationDirectory { get; } = Path.Combine(Path.GetTempPath(), "migrator-test-" + Guid.NewGuid().ToString("N"));

        public MigratorRun()
        {
            Directory.CreateDirectory(ConfigurationDirectory);
        }

        /// <summary>
        /// The file names come from the private constants of MigrateConfigurationStartupService, so
        /// tests follow any rename in the program. GetRawConstantValue only works on const fields.
        /// </summary>
        public string SourcePath => Path.Combine(ConfigurationDirectory, FileName("SdfFileName"));

        public string StorePath => Path.Combine(ConfigurationDirectory, FileName("DatabaseFileName"));

        // The file names the program uses, as MigrateConfigurationStartupService names them.
        private static string FileName(string constant) =>
            (string)typeof(Commands.Migrate.MigrateConfigurationStartupService).GetField(constant, BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();

        /// <summary>Makes the source file from the sample script, as the README does with sqlite3.</summary>
        public MigratorRun WithSampleSource()
        {
            // The script is looked up under stubs in the first ancestor of the test binaries'
            // folder that has one.
            ExecuteOnSource(File.ReadAllText(Path.Combine(FindRepository(), "stubs", "sample-source.sql")));
            return this;
        }

        /// <summary>Runs SQL on the source file (made if missing).</summary>
        public void ExecuteOnSource(string sql)
        {
            // Pooling=False closes the file when the connection is disposed, so the program can
            // open it and Dispose can delete the directory. Opening with the default mode creates
            // the file if it is missing.
            using (var connection = new SqliteConnection("Data Source=" + SourcePath + ";Pooling=False"))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        public int Run(params string[] args)
        {
            // Main is private and static, so it is found by reflection. Invoke wraps anything Main
            // throws in a TargetInvocationException.
            var main = typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            return Capture(() => (int)main.Invoke(null, new object[] { args }));
        }

        /// <summary>Starts the command as Main does, with a token already cancelled (Ctrl+C).</summary>
        public int RunCancelled(params string[] args)
        {
            // GetResult blocks until the command ends and rethrows its exception unwrapped.
            return Capture(() => CommandRunner.Run(args, new CancellationToken(true)).GetAwaiter().GetResult());
        }

        private int Capture(Func<int> run)
        {
            // Each run stands for a new process.
            MigrationStatus.Completed = false;
            var output = new StringWriter();
            var console = Console.Out;
            // The previous value is saved here and is null when the variable was unset. Setting it
            // back to null in the finally block removes the variable again.
            var directory = Environment.GetEnvironmentVariable("CYVETOR_CONFIGURATION_DIRECTORY");
            Environment.SetEnvironmentVariable("CYVETOR_CONFIGURATION_DIRECTORY", ConfigurationDirectory);
            Console.SetOut(output);
            // The finally block restores the console and the variable even when the run throws, so
            // later tests are not affected, and Output still records what was printed.
            try
            {
                return run();
            }
            finally
            {
                Console.SetOut(console);
                Environment.SetEnvironmentVariable("CYVETOR_CONFIGURATION_DIRECTORY", directory);
                Output = output.ToString();
            }
        }

        public string Output { get; private set; }

        public SqliteConnection OpenStore()
        {
            var connection = new SqliteConnection("Data Source=" + StorePath + ";Mode=ReadOnly;Pooling=False");
            // ReadOnly mode keeps tests from changing the store, and opening throws if the program
            // wrote no store. The caller disposes the connection.
            connection.Open();
            return connection;
        }

        private static string FindRepository()
        {
            var directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(directory.FullName, "stubs")))
                directory = directory.Parent;
            return directory.FullName;
        }

        public void Dispose()
        {
            // An IOException, such as a file still held open, leaves the directory behind without
            // failing the test.
            try { Directory.Delete(ConfigurationDirectory, true); } catch (IOException) { }
        }
    }
}
