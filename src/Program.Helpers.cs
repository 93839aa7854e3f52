using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Builder;
using CyveTor.Client.Win.Migrator.Infrastructure.ConsoleWriting;
using Oblatix.ManicTime.Shared.AppSettings;
using Shared.Storage.DocumentDb;
using Shared.Storage.Sqlite.DocumentDb;
using Shared.Storage.Sqlite.Sequences;

// One-method helpers of Program and MigratorModule.

internal static class ConfigurationLoader
{
    // Nothing to load up front: the settings are read from their file when first used.
    public static void Load() { }
}

internal static class ElapsedTimeRegistrar { public static void Register(Func<TimeSpan> elapsed) => LogWriter.Write(elapsed().ToString(), Array.Empty<object>()); }

internal static class LogWriter { public static void Write(string format, object[] args) => Trace.WriteLine(string.Format(format, args)); }

internal static class ConsoleReset { public static void Reset() => Console.ResetColor(); }

internal static class ConsoleEntryWriter { public static void Write(ConsoleEntry entry) => MigratorConsoleWriter.Write(entry); }

// The download mark (Zone.Identifier stream) of the bundled file, removed before it is loaded.
internal static class DownloadMark
{
    public static bool Exists(string path) => File.Exists(path + ":Zone.Identifier");

    public static void Remove(string path) => File.Delete(path + ":Zone.Identifier");
}

internal static class RegistrationWrapper { public static void Wrap<T>(IRegistrationBuilder<T, ConcreteReflectionActivatorData, SingleRegistrationStyle> registration) => registration.AsSelf(); }

internal static class ComponentRegistrar { public static void Configure(IRegistrationBuilder<SqlDocumentDatabase, SimpleActivatorData, SingleRegistrationStyle> registration) => registration.AsSelf().As<DocumentDatabase>().SingleInstance(); }

internal static class AppSettingsSnapshotProvider { public static IGlobalAppSettingsSnapshot GetSnapshot(GlobalAppSettings settings) => settings.GetSnapshot(); }

internal static class DatabaseFactory { public static SqlDocumentDatabase Create(SqliteDocumentDatabaseProvider provider, SqliteSequence sequence) => new SqlDocumentDatabase(provider, sequence); }

internal static class TargetCoreRegistrar { public static void Configure<T>(IRegistrationBuilder<T, ConcreteReflectionActivatorData, SingleRegistrationStyle> registration) => registration.AsSelf().SingleInstance(); }

internal static class StatisticsRegistrar { public static void Configure<T>(IRegistrationBuilder<T, ConcreteReflectionActivatorData, SingleRegistrationStyle> registration) => registration.AsSelf().SingleInstance(); }

internal static class TimesheetRegistrar { public static void Configure<T>(IRegistrationBuilder<T, ConcreteReflectionActivatorData, SingleRegistrationStyle> registration) => registration.AsSelf().SingleInstance(); }

internal static class SettingsRegistrar { public static void Configure<T>(IRegistrationBuilder<T, ConcreteReflectionActivatorData, SingleRegistrationStyle> registration) => registration.AsSelf().SingleInstance(); }

internal static class LastActiveTagRegistrar { public static void Configure<T>(IRegistrationBuilder<T, ConcreteReflectionActivatorData, SingleRegistrationStyle> registration) => registration.AsSelf().SingleInstance(); }

internal static class RecentSearchesRegistrar { public static void Configure<T>(IRegistrationBuilder<T, ConcreteReflectionActivatorData, SingleRegistrationStyle> registration) => registration.AsSelf().SingleInstance(); }

internal static class QuickBooksSettingsRegistrar { public static void Configure<T>(IRegistrationBuilder<T, ConcreteReflectionActivatorData, SingleRegistrationStyle> registration) => registration.AsSelf().SingleInstance(); }

internal static class TagSourceInstanceRegistrar { public static void Configure<T>(IRegistrationBuilder<T, ConcreteReflectionActivatorData, SingleRegistrationStyle> registration) => registration.AsSelf().SingleInstance(); }

internal static class TagCombinationRegistrar { public static void Configure<T>(IRegistrationBuilder<T, ConcreteReflectionActivatorData, SingleRegistrationStyle> registration) => registration.AsSelf().SingleInstance(); }

internal static class ProgressReportRegistrar { public static void Configure<T>(IRegistrationBuilder<T, ConcreteReflectionActivatorData, SingleRegistrationStyle> registration) => registration.AsSelf().SingleInstance(); }
