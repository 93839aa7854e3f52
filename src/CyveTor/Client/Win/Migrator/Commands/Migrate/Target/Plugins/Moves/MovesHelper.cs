/*
 * Maps a Moves timeline's JSON text to target properties, passing the deserialized activity and
 * platform through PropertyConverter so the stored values are the converted forms rather than the
 * raw source values; it always returns true.
 */
using System.Collections.Generic;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.Moves;
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.Moves
{
    public static class MovesHelper
    {
        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
        {
            var movesTextData = JsonConvert.DeserializeObject<MovesTextData>(textData);

            properties = new Dictionary<string, object>
                             {
                                 { "Activity", PropertyConverter.MigrateActivity(movesTextData.Activity) },
                                 { "Platform", PropertyConverter.MigratePlatform(movesTextData.Platform) }
                            };

            return true;
        }
    }
}
