/*
 * One tag in a tag group, tied to the group by TagGroupGuid, with its own Guid, a SortIndex, and
 * light and dark mode colors kept as plain ints.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.GroupItem
{
    public class SourceTagGroupItem
    {
        public string TagGroupGuid { get; set; }
        public string TagName { get; set; }
        public int SortIndex { get; set; }
        public bool IsSpecial { get; set; }
        public string Guid { get; set; }
        public int LongerPrefix { get; set; }
        public string ReplaceValue { get; set; }
        public string TagNameDecoded { get; set; }
        public int LightModeColorRGB { get; set; }
        public int DarkModeColorRGB { get; set; }
    }
}
