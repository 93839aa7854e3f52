/*
 * Immutable record of a group list: its id, a delete-when-unused flag, an optional color and the
 * ids of its groups. The second constructor ignores its type and privateFlag arguments, fixing the
 * flag to false and the color to null.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public class SourceGroupList
    {
        private readonly Int32 groupListId;
        private readonly Boolean deleteWhenNotUsed;
        private readonly Int32? color;
        private readonly Int32[] groupIds;

        public Int32 GroupListId { get { return groupListId; } }
        public Boolean DeleteWhenNotUsed { get { return deleteWhenNotUsed; } }
        public Int32? Color { get { return color; } }
        /// <summary>
        /// The array is stored and returned as passed, not copied, so callers share it.
        /// </summary>
        public Int32[] GroupIds { get { return groupIds; } }

        public SourceGroupList(Int32 groupListId, Boolean deleteWhenNotUsed, Int32? color, Int32[] groupIds)
        {
            this.groupListId = groupListId;
            this.deleteWhenNotUsed = deleteWhenNotUsed;
            this.color = color;
            this.groupIds = groupIds;
        }

        /// <summary>
        /// A statistics group read as a list: its id and the group ids under it.
        /// </summary>
        public SourceGroupList(Int32 id, Int32 type, Int32 privateFlag, Int32[] groups)
            : this(id, false, null, groups)
        {
        }
    }
}
