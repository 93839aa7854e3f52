using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch
{
    /// <summary>
    /// The recent searches, kept whole as the new store's document.
    /// </summary>
    public class RecentSearchesDocument
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; }
    }
}
