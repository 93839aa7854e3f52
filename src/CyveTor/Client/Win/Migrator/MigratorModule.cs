/*
 * Autofac module that wires the migrator's services. Most storage databases are registered with
 * SingleInstance, so every consumer shares one object per container. The settings snapshot is
 * produced from GlobalAppSettings on each resolve. The document database is built by hand from its
 * SQLite provider and sequence and exposed as two service types.
 */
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
    public class MigratorModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Without SingleInstance, each resolve creates a new controller.
            builder.RegisterType<ApplicationController>().AsSelf();
            // A lambda registration defaults to a new instance per dependency, so each resolve
            // takes a fresh snapshot.
            builder.Register<IGlobalAppSettingsSnapshot>(c => c.Resolve<GlobalAppSettings>().GetSnapshot());
            // SingleInstance makes requests for SqlDocumentDatabase and DocumentDatabase return
            // the same object.
            builder.Register(c => new SqlDocumentDatabase(c.Resolve<SqliteDocumentDatabaseProvider>(), c.Resolve<SqliteSequence>())).AsSelf().As<DocumentDatabase>().SingleInstance();
            builder.RegisterType<TargetCoreDatabase>().AsSelf().SingleInstance();
            builder.RegisterType<StatisticsDatabase>().AsSelf().SingleInstance();
            builder.RegisterType<TimesheetDatabase>().AsSelf().SingleInstance();
            builder.RegisterType<SettingsDatabase>().AsSelf().SingleInstance();
            builder.RegisterType<LastActiveTagDatabase>().AsSelf().SingleInstance();
            builder.RegisterType<RecentSearchesDatabase>().AsSelf().SingleInstance();
            builder.RegisterType<QuickBooksSettingsDatabase>().AsSelf().SingleInstance();
            builder.RegisterType<TagSourceInstanceDatabase>().AsSelf().SingleInstance();
            builder.RegisterType<TagCombinationListDatabase>().AsSelf().SingleInstance();
            // DpapiStringProtector is exposed only as IStringProtector, so requests for the
            // concrete type are not served by this registration.
            builder.RegisterType<DpapiStringProtector>().As<IStringProtector>();
            // Shared so every consumer reports progress into one object.
            builder.RegisterType<ProgressReport>().AsSelf().SingleInstance();
        }
    }
}
