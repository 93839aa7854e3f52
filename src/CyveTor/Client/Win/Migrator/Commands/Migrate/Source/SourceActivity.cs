/*
 * Immutable record of one activity read from the source: its id, display name, optional group and
 * group list ids, time span and raw text data.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public class SourceActivity
    {
        #region Properties
        #region Public

        public int ActivityId { get; }

        public string DisplayName { get; }

        public int? GroupId { get; }

        public int? GroupListId { get; }

        public DateTimeOffset StartTime { get; }

        public DateTimeOffset EndTime { get; }

        public string TextData { get; }

		#endregion
		#endregion

		#region Constructors
		/// <summary>
		/// Stores each value exactly as given, including null ids and text; it does not check that
		/// EndTime is not earlier than StartTime.
		/// </summary>
		public SourceActivity(int activityId, string displayName, int? groupId, int? groupListId, DateTimeOffset startTime, DateTimeOffset endTime, string textData)
        {
            ActivityId = activityId;
            GroupId = groupId;
            StartTime = startTime;
            EndTime = endTime;
            TextData = textData;
            DisplayName = displayName;
            GroupListId = groupListId;
        }

        #endregion

    }
}
