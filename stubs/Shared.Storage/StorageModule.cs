// Stands in for the maker's storage library: registers its services.
using Autofac;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Sqlite;
using Shared.Storage.Sqlite.DocumentDb;
using Shared.Storage.Sqlite.Sequences;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;

namespace Shared.Storage
{
    public class StorageModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // One provider for all, so the store StorageConfigurationService sets is the one every service opens.
            builder.RegisterType<SqliteDatabaseProvider>().AsSelf().As<ISqliteDatabaseProvider>().SingleInstance();
            builder.RegisterType<SqliteConnectionStringFactory>().As<ISqliteConnectionStringFactory>().SingleInstance();
            builder.RegisterType<SqliteSqlDatabaseProvider>().AsSelf().SingleInstance();
            builder.RegisterType<SqliteDocumentDatabaseProvider>().AsSelf().SingleInstance();
            builder.RegisterType<SqliteSequence>().AsSelf().SingleInstance();
            builder.RegisterType<SqliteTimelineDatabaseProvider>().As<ISqlTimelineDatabaseProvider>().SingleInstance();
            builder.RegisterType<TimelineService>().As<ITimelineService>().SingleInstance();
            builder.RegisterType<SqliteChangeLogEntityKeyIndexDatabase>().As<IChangeLogEntityKeyIndexDatabase>().SingleInstance();
        }
    }
}
