namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    /// <summary>
    /// The tags and notes last used by the active tag controller.
    /// </summary>
    public class LastActiveTagController : TagNoteCombination
    {
        public LastActiveTagController(string[] tags, string notes) : base(tags, notes)
        {
        }
    }
}
