/*
 * Carries one tag shortcut definition from the migration source as settable properties with no
 * logic.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts
{
    public class SourceTagShortcut
    {
        /// <summary>
        /// Null until set, which differs from an empty array.
        /// </summary>
        public string[] TagGroups { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// A single char, so an unset shortcut key reads as '\0'.
        /// </summary>
        public char Key { get; set; }

        public string Guid { get; set; }
        public string ShortcutFilter { get; set; }
        public bool CompareIgnoreCase { get; set; }
        public bool AutoOpenAddTag { get; set; }
        public bool AutoSelectAllText { get; set; }
        public string ReplaceValue { get; set; }
        public string IgnorableCharacters { get; set; }
        public bool ReplaceSpecialCharacters { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Both assigned-key fields are nullable, so a shortcut without a key keeps null in each.
        /// </summary>
        public int? ShortcutKeyModifiers { get; set; }
        public int? ShortcutAssignedKey { get; set; }
        public string ShortcutToolTip { get; set; }
        public bool ShowInMoreTagsMenu { get; set; }
        public string Icon { get; set; }
        public int SingleClickBehaviour { get; set; }
    }
}
