// Stand-in for the maker's shared helpers: folders, temp files, operation scopes and the dynamic settings bag.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Oblatix.ManicTime.Shared
{
    public class Directories
    {
        // Overrides the configuration folder (settings.json, the source database, the migrated store).
        public const string ConfigurationDirectoryVariable = "CYVETOR_CONFIGURATION_DIRECTORY";

        public Directories(string configurationFolder)
        {
            ConfigurationFolder = configurationFolder;
        }

        public static Directories Default
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable(ConfigurationDirectoryVariable);
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CyveTor");
                return new Directories(folder);
            }
        }

        public string ConfigurationFolder { get; }

        // The databases live beside the settings.
        public string DataFolder => ConfigurationFolder;
    }

    // Settings bag; With returns a copy holding the key, so a value passed around is never changed.
    public class DynamicSettings
    {
        private readonly Dictionary<string, object> values;

        public DynamicSettings()
            : this(new Dictionary<string, object>())
        {
        }

        private DynamicSettings(Dictionary<string, object> values)
        {
            this.values = values;
        }

        public IReadOnlyDictionary<string, object> Values => values;

        public DynamicSettings With(string key, object value)
        {
            return new DynamicSettings(new Dictionary<string, object>(values) { [key] = value });
        }
    }

    public class TempFileHandler
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "CyveTor-" + Guid.NewGuid().ToString("N"));

        public string Combine(string name)
        {
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }
    }

    public sealed class OperationScope : IDisposable
    {
        private readonly string name;
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        private OperationScope(string name)
        {
            this.name = name;
        }

        public static IDisposable Begin(string name, object data)
        {
            Trace.WriteLine($"Begin {name} {data}");
            return new OperationScope(name);
        }

        public void Dispose()
        {
            Trace.WriteLine($"End {name} ({stopwatch.ElapsedMilliseconds} ms)");
        }
    }

    public static class DictionaryExtensions
    {
        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> items)
        {
            foreach (var item in items)
                dictionary.Add(item.Key, item.Value);
        }
    }
}
