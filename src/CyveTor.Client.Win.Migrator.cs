using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

internal class Program
{
    private static readonly Stopwatch stopwatch;

    private static bool reportOnExit;

    /// <summary>
    /// The stopwatch starts in the static constructor, so the elapsed time includes configuration
    /// loading.
    /// </summary>
    static Program()
    {
        ConfigurationLoader.Load();
        stopwatch = StopwatchFactory.StartNew();
    }

    private static int Main(string[] args)
    {
        int result = 0;
        CancellationTokenSource cancellationSource;
        // The resolve hook is attached before argument parsing runs, so the bundled library can
        // load on first use.
        AppDomainHooks.AddAssemblyResolve(AppDomainProvider.GetCurrentDomain(), new ResolveEventHandler(OnAssemblyResolve));
        cancellationSource = CancellationSourceFactory.Create();
        ConsoleHooks.AddCancelKeyPress(new ConsoleCancelEventHandler((sender, eventArgs) =>
        {
            // Setting Cancel keeps the process alive after Ctrl+C, letting the running command
            // stop through the token and still return an exit code.
            CancelArgsHandler.SetCancel(eventArgs, true);
            CancelSourceDisposer.Cancel(cancellationSource);
        }));
        result = ExitCodes.GetResult(ArgumentParser.Run(args, CancellationHandlers.GetToken(cancellationSource)));
        // The elapsed time and exit code are logged only when reportOnExit is set; nothing in this
        // file sets it.
        if (reportOnExit)
        {
            ElapsedTimeRegistrar.Register(() => ElapsedReader.Read(stopwatch));
            LogWriter.Write(MessageFormatter.Format(StringResolver.GetString(4768), (object)result), Array.Empty<object>());
            ConsoleReset.Reset();
        }
        return result;
    }

    /// <summary>
    /// Returns null for every other assembly name, and also when loading fails, so normal
    /// resolution continues.
    /// </summary>
    private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
    {
        try
        {
            if (StringMatcher.EqualsIgnoreCase(AssemblyNameReader.GetName(args), StringResolver.GetString(4933)))
            {
                return LoadAssembly();
            }
            return null;
        }
        catch (Exception ex)
        {
            string format = StringResolver.GetString(4959);
            string name = AssemblyNameReader.GetName(args);
            Assembly requestingAssembly = RequestingAssemblyReader.GetRequestingAssembly(args);
            string requestingLocation = requestingAssembly == null ? null : AssemblyPathReader.GetLocation(requestingAssembly);
            // Failures are written to the console rather than rethrown, because an exception here
            // would surface as a load error elsewhere.
            ConsoleEntryWriter.Write(ErrorInfoFormatter.Format(ErrorInfoBuilder.Build(format, name, requestingLocation, ex)));
            return null;
        }
    }

    private static Assembly LoadAssembly()
    {
        string directory = PathCombiner.Combine(StringResolver.GetString(4865), StringResolver.GetString(4873));
        string assemblyName = StringResolver.GetString(4880);
        FileInfo file = FileInfoFactory.Create(PathCombiner.Combine(directory, FileNameBuilder.Build(StringResolver.GetString(4918), assemblyName)));
        // A missing file throws with its full path, which the resolve handler catches and logs.
        if (!FileExistenceChecker.Exists(file))
        {
            throw FileNotFoundErrorFactory.Create(FilePathReader.GetFullName(file));
        }
        if (FileAttributeChecker.Check(FilePathReader.GetFullName(file)))
        {
            FileDeleter.Delete(FilePathReader.GetFullName(file));
        }
        return AssemblyFromFileLoader.Load(FilePathReader.GetFullName(file));
    }
}
