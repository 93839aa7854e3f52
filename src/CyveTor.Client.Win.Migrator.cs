/*
 * Entry point for a console tool. The static constructor loads configuration and starts a
 * stopwatch before Main runs. Main hooks assembly resolution, turns Ctrl+C into a cancellation
 * token, runs the commands, and returns their result as the exit code. The resolver handles one
 * assembly name, loading it from a fixed directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using CyveTor.Client.Win.Migrator.Infrastructure.ConsoleWriting;

internal class Program
{
    private static readonly Stopwatch stopwatch;

    private static bool reportOnExit;

    /// <summary>
    /// Runs before Main, so configuration and timing start before any command code.
    /// </summary>
    static Program()
    {
        ConfigurationLoader.Load();
        stopwatch = Stopwatch.StartNew();
    }

    private static int Main(string[] args)
    {
        int result = 0;
        CancellationTokenSource cancellationSource;
        AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        cancellationSource = new CancellationTokenSource();
        Console.CancelKeyPress += (sender, eventArgs) =>
        {
            // Cancelling the event keeps the process alive, so commands can see the token and
            // still return a result.
            eventArgs.Cancel = true;
            cancellationSource.Cancel();
        };
        // Blocks on the async run, and the returned int becomes the process exit code.
        result = CommandRunner.Run(args, cancellationSource.Token).GetAwaiter().GetResult();
        if (reportOnExit)
        {
            ElapsedTimeRegistrar.Register(() => stopwatch.Elapsed);
            LogWriter.Write(string.Format(StringResolver.GetString(4768), result), Array.Empty<object>());
            ConsoleReset.Reset();
        }
        return result;
    }

    private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
    {
        try
        {
            if (string.Equals(args.Name, StringResolver.GetString(4933), StringComparison.OrdinalIgnoreCase))
            {
                return LoadAssembly();
            }
            // Returning null for other names leaves the runtime's normal resolution failure in
            // place.
            return null;
        }
        catch (Exception ex)
        {
            MigratorConsoleWriter.Write(new ConsoleEntry.Error(string.Format(StringResolver.GetString(4959), args.Name, args.RequestingAssembly?.Location, ex)));
            // The error goes to the console instead of propagating, so the load just counts as
            // unresolved.
            return null;
        }
    }

    private static Assembly LoadAssembly()
    {
        string directory = Path.Combine(StringResolver.GetString(4865), StringResolver.GetString(4873));
        string assemblyName = StringResolver.GetString(4880);
        FileInfo file = new FileInfo(Path.Combine(directory, string.Format(StringResolver.GetString(4918), assemblyName)));
        if (!file.Exists)
        {
            // Caught by OnAssemblyResolve, which logs it.
            throw new FileNotFoundException(file.FullName, file.FullName);
        }
        if (DownloadMark.Exists(file.FullName))
        {
            DownloadMark.Remove(file.FullName);
        }
        return Assembly.LoadFrom(file.FullName);
    }
}
