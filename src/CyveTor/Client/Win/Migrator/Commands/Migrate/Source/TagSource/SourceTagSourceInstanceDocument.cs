/*
 * Describes one tag source instance from the migration source. Its settings appear in three forms:
 * SerializedSettings, SettingsXml and a parsed XElement. They are independent properties, and
 * nothing here keeps them in step.
 */
using System;
using System.Xml.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    public class SourceTagSourceInstanceDocument
    {
        public string ServiceProviderId { get; set; }

        public string Name { get; set; }

        public string[] StartingTags { get; set; }

        public bool IsApprovedTagSource { get; set; }

        public string SerializedSettings { get; set; }
    
        public int DocumentId { get; set; }

        public int? Id { get; set; }

        public int? Kind { get; set; }

        public int? InstanceId { get; set; }

        public string SettingsXml { get; set; }

        /// <summary>
        /// CreationDate is a nullable DateTime while StringEndDate stays a string, so end dates are
        /// not parsed here.
        /// </summary>
        public DateTime? CreationDate { get; set; }

        public XElement XElementSettings { get; set; }

        public string StringEndDate { get; set; }
    }
}
