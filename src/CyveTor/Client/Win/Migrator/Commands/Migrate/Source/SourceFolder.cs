/*
 * Immutable record of a folder's id, display name, color value and key, set once in the
 * constructor and read through get-only properties.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public class SourceFolder
    {
        private readonly Int32 folderId;
        private readonly String displayName;
        private readonly Int32 color;
        private readonly String key;

        public Int32 FolderId { get { return folderId; } }
        public String DisplayName { get { return displayName; } }
        public Int32 Color { get { return color; } }
        public String Key { get { return key; } }

        /// <summary>
        /// No argument is checked; null names or keys are stored as given.
        /// </summary>
        public SourceFolder(Int32 folderId, String displayName, Int32 color, String key)
        {
            this.folderId = folderId;
            this.displayName = displayName;
            this.color = color;
            this.key = key;
        }
    }
}
