using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Json
{
    /// <summary>
    /// Serializer settings for settings text written into the target store.
    /// </summary>
    public static class JsonConvertSettingsHelper
    {
        public static readonly JsonSerializerSettings Default = new JsonSerializerSettings();
    }
}
