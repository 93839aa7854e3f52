/*
 * Rewrites a server timeline's source address into one naming the server, and sets its timeline
 * key. The address must split on '#' into exactly three parts: a numeric server id looked up in
 * migrationInfo.Servers, an identification that becomes the key, and an unused third part. For
 * example, "2#abc#x" with server 2 named "S" becomes "S#abc" with key "abc", provided a view
 * timeline keyed "abc" exists.
 */
using System;
using System.Linq;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ServerTimeline
{
    public static class ServerTimelineHelper
    {
        public static bool MigrateTargetValues(SourceTimeline sourceTimeline, out string timelineKey, out string sourceAddress, MigrationInfo migrationInfo)
        {
            sourceAddress = sourceTimeline.SourceAddress;

            timelineKey = null;

            var sourceSplit = sourceAddress.Split(new char[] { '#' });

            if (sourceSplit.Length != 3)
            {
                return false;
            }

            int source;

            if (!int.TryParse(sourceSplit[0], out source))
            {
                return false;
            }

            string serverName;

            if (!migrationInfo.Servers.TryGetValue(source, out serverName))
            {
                return false;
            }

            var identification = sourceSplit[1];

            // The key is set before the existence check, so on that failure the caller still gets
            // "abc" as the key while sourceAddress keeps its original value; earlier failures
            // leave the key null.
            timelineKey = identification;

            var viewTimelineExists = migrationInfo.ViewTimelines.Where(i => i.TimelineKey == identification).Any();

            if (!viewTimelineExists)
            {
                return false;
            }

            sourceAddress = $"{serverName}#{timelineKey}";

            return true;
        }
    }
}
