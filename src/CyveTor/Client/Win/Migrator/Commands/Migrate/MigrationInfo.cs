using System;
using System.Collections.Generic;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core;
using Shared.Storage.Timelines;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    /// <summary>
    /// Context of one migration run, handed from step to step.
    /// </summary>
    public class MigrationInfo
    {
        public string ChangeLogKey { get; set; }

        public Dictionary<string, object> TimelineProperties { get; set; } = new Dictionary<string, object>();

        public List<ViewTimeline> ViewTimelines { get; } = new List<ViewTimeline>();

        /// <summary>Id of the primary server of the source, when it had one.</summary>
        public int? ServerId { get; set; }

        /// <summary>Source server id to server name (the new address of its timelines).</summary>
        public Dictionary<int, string> Servers { get; } = new Dictionary<int, string>();

        public Tuple<SourceTimeline, Timeline, ViewTimeline>[] Timelines { get; set; } = new Tuple<SourceTimeline, Timeline, ViewTimeline>[0];
    }
}
