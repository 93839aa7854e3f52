namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.AutoTagTimeline.Dto
{
    /// <summary>
    /// Auto-tag timeline settings as stored in the timeline's text data.
    /// </summary>
    public class AutoTagTimelineTextData
    {
        public int? UpdateInterval { get; set; }

        public string Activity { get; set; }

        public string TContainer { get; set; }

        public string TitleRegex { get; set; }

        public bool? RunningToCurrentTime { get; set; }

        public bool? RemoveKeyPress { get; set; }

        public bool? DeleteUnmatched { get; set; }
    }
}
