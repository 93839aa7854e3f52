/*
 * Immutable record of a group's id, name, color, two icon byte arrays, optional folder id, text
 * data, key and two flags, all set in the constructor and read through properties. WithoutFolder
 * derives a copy that differs only in its folder.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public class SourceGroup
    {
        private readonly Int32 groupId;
        private readonly String displayName;
        private readonly Int32 color;
        /// <summary>
        /// readonly fixes only the reference; the getters hand out the same arrays, so changing
        /// their bytes changes this group too.
        /// </summary>
        private readonly Byte[] icon16;
        private readonly Byte[] icon32;
        private readonly Int32? folderId;
        private readonly String textData;
        private readonly String key;
        private readonly Boolean deleteWhenNotUsed;
        private readonly Boolean skipColor;

        public Int32 GroupId { get { return groupId; } }
        public String DisplayName { get { return displayName; } }
        public Int32 Color { get { return color; } }
        public Byte[] Icon16 { get { return icon16; } }
        public Byte[] Icon32 { get { return icon32; } }
        public Int32? FolderId { get { return folderId; } }
        public String TextData { get { return textData; } }
        public String Key { get { return key; } }
        public Boolean DeleteWhenNotUsed { get { return deleteWhenNotUsed; } }
        public Boolean SkipColor { get { return skipColor; } }

        public SourceGroup(Int32 groupId, String displayName, Int32 color, Byte[] icon16, Byte[] icon32,
            Int32? folderId, String textData, String key, bool deleteWhenNotUsed, bool skipColor)
        {
            this.groupId = groupId;
            this.displayName = displayName;
            this.color = color;
            this.icon16 = icon16;
            this.icon32 = icon32;
            this.folderId = folderId;
            this.textData = textData;
            this.key = key;
            this.deleteWhenNotUsed = deleteWhenNotUsed;
            this.skipColor = skipColor;
        }

        /// <summary>
        /// Returns a new group with FolderId null and every other value passed through, sharing the
        /// icon arrays; the original keeps its folder.
        /// </summary>
        public SourceGroup WithoutFolder()
        {
            return new SourceGroup(GroupId, DisplayName, Color, Icon16, Icon32, null, TextData, Key, DeleteWhenNotUsed, SkipColor);
        }
    }
}
