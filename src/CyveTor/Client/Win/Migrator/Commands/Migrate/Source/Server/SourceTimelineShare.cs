/*
 * Every field except the three dates, ColorARGB and SharedByUserId is nullable or a reference, so
 * a share row can leave most of them unset.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server
{
    /// <summary>
    /// One timeline share, as the three share readers fill it.
    /// </summary>
    public class SourceTimelineShare
    {
        public int? Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Kept as text and not parsed into a date here, like StringLastPackageTimestamp.
        /// </summary>
        public string LastMergedUtcTime { get; set; }

        public int? SyncErrorCount { get; set; }

        public int? TimelineId { get; set; }

        public int? Filter_ClientId { get; set; }

        public string StringLastPackageTimestamp { get; set; }

        public bool? IsTimelineAlreadyCreatedRemotely { get; set; }

        public string TimelineGuid { get; set; }

        public string ForUserName { get; set; }

        public string InviteCode { get; set; }

        /// <summary>
        /// These dates are non-nullable, so a missing date can only show as a value such as
        /// default(DateTime), which SourceSqlCeValueHelper.GetDateTime gives for DBNull.
        /// </summary>
        public DateTime CreateDate { get; set; }

        public DateTime AcceptDate { get; set; }

        public DateTime DeleteDate { get; set; }

        public string PermissionsJSON { get; set; }

        public int ColorARGB { get; set; }

        public int SharedByUserId { get; set; }

        public DateTime? ExportStart { get; set; }

        public DateTime? ExportEnd { get; set; }
    }
}
