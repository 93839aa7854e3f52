/*
 * Tag source shapes as read from the source store: SourceTagSource is a flat row of strings with
 * one int, DisplaysTimestamp. SourceTagSourceInstance has no typed members, so Json.NET extension
 * data keeps every member of the instance JSON in Values and writes them all back.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    public class SourceTagSource
    {
        public string TagSourceGuid { get; set; }
        public string SourceGuid { get; set; }
        public string Typename { get; set; }
        public string ContextItemGuid { get; set; }
        public string Position { get; set; }
        public int DisplaysTimestamp { get; set; }
        public string DisplaysPath { get; set; }
        public string DisplaysAs { get; set; }
        public string ApplicationProcessName { get; set; }
        public string Context { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// The stored tag source instance JSON, kept whole.
    /// </summary>
    public class SourceTagSourceInstance
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; }
    }
}
