/*
 * Holds one server connection record from the migration source as settable properties with no
 * logic of its own, so each field keeps its type's default until a reader assigns it.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server
{
    public class SourceServer
    {
        public int ServerId { get; set; }

        public string Url { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public bool SyncTagsFromServer { get; set; }

        public ApproveServerTagsType ApproveServerTagsType { get; set; }

        /// <summary>
        /// Nullable, so a server with no recorded offline time keeps null rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? OfflineSince { get; set; }

        public string LastConnectionError { get; set; }

        /// <summary>
        /// Null when the server has no linked settings entry; a plain int here would read as 0
        /// instead.
        /// </summary>
        public int? SettingsId { get; set; }

        public DateTime? LastSyncDocuments { get; set; }

        /// <summary>
        /// A three-state flag: null means no value was read, unlike false.
        /// </summary>
        public bool? NeedSendZip { get; set; }

        public DateTime? LastSaveUserUninstall { get; set; }

        public string ManagementUrl { get; set; }

        public int? PluginId { get; set; }

        public string ServerKey { get; set; }

        public string WebServerUrl { get; set; }

        public string TimelineGuid { get; set; }
    }
}
