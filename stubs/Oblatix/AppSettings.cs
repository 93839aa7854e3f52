// Stand-in for the maker's application settings: plain JSON in <configuration directory>/settings.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Oblatix.ManicTime.Shared.AppSettings
{
    public static class AppSettingKeys
    {
        public const string BACKUP_PASSWORD = "BackupPassword";
        public const string SOURCE_DATABASE_FILE_NAME = "SourceDatabaseFileName";
        public const string DELETE_SOURCE_AFTER_MIGRATION = "DeleteSourceAfterMigration";
    }

    public interface IGlobalAppSettingsSnapshot
    {
        // Null when the key is not set; otherwise the value as JSON gives it (string, bool, long, ...).
        object this[string key] { get; }

        string ConfigurationDirectory { get; }

        string DatabaseDirectory { get; }
    }

    public interface IGlobalAppSettingsUpdater : IDisposable
    {
        void SetValue(string key, object value);

        Task SaveAsync(CancellationToken cancellationToken);
    }

    public class GlobalAppSettings
    {
        private const string FileName = "settings.json";

        private readonly Directories directories = Directories.Default;
        private readonly SemaphoreSlim updateLock = new SemaphoreSlim(1, 1);
        private Dictionary<string, object> values;

        private string FilePath => Path.Combine(directories.ConfigurationFolder, FileName);

        public IGlobalAppSettingsSnapshot GetSnapshot()
        {
            return new Snapshot(directories, Load());
        }

        // One update at a time; the updater holds the lock until it is disposed.
        public async Task<IGlobalAppSettingsUpdater> BeginUpdate(CancellationToken cancellationToken)
        {
            await updateLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            return new Updater(this);
        }

        private Dictionary<string, object> Load()
        {
            if (values == null)
            {
                values = File.Exists(FilePath)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None })
                    : new Dictionary<string, object>();
            }

            return values;
        }

        private class Snapshot : IGlobalAppSettingsSnapshot
        {
            private readonly Directories directories;
            private readonly Dictionary<string, object> values;

            public Snapshot(Directories directories, Dictionary<string, object> values)
            {
                this.directories = directories;
                this.values = values;
            }

            public object this[string key] => values.TryGetValue(key, out var value) ? value : null;

            public string ConfigurationDirectory => directories.ConfigurationFolder;

            public string DatabaseDirectory => directories.DataFolder;
        }

        private class Updater : IGlobalAppSettingsUpdater
        {
            private readonly GlobalAppSettings owner;
            private readonly Dictionary<string, object> changes = new Dictionary<string, object>();

            public Updater(GlobalAppSettings owner)
            {
                this.owner = owner;
            }

            public void SetValue(string key, object value)
            {
                changes[key] = value;
            }

            public Task SaveAsync(CancellationToken cancellationToken)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var values = new Dictionary<string, object>(owner.Load());
                foreach (var change in changes)
                    values[change.Key] = change.Value;

                Directory.CreateDirectory(owner.directories.ConfigurationFolder);
                File.WriteAllText(owner.FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
                owner.values = values;
                return Task.FromResult(true);
            }

            public void Dispose()
            {
                owner.updateLock.Release();
            }
        }
    }

    public interface IDynamicSettingsSourceUpdater
    {
        Task UpdateAsync(DynamicSettings settings, CancellationToken cancellationToken);
    }

    public class MemorySettingsSource
    {
        public MemorySettingsSource(DynamicSettings settings)
        {
            Settings = settings;
        }

        public DynamicSettings Settings { get; protected set; }
    }
}
