namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts
{
    /// <summary>
    /// Tags and notes applied by one keyboard key.
    /// </summary>
    public class SourceTagShortcut
    {
        public string[] TagGroups { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// A single character; duplicates across shortcuts are not prevented here.
        /// </summary>
        public char Key { get; set; }
    }
}
