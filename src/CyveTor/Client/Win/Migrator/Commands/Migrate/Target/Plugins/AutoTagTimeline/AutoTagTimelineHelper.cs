/*
 * Turns the JSON text stored for an auto-tag timeline into a dictionary of target properties. The
 * text is deserialized into the source DTO, three keys are always written, and four more are added
 * only when the source carries a value for them; the method always reports success.
 */
using System;
using System.Collections.Generic;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.AutoTagTimeline.Dto;
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.AutoTagTimeline
{
    public static class AutoTagTimelineHelper
    {
        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
        {
            var autotagTimelineTextData = JsonConvert.DeserializeObject<AutoTagTimelineTextData>(textData);

            // When the source has no interval, the default is 30 minutes in milliseconds:
            // TimeSpan.FromMinutes(30).TotalMilliseconds is 1,800,000, which the cast keeps as the
            // int 1800000.
            properties = new Dictionary<string, object>()
                             {
                                 {
                                    "UpdateInterval",
                                    autotagTimelineTextData.UpdateInterval ?? (int)TimeSpan.FromMinutes(30).TotalMilliseconds
                                 },
                                 { "DefaultActivity", autotagTimelineTextData.Activity },
                                 { "Separater", autotagTimelineTextData.TContainer }
                             };

            // The optional keys are left out instead of being stored as null, so a reader of the
            // dictionary must treat a missing key as unset.
            if (autotagTimelineTextData.TitleRegex != null)
            {
                properties["TitleRegex"] = autotagTimelineTextData.TitleRegex;
            }

            if (autotagTimelineTextData.RunningToCurrentTime != null)
            {
                properties["RunningToCurrentTime"] = autotagTimelineTextData.RunningToCurrentTime;
            }

            if (autotagTimelineTextData.RemoveKeyPress != null)
            {
                properties["RemoveKeyPress"] = autotagTimelineTextData.RemoveKeyPress;
            }

            if (autotagTimelineTextData.DeleteUnmatched != null)
            {
                properties["DeleteUnmatched"] = autotagTimelineTextData.DeleteUnmatched;
            }

            return true;
        }
    }
}
