/*
 * Writes each entry on its own timestamped line. The lock keeps lines from concurrent callers from
 * mixing. CreateDate is shown in local time using the culture's long time pattern, for example
 * 14:05:09.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Infrastructure.ConsoleWriting
{
    public static class MigratorConsoleWriter
    {
        private static readonly object _lock = new object();

        public static void Write(ConsoleEntry entry)
        {
            lock (_lock)
            {
                Console.WriteLine(entry.CreateDate.ToLocalTime().ToString("T") + " " + entry.ToConsoleString());
            }
        }
    }
}
