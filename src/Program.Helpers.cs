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

internal static class StopwatchFactory { public static Stopwatch StartNew() => Stopwatch.StartNew(); }

internal static class AppDomainHooks { public static void AddAssemblyResolve(AppDomain domain, ResolveEventHandler handler) => domain.AssemblyResolve += handler; }

internal static class AppDomainProvider { public static AppDomain GetCurrentDomain() => AppDomain.CurrentDomain; }

internal static class CancellationSourceFactory { public static CancellationTokenSource Create() => new CancellationTokenSource(); }

internal static class ConsoleHooks { public static void AddCancelKeyPress(ConsoleCancelEventHandler handler) => Console.CancelKeyPress += handler; }

internal static class CancelArgsHandler { public static void SetCancel(ConsoleCancelEventArgs args, bool cancel) => args.Cancel = cancel; }

internal static class CancelSourceDisposer { public static void Cancel(CancellationTokenSource source) => source.Cancel(); }

internal static class ExitCodes { public static int GetResult(Task<int> task) => task.GetAwaiter().GetResult(); }

internal static class CancellationHandlers { public static CancellationToken GetToken(CancellationTokenSource source) => source.Token; }

internal static class ElapsedTimeRegistrar { public static void Register(Func<TimeSpan> elapsed) => LogWriter.Write(elapsed().ToString(), Array.Empty<object>()); }

internal static class ElapsedReader { public static TimeSpan Read(Stopwatch stopwatch) => stopwatch.Elapsed; }

internal static class LogWriter { public static void Write(string format, object[] args) => Trace.WriteLine(string.Format(format, args)); }

internal static class MessageFormatter { public static string Format(string format, object arg) => string.Format(format, arg); }

internal static class ConsoleReset { public static void Reset() => Console.ResetColor(); }

internal static class StringMatcher { public static bool EqualsIgnoreCase(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

internal static class AssemblyNameReader { public static string GetName(ResolveEventArgs args) => args.Name; }

internal static class RequestingAssemblyReader { public static Assembly GetRequestingAssembly(ResolveEventArgs args) => args.RequestingAssembly; }

internal static class AssemblyPathReader { public static string GetLocation(Assembly assembly) => assembly.Location; }

internal static class ErrorInfoBuilder { public static string Build(string format, string name, string location, Exception ex) => string.Format(format, name, location, ex); }

internal static class ErrorInfoFormatter { public static ConsoleEntry Format(string text) => new ConsoleEntry.Error(text); }

internal static class ConsoleEntryWriter { public static void Write(ConsoleEntry entry) => MigratorConsoleWriter.Write(entry); }

internal static class PathCombiner { public static string Combine(string path1, string path2) => Path.Combine(path1, path2); }

internal static class FileNameBuilder { public static string Build(string format, string name) => string.Format(format, name); }

internal static class FileInfoFactory { public static FileInfo Create(string path) => new FileInfo(path); }

internal static class FileExistenceChecker { public static bool Exists(FileInfo file) => file.Exists; }

internal static class FilePathReader { public static string GetFullName(FileInfo file) => file.FullName; }

internal static class FileNotFoundErrorFactory { public static FileNotFoundException Create(string path) => new FileNotFoundException(path, path); }

// The download mark (Zone.Identifier stream) of the bundled file, removed before it is loaded.
internal static class FileAttributeChecker { public static bool Check(string path) => File.Exists(path + ":Zone.Identifier"); }

internal static class FileDeleter { public static void Delete(string path) => File.Delete(path + ":Zone.Identifier"); }

internal static class AssemblyFromFileLoader { public static Assembly Load(string path) => Assembly.LoadFrom(path); }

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
