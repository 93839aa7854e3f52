/*
 * Source shapes for tag groups, their shortcuts and layers, and the tag paths of each layer. The
 * types hold no object references. They point at one another only through guid strings such as
 * TagGroupGuid and LayerGuid, so any joining is left to the code that reads them.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Group
{
    public class SourceTagGroup
    {
        public string Guid { get; set; }
        public string Name { get; set; }
        public int OrderIndex { get; set; }
        public bool IsHidden { get; set; }
        public bool IsOneLiner { get; set; }
        public int ActiveTagAppearancePriorityLevel { get; set; }
        public int UnapprovedActiveTagAppearancePriorityLevel { get; set; }
        public int ActiveTagMulticlickBehaviour { get; set; }
        public int IsPartoOfLayers { get; set; }
        public int LayerOrderScore { get; set; }
        public string DividesWithTags { get; set; }
        /// <summary>
        /// Colors are plain ints, one for light mode and one for dark mode, with no conversion
        /// here.
        /// </summary>
        public int LightModeColorRGB { get; set; }
        public int DarkModeColorRGB { get; set; }
        public int BackgroundStyle { get; set; }
        public int FrameStyle { get; set; }
        public bool ShowNameOnProjectView { get; set; }
        public bool ShowNameOnGraph { get; set; }
        public bool ShowNameOnActiveTag { get; set; }
        public bool UseColorMonthGraphBar { get; set; }
        public bool UseColorInDayGraph { get; set; }
        public bool ShowColorOnGraph { get; set; }
        public bool ShowColorOnActiveTag { get; set; }
        public bool ShowNameOnGraphDarkMode { get; set; }
        public bool ShowColorOnGraphDarkMode { get; set; }
        public bool ShowNameInBatteryBar { get; set; }
        public bool ShowColorInBatteryBar { get; set; }
    }

    /// <summary>
    /// Tied to a tag group by TagGroupGuid; RankDays and SubstractDays are nullable, so either may
    /// be absent.
    /// </summary>
    public class SourceTagGroupShortcut
    {
        public string Guid { get; set; }
        public string TagGroupGuid { get; set; }
        public string ShortcutFilter { get; set; }
        public int? RankDays { get; set; }
        public int? SubstractDays { get; set; }
    }

    /// <summary>
    /// Holds only a pair of guids, one row per pairing of a tag group and a layer, so a group can
    /// appear in several rows.
    /// </summary>
    public class SourceTagGroupLayer
    {
        public string TagGroupGuid { get; set; }
        public string LayerGuid { get; set; }
    }

    public class SourceLayer
    {
        public string Guid { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; }
        public string AssignToDurationGroups { get; set; }
        public bool SplitDurationGroup { get; set; }
    }

    /// <summary>
    /// Tied to a layer by LayerGuid; OrderIndex is carried for ordering, though nothing here sorts
    /// by it.
    /// </summary>
    public class SourceLayerTagPath
    {
        public string LayerGuid { get; set; }
        public string Path { get; set; }
        public bool IsReadOnly { get; set; }
        public string Constant { get; set; }
        public string SplitBy { get; set; }
        public bool SplitByDouble { get; set; }
        public string ReplaceValue { get; set; }
        public int OrderIndex { get; set; }
        public bool IgnoreCase { get; set; }
    }
}
