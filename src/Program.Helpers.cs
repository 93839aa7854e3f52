using System;
using System.Diagnostics;
using System.IO;

// One-method helpers of Program.

internal static class ConfigurationLoader
{
    // Nothing to load up front: the settings are read from their file when first used.
    public static void Load() { }
}

internal static class ElapsedTimeRegistrar { public static void Register(Func<TimeSpan> elapsed) => LogWriter.Write(elapsed().ToString(), Array.Empty<object>()); }

internal static class LogWriter { public static void Write(string format, object[] args) => Trace.WriteLine(string.Format(format, args)); }

internal static class ConsoleReset { public static void Reset() => Console.ResetColor(); }

// The download mark (Zone.Identifier stream) of the bundled file, removed before it is loaded.
internal static class DownloadMark
{
    public static bool Exists(string path) => File.Exists(path + ":Zone.Identifier");

    public static void Remove(string path) => File.Delete(path + ":Zone.Identifier");
}
