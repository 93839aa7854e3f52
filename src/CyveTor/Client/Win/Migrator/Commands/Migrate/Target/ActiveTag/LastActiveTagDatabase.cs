/*
 * Writes stopwatch, timer, pomodoro and controller documents into a DocumentDatabase for the
 * migration target. The constructor registers a configuration for each of the four document types
 * before any write can run. Each Update method hands one document object to CreateAsync and awaits
 * it. The remaining classes are the document shapes: timer durations as a list of key and duration
 * pairs, and a pomodoro entry holding separate work and break tag-note combinations.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    public class LastActiveTagDatabase
    {
        private readonly DocumentDatabase documentDatabase;

        public LastActiveTagDatabase(DocumentDatabase documentDatabase)
        {
            this.documentDatabase = documentDatabase;
            // Registration runs once per instance, in the constructor, so every type passed to
            // CreateAsync below is configured before the first write.
            this.documentDatabase.Configure<LastStopwatchTag>(DocumentConfiguration.Create<LastStopwatchTag>());
            this.documentDatabase.Configure<LastTimerDurations>(DocumentConfiguration.Create<LastTimerDurations>());
            this.documentDatabase.Configure<LastPomodoroTag>(DocumentConfiguration.Create<LastPomodoroTag>());
            this.documentDatabase.Configure<LastActiveTagController>(DocumentConfiguration.Create<LastActiveTagController>());
        }

        public async Task UpdateLastActiveTagControllerAsync(LastActiveTagController lastActiveTagController, CancellationToken cancellationToken)
        {
            // ConfigureAwait(false) lets the continuation run without returning to the caller's
            // synchronization context, and the cancellation token is passed through unchanged.
            await this.documentDatabase.CreateAsync(lastActiveTagController, cancellationToken).ConfigureAwait(false);
        }

        public async Task UpdateLastStopwatchTagAsync(LastStopwatchTag lastStopwatchTag, CancellationToken cancellationToken)
        {
            await this.documentDatabase.CreateAsync(lastStopwatchTag, cancellationToken).ConfigureAwait(false);
        }

        public async Task UpdateLastTimerDurationsAsync(LastTimerDurations lastTimerDurations, CancellationToken cancellationToken)
        {
            await this.documentDatabase.CreateAsync(lastTimerDurations, cancellationToken).ConfigureAwait(false);
        }

        public async Task UpdateLastPomodoroTagAsync(LastPomodoroTag lastPomodoroTag, CancellationToken cancellationToken)
        {
            await this.documentDatabase.CreateAsync(lastPomodoroTag, cancellationToken).ConfigureAwait(false);
        }
    }

    public class LastDurationKeyValuePair
    {
        /// <summary>
        /// Nothing here checks Key for uniqueness, so a duration list can hold several pairs with
        /// the same key.
        /// </summary>
        public string Key { get; set; }

        public TimeSpan Value { get; set; }

        public LastDurationKeyValuePair(string key, TimeSpan value)
        {
            this.Key = key;
            this.Value = value;
        }
    }

    public class LastStopwatchTag : TagNoteCombination
    {
        public LastStopwatchTag(string[] tags, string notes) : base(tags, notes)
        {
        }
    }

    public class LastTimerDurations
    {
        /// <summary>
        /// The list reference given to the constructor is stored directly, so its order and
        /// contents are whatever the caller built.
        /// </summary>
        public List<LastDurationKeyValuePair> DurationList { get; set; }

        public LastTimerDurations(List<LastDurationKeyValuePair> durationList)
        {
            this.DurationList = durationList;
        }
    }

    public class LastPomodoroTag
    {
        public TagNoteCombination WorkTag { get; set; }

        public TagNoteCombination BreakTag { get; set; }

        public LastPomodoroTag(TagNoteCombination workTag, TagNoteCombination breakTag)
        {
            this.WorkTag = workTag;
            this.BreakTag = breakTag;
        }
    }
}
