/*
 * Holds tags and notes together with one key character as a single shortcut.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagShortcuts
{
    public class TagShortcut
    {
        public string[] Tags { get; set; }

        public string Notes { get; set; }

        public char Key { get; set; }
    }
}
