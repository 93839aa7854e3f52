namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Stands for no real timeline; the target skips it when writing view timelines.
    /// </summary>
    public class SourceLastUpdateDummyTimeline : SourceTimeline
    {
        public SourceLastUpdateDummyTimeline(int timelineId)
            : base(timelineId, null, null, 0, null, null, null, 0, null)
        {
        }
    }
}
