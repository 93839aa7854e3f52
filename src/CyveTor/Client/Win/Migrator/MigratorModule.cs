using Autofac;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource;
using Shared.Storage.AppSettings;
using Shared.Storage.DocumentDb;
using Shared.Storage.QuickBooksSettings;
using Shared.Storage.Sqlite.DocumentDb;
using Shared.Storage.Sqlite.Sequences;
using Shared.Storage.Timesheets;
using Oblatix.ManicTime.Shared.AppSettings;

namespace CyveTor.Client.Win.Migrator
{
    /// <summary>
    /// Autofac module that registers the migrator's controller, settings snapshot and every data
    /// store the migration reads or writes.
    /// </summary>
    public class MigratorModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            RegistrationWrapper.Wrap(builder.RegisterType<ApplicationController>());
            // The settings snapshot is taken from GlobalAppSettings when it is resolved, so it
            // reflects the settings at that moment, not later changes.
            builder.Register<IGlobalAppSettingsSnapshot>(c => AppSettingsSnapshotProvider.GetSnapshot(c.Resolve<GlobalAppSettings>()));
            // The document database is built by a factory delegate from the SQLite provider and
            // sequence, so both must be registered in the container.
            ComponentRegistrar.Configure(builder.Register<SqlDocumentDatabase>(c => DatabaseFactory.Create(c.Resolve<SqliteDocumentDatabaseProvider>(), c.Resolve<SqliteSequence>())));
            TargetCoreRegistrar.Configure(builder.RegisterType<TargetCoreDatabase>());
            StatisticsRegistrar.Configure(builder.RegisterType<StatisticsDatabase>());
            TimesheetRegistrar.Configure(builder.RegisterType<TimesheetDatabase>());
            SettingsRegistrar.Configure(builder.RegisterType<SettingsDatabase>());
            LastActiveTagRegistrar.Configure(builder.RegisterType<LastActiveTagDatabase>());
            RecentSearchesRegistrar.Configure(builder.RegisterType<RecentSearchesDatabase>());
            QuickBooksSettingsRegistrar.Configure(builder.RegisterType<QuickBooksSettingsDatabase>());
            TagSourceInstanceRegistrar.Configure(builder.RegisterType<TagSourceInstanceDatabase>());
            TagCombinationRegistrar.Configure(builder.RegisterType<TagCombinationListDatabase>());
            // DpapiStringProtector is exposed only as AuxiliaryDependencyType, so requests for the
            // concrete type are not served by this registration.
            builder.RegisterType<DpapiStringProtector>().As<AuxiliaryDependencyType>();
            ProgressReportRegistrar.Configure(builder.RegisterType<ProgressReport>());
        }
    }
}
