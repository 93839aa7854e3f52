/*
 * Prepares a migration and then finishes it. StartAsync reads the settings snapshot and works out
 * the database paths, and fails if the source file is missing. It then adds a MigrateConfiguration
 * to the Autofac container, runs SourceDatabaseUpgrader on the source and copies it to the
 * database directory with progress. Last, it points the Sqlite settings at a new temporary
 * database. StopAsync copies the temporary database into the configuration directory, and may
 * delete the source, only when MigrationStatus.Completed is set. It always disposes the progress
 * report. StopAsync reads the paths that StartAsync sets, so StartAsync must run first.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.StartupServices;
using CyveTor.Client.Win.Migrator.Infrastructure;
using CyveTor.Client.Win.Migrator.Infrastructure.ConsoleWriting;
using Shared.Storage.Sqlite;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    public class MigrateConfigurationStartupService : IStartupService
    {
        private const string SdfFileName = "ManicTime.sdf";
        private const string DatabaseFileName = "ManicTimeCore.db";

        private readonly GlobalAppSettings _appSettings;
        private readonly ISqliteConnectionStringFactory _sqliteConnectionStringFactory;
        private readonly IContainer _container;
        private readonly ProgressReport _progressReport;
        private readonly TempFileHandler _tempFileHandler;

        /// <summary>
        /// StartAsync fills these fields and StopAsync reads them back.
        /// </summary>
        private string _sourceDatabasePath;
        private string _targetDatabasePath;
        private string _configurationDatabasePath;
        private string _databasePassword;
        private string _temporaryDatabasePath;

        public MigrateConfigurationStartupService(
            GlobalAppSettings appSettings,
            ISqliteConnectionStringFactory sqliteConnectionStringFactory,
            IContainer container,
            ProgressReport progressReport,
            TempFileHandler tempFileHandler)
        {
            _appSettings = appSettings;
            _sqliteConnectionStringFactory = sqliteConnectionStringFactory;
            _container = container;
            _progressReport = progressReport;
            _tempFileHandler = tempFileHandler;
        }

        public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            IGlobalAppSettingsSnapshot snapshot = _appSettings.GetSnapshot();

            // If the setting is missing, ?. gives null and the default file name is used. That
            // name builds both the source path and the target path.
            string sourceFileName = snapshot[AppSettingKeys.SOURCE_DATABASE_FILE_NAME]?.ToString();
            if (sourceFileName == null)
            {
                sourceFileName = SdfFileName;
            }
            _sourceDatabasePath = Path.Combine(snapshot.ConfigurationDirectory, sourceFileName);
            _targetDatabasePath = Path.Combine(snapshot.DatabaseDirectory, GetDatabaseFileName(sourceFileName));
            _configurationDatabasePath = Path.Combine(snapshot.ConfigurationDirectory, DatabaseFileName);
            // Same naming as the target, but built from the core database file name. This is the
            // file the connection string points to, and the one StopAsync copies back.
            _temporaryDatabasePath = Path.Combine(snapshot.DatabaseDirectory, GetDatabaseFileName(DatabaseFileName));
            _databasePassword = snapshot[AppSettingKeys.BACKUP_PASSWORD]?.ToString();

            if (!File.Exists(_sourceDatabasePath))
            {
                MigratorConsoleWriter.Write(new ConsoleEntry.Error($"Source backup file '{_sourceDatabasePath}' does not exist"));
                return StartupServiceStartResult.Fail;
            }

            MigrateConfiguration configuration = new MigrateConfiguration(_sourceDatabasePath, _databasePassword);

            MigratorConsoleWriter.Write(new ConsoleEntry.Info("Upgrading source database..."));

            // Update adds the instance to the container that is already built, so services
            // resolved later can take MigrateConfiguration.
            ContainerBuilder containerBuilder = new ContainerBuilder();
            containerBuilder.RegisterInstance(configuration);
            containerBuilder.Update(_container);

            UpgradeSourceDatabase(configuration, cancellationToken);

            using (OperationScope.Begin("Migrating database", null))
            {
                Action<long> progress = _progressReport.Start(new FileInfo(_sourceDatabasePath).Length, 2);

                if (!Directory.Exists(snapshot.DatabaseDirectory))
                {
                    Directory.CreateDirectory(snapshot.DatabaseDirectory);
                }

                // Overwrite is true, so a target file left from an earlier run is replaced.
                await FileHelper.CopyAsync(_sourceDatabasePath, _targetDatabasePath, true, progress, cancellationToken).ConfigureAwait(false);
            }

            // Checked before the settings are touched, so a cancelled copy leaves the stored
            // provider and connection string as they were.
            cancellationToken.ThrowIfCancellationRequested();

            // Removed so that the connection string below names a new file, not one left from an
            // earlier run.
            if (File.Exists(_temporaryDatabasePath))
            {
                File.Delete(_temporaryDatabasePath);
            }

            string connectionString = _sqliteConnectionStringFactory.Create(_temporaryDatabasePath, "", true);

            // Getting the updater ignores cancellation; only the save honours the token.
            using (IGlobalAppSettingsUpdater updater = await _appSettings.BeginUpdate(CancellationToken.None).ConfigureAwait(false))
            {
                updater.SetValue("DatabaseProvider", "Sqlite");
                updater.SetValue("DatabaseConnectionString", connectionString);
                await updater.SaveAsync(cancellationToken).ConfigureAwait(false);
            }

            return StartupServiceStartResult.Success;
        }

        private void UpgradeSourceDatabase(MigrateConfiguration configuration, CancellationToken cancellationToken)
        {
            SourceDatabaseUpgrader.Upgrade(new SourceDatabaseUpgradeOptions(configuration.SourceDatabasePath, configuration.DatabasePassword), cancellationToken);
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            try
            {
                if (MigrationStatus.Completed)
                {
                    IGlobalAppSettingsSnapshot snapshot = _appSettings.GetSnapshot();
                    MigratorConsoleWriter.Write(new ConsoleEntry.Info("Copying migrated database..."));
                    // File.Copy without overwrite throws IOException if the core database already
                    // exists in the configuration directory. The finally block still disposes the
                    // progress report before the exception leaves the method.
                    File.Copy(_temporaryDatabasePath, _configurationDatabasePath);
                    // Boolean.Parse throws on any text other than "True" or "False", ignoring case; an
                    // unset flag keeps the source.
                    bool deleteSource = Boolean.Parse(snapshot[AppSettingKeys.DELETE_SOURCE_AFTER_MIGRATION]?.ToString() ?? Boolean.FalseString);

                    if (deleteSource)
                    {
                        MigratorConsoleWriter.Write(new ConsoleEntry.Info("Deleting source directory..."));
                        File.Delete(_sourceDatabasePath);
                    }

                    MigratorConsoleWriter.Write(new ConsoleEntry.Info("Migration complete."));
                }
            }
            finally
            {
                _progressReport.Dispose();
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Returns what _tempFileHandler.Combine gives for the name, with ".db" appended.
        /// </summary>
        private string GetDatabaseFileName(string name)
        {
            return _tempFileHandler.Combine(name) + ".db";
        }
    }
}
