using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.RecentSearch
{
    /// <summary>
    /// The stored recent-searches JSON, kept whole.
    /// </summary>
    public class SourceRecentSearches
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; }
    }
}
