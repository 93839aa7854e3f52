using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag
{
    /// <summary>
    /// The stored JSON is kept whole in Values; the two columns are set beside it.
    /// </summary>
    public class SourceActiveTagDocument
    {
        public string LocalTimelineGuid { get; set; }

        public DateTime DateFrom { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; }
    }

    public class SourceActiveTagLastDurationQuery
    {
        public string TagName { get; set; }

        public string TimelineGuid { get; set; }

        public string ProcessGuid { get; set; }

        public string LweJSON { get; set; }

        public DateTimeOffset Timestamp { get; set; }
    }
}
