/*
 * Carries the target-format settings for a FreshBooks tag source: OAuth credentials, the selected
 * projects, a work-update window, rounding and grouping choices, and the per-project daily
 * time-entry documents. FreshBooksHelper fills every property from the source settings and the
 * source database, then serializes the object to JSON, so these public properties are what ends up
 * in the stored settings.
 */
using System;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;
using Oblatix.ManicTime.Shared.TimeSheet;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks
{
    public class FreshBooksTagSourceSettings
    {
        private FreshBooksOAuthCredentials freshBooksOAuthCredentials;
        private FreshBooksProjectDto[] projectModelItems;
        /// <summary>
        /// Both bounds of the work-update window are nullable and are copied as they are, so either
        /// one may stay null.
        /// </summary>
        private DateTime? lastWorkUpdateFrom;
        private DateTime? lastWorkUpdateTo;
        private bool enableRounding;
        private bool neverRoundToZero;
        /// <summary>
        /// This is copied straight from the source settings along with EnableRounding,
        /// NeverRoundToZero and RoundingOption. Nothing here checks that the precision is positive.
        /// </summary>
        private int roundingPrecisionInMinutes;
        private RoundingOption roundingOption;
        private FreshBooksSyncGroupOption groupByOption;
        /// <summary>
        /// Each entry is keyed by its Index (yyyyMMdd-projectId). FreshBooksHelper rebuilds this
        /// array from the source database instead of copying it from the old settings.
        /// </summary>
        private FreshBooksDailyTimeEntryPerProjectDocument[] documents;

        public FreshBooksOAuthCredentials FreshBooksOAuthCredentials
        {
            get { return freshBooksOAuthCredentials; }
            set { freshBooksOAuthCredentials = value; }
        }

        public FreshBooksProjectDto[] ProjectModelItems
        {
            get { return projectModelItems; }
            set { projectModelItems = value; }
        }

        public DateTime? LastWorkUpdateFrom
        {
            get { return lastWorkUpdateFrom; }
            set { lastWorkUpdateFrom = value; }
        }

        public DateTime? LastWorkUpdateTo
        {
            get { return lastWorkUpdateTo; }
            set { lastWorkUpdateTo = value; }
        }

        public bool EnableRounding
        {
            get { return enableRounding; }
            set { enableRounding = value; }
        }

        public bool NeverRoundToZero
        {
            get { return neverRoundToZero; }
            set { neverRoundToZero = value; }
        }

        public int RoundingPrecisionInMinutes
        {
            get { return roundingPrecisionInMinutes; }
            set { roundingPrecisionInMinutes = value; }
        }

        public RoundingOption RoundingOption
        {
            get { return roundingOption; }
            set { roundingOption = value; }
        }

        public FreshBooksSyncGroupOption GroupByOption
        {
            get { return groupByOption; }
            set { groupByOption = value; }
        }

        public FreshBooksDailyTimeEntryPerProjectDocument[] Documents
        {
            get { return documents; }
            set { documents = value; }
        }
    }
}
