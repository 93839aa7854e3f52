/*
 * Settings of a time export tag source: credentials, rounding choices, the last work update range
 * and the project list. RoundingPrecisionInMinutes counts minutes, and both ends of the update
 * range are nullable.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Oblatix.ManicTime.Shared.TimeSheet;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks
{
    public class SourceFreshBooksTagSourceSettings
    {
        public FreshBooksOAuthCredentials FreshBooksOAuthCredentials { get; set; }

        public bool EnableRounding { get; set; }

        public DateTime? LastWorkUpdateFrom { get; set; }

        public DateTime? LastWorkUpdateTo { get; set; }

        public FreshBooksProjectDto[] ProjectModelItems { get; set; }

        public FreshBooksSyncGroupOption GroupByOption { get; set; }

        public bool NeverRoundToZero { get; set; }

        public RoundingOption RoundingOption { get; set; }

        public int RoundingPrecisionInMinutes { get; set; }
    }

    /// <summary>
    /// Carried over as stored: every JSON member is kept.
    /// </summary>
    public class FreshBooksOAuthCredentials
    {
        /// <summary>
        /// With no typed properties, Json.NET puts every member it reads into this dictionary and
        /// writes each one back when serializing, so nothing of the stored object is lost.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; }
    }

    /// <summary>
    /// Carried over as stored: every JSON member is kept.
    /// </summary>
    public class FreshBooksProjectDto
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; }
    }
}
