namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag
{
    /// <summary>
    /// Tags with their notes, as the old client stored a last-used choice.
    /// </summary>
    public class SourceTagNoteCombination
    {
        public string[] Tags { get; set; }

        public string Notes { get; set; }
    }

    public class SourceLastActiveTagController : SourceTagNoteCombination
    {
    }

    public class SourceLastStopwatchTag : SourceTagNoteCombination
    {
    }

    public class SourceLastPomodoroTag
    {
        public SourceTagNoteCombination WorkTag { get; set; }

        public SourceTagNoteCombination BreakTag { get; set; }
    }
}
