// Stand-in for the maker's logging: warnings and errors go to standard error, scopes to the trace.
using System;
using Oblatix.ManicTime.Common.Logging;
using Oblatix.ManicTime.Shared;

namespace Oblatix.ManicTime.Common.Logging
{
    public enum LogSeverity
    {
        Warning,
        Error
    }

    public static class TextLogSink
    {
        public static void Log(LogSeverity severity, object entry)
        {
            Console.Error.WriteLine($"{severity}: {entry}");
        }
    }
}

namespace Oblatix.ManicTime.Common.Proxies.Interfaces.Logger
{
    public static class Logger
    {
        public static IDisposable BeginScope(string name, object data)
        {
            return OperationScope.Begin(name, data);
        }

        public static void Warning(string message)
        {
            TextLogSink.Log(LogSeverity.Warning, message);
        }
    }
}
