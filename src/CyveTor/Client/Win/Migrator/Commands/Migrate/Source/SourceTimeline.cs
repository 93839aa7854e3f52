/*
 * Describes one timeline from the migration source as an immutable object: every property is
 * get-only, and the constructor sets its nine values once.
 */
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public class SourceTimeline
    {
        public int TimelineId { get; }

        public string TypeName { get; }

        public string DisplayName { get; }

        public int DisplayOrder { get; }

        public string GenericTypeName { get; }

        public string SourceTypeName { get; }

        public string SourceAddress { get; }

        public int UpdateInterval { get; }

        public string TextData { get; }

        // The source's Timeline rows hold no file type, merge type, filtering flag or options, so
        // these keep their defaults.
        public string FileType { get; }

        /// <summary>
        /// Concretely, FileType and Options are null, MergeType is 0 and SkipFiltering is false,
        /// because no constructor parameter or setter reaches them.
        /// </summary>
        public int MergeType { get; }

        public bool SkipFiltering { get; }

        /// <summary>
        /// Always null, so any lookup of keys needs a null check first.
        /// </summary>
        public Dictionary<string, object> Options { get; }

        /// <summary>
        /// Arguments are taken in property order and stored as given, so null strings pass through
        /// unchanged.
        /// </summary>
        public SourceTimeline(int timelineId, string typeName, string displayName, int displayOrder, string genericTypeName, string sourceTypeName, string sourceAddress, int updateInterval, string textData)
        {
            TimelineId = timelineId;
            TypeName = typeName;
            DisplayName = displayName;
            DisplayOrder = displayOrder;
            GenericTypeName = genericTypeName;
            SourceTypeName = sourceTypeName;
            SourceAddress = sourceAddress;
            UpdateInterval = updateInterval;
            TextData = textData;
        }
    }
}
