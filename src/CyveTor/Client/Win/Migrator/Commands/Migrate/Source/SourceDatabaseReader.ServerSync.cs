/*
 * Reads stored server-sync settings and local tagging configuration out of two SQL Server Compact
 * database files and streams each row as a source object for migration. Every method opens its own
 * connection, to either the server file or the local file named by ServerSyncDatabaseFiles, runs
 * one fixed SELECT, and yields one mapped object per row. Row values are converted by
 * SourceSqlCeValueHelper and picked by column position, so each index must match the column order
 * of its SELECT. Most objects come from the dependency container's "source" registration, while a
 * few are produced by deserializing a JSON column.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Text;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag.Rating;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Group;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.GroupItem;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server.Settings;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using Newtonsoft.Json;
using Shared.Storage;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// Yields one SourceServer per row of the server table in the server-sync file. As an
        /// iterator, none of its body runs, including the token check and the connection, until the
        /// caller starts enumerating.
        /// </summary>
        public IEnumerable<SourceServer> ReadServers(CancellationToken token)
        {
            // The token is checked once, when enumeration begins. Cancelling later does not stop a
            // loop that is already running.
            token.ThrowIfCancellationRequested();

            // The connection lives for the whole enumeration and closes when the loop finishes or
            // when the caller disposes the enumerator early, so abandoned enumerations still
            // release the file.
            using (SqlCeConnection conn = new SqlCeConnection("datasource=" + ServerSyncDatabaseFiles.ServerDatabaseFile + "; persist security info=True; file mode=read write"))
            {
                conn.Open();

                string query = @"
SELECT [TimelineGuid]
      ,[ServerKey]
      ,[ServerUrl]
      ,[WebServerUrl]
      ,[ApiServerUrl]
      ,[UserName]
      ,[ApproveServerTags]
      ,[UseTags]
  FROM [dbo].[ManicTimeServer]";

                // Indexes below follow the SELECT list, not the property order. Username comes
                // from column 5 and the two flags from columns 7 and 6.
                foreach (var row in conn.Query(query))
                {
                    var server = new SourceServer();
                    server.TimelineGuid = SourceSqlCeValueHelper.GetString(row[0]);
                    server.ServerKey = SourceSqlCeValueHelper.GetString(row[1]);
                    server.Url = SourceSqlCeValueHelper.GetString(row[2]);
                    server.WebServerUrl = SourceSqlCeValueHelper.GetString(row[3]);
                    server.Username = SourceSqlCeValueHelper.GetString(row[5]);
                    // UseTags, column 7, becomes SyncTagsFromServer.
                    server.SyncTagsFromServer = SourceSqlCeValueHelper.GetBoolean(row[7]);
                    // The stored integer is cast straight to the enum. A C# enum cast does not
                    // check that the number is a defined member, so any stored value passes
                    // through unchanged.
                    server.ApproveServerTagsType = (ApproveServerTagsType)SourceSqlCeValueHelper.GetInt(row[6]);
                    yield return server;
                }
            }
        }

        /// <summary>
        /// Yields the approved server-tag documents kept in the server-sync file, one per row.
        /// Cancellation is checked only when enumeration starts.
        /// </summary>
        public IEnumerable<SourceServerDocument> ReadApprovedServerTags(CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            using (SqlCeConnection conn = new SqlCeConnection("datasource=" + ServerSyncDatabaseFiles.ServerDatabaseFile + "; persist security info=True; file mode=read write"))
            {
                conn.Open();

                // The column name [Documnet] is spelled as the table defines it, so the query must
                // keep that spelling.
                string query = @"
SELECT [TimelineGuid]
	  ,[DocumentType]
      ,[Documnet]
  FROM [dbo].[ApprovedServerTags]";

                foreach (var row in conn.Query(query))
                {
                    // The document body comes from the JSON in column 2, deserialized with the
                    // shared JsonSerialization.Settings. If the stored text is the JSON literal
                    // null, the result is null and the next assignment throws.
                    var document = JsonConvert.DeserializeObject<SourceServerDocument>(SourceSqlCeValueHelper.GetString(row[2]), JsonSerialization.Settings);
                    // DocumentType is set from its own column after deserialization, so the column
                    // value replaces any DocumentType carried inside the JSON.
                    document.DocumentType = SourceSqlCeValueHelper.GetInt(row[1]);
                    yield return document;
                }
            }
        }

        /// <summary>
        /// Yields one SourceTimelineShare per TimelineShare row in the server-sync file. The token
        /// is not consulted.
        /// </summary>
        public IEnumerable<SourceTimelineShare> ReadTimelineShares(CancellationToken token)
        {
            using (SqlCeConnection conn = new SqlCeConnection("datasource=" + ServerSyncDatabaseFiles.ServerDatabaseFile + "; persist security info=True; file mode=read write"))
            {
                conn.Open();

                string query = @"
SELECT [TimelineGuid]
	  ,[ForUserName]	  
	  ,[InviteCode]
      ,[CreateDate]
      ,[AcceptDate]
      ,[DeleteDate]
      ,[PermissionsJSON]
      ,[ColorARGB]
  FROM [dbo].[TimelineShare]";

                foreach (var row in conn.Query(query))
                {
                    var timelineShare = Oblatix.ManicTime.Common.Deps.Container.ResolveNamed<SourceTimelineShare>("source");
                    timelineShare.TimelineGuid = SourceSqlCeValueHelper.GetString(row[0]);
                    timelineShare.ForUserName = SourceSqlCeValueHelper.GetString(row[1]);
                    timelineShare.InviteCode = SourceSqlCeValueHelper.GetString(row[2]);
                    timelineShare.CreateDate = SourceSqlCeValueHelper.GetDateTime(row[3]);
                    timelineShare.AcceptDate = SourceSqlCeValueHelper.GetDateTime(row[4]);
                    timelineShare.DeleteDate = SourceSqlCeValueHelper.GetDateTime(row[5]);
                    // Permissions stay as raw JSON text and are not parsed here.
                    timelineShare.PermissionsJSON = SourceSqlCeValueHelper.GetString(row[6]);
                    timelineShare.ColorARGB = SourceSqlCeValueHelper.GetInt(row[7]);
                    yield return timelineShare;
                }
            }
        }

        /// <summary>
        /// Yields the key/value rows of SyncServerSettings from the server-sync file, one object
        /// per row.
        /// </summary>
        public IEnumerable<SourceSyncServerSettings> ReadSyncServerSettings(CancellationToken token)
        {
            using (SqlCeConnection conn = new SqlCeConnection("datasource=" + ServerSyncDatabaseFiles.ServerDatabaseFile + "; persist security info=True; file mode=read write"))
            {
                conn.Open();

                string query = @"
SELECT [SetKey]
      ,[SetValue]
      ,[IsSecured]
  FROM [dbo].[SyncServerSettings]";

                foreach (var row in conn.Query(query))
                {
                    var settings = Oblatix.ManicTime.Common.Deps.Container.ResolveNamed<SourceSyncServerSettings>("source");
                    settings.SetKey = SourceSqlCeValueHelper.GetString(row[0]);

                    var setValue = SourceSqlCeValueHelper.GetString(row[1]);

					// Only keys beginning with "email-" have their value passed through
					// SecureStringHelper.ProtectString. Every other key keeps the text as read.
					// String.StartsWith(string) is case-sensitive under the current culture, so
					// "email-x" is protected while "Email-x" is not.
					if (settings.SetKey.StartsWith("email-"))
					{
						setValue = SecureStringHelper.ProtectString(SourceSqlCeValueHelper.GetString(row[1]));
					}

					settings.SetValue = setValue;
                    // IsSecured is copied from its column whatever the key. It does not record
                    // whether the protection step above ran.
                    settings.IsSecured = SourceSqlCeValueHelper.GetBoolean(row[2]);
                    yield return settings;
                }
            }
        }

        /// <summary>
        /// Yields one SourceTagGroup per TagGroup row. This and all the readers after it use the
        /// local database file instead of the server-sync file.
        /// </summary>
        public IEnumerable<SourceTagGroup> ReadTagGroups(CancellationToken token)
        {
            using (SqlCeConnection conn = new SqlCeConnection("datasource=" + ServerSyncDatabaseFiles.LocalDatabaseFile + "; persist security info=True; file mode=read write"))
            {
                conn.Open();

                // There are 26 columns, read as indexes 0 through 25. The blank lines split them
                // into the same four blocks as the assignments below, which makes the
                // position-to-property mapping easier to check after an edit. There is no ORDER
                // BY, so rows arrive in whatever order the engine returns. OrderIndex is carried
                // along for any ordering done later.
                string query = @"
SELECT [Guid]
	  ,[Name]
      ,[OrderIndex]
      ,[IsHidden]
      ,[IsOneLiner]
      ,[ActiveTagAppearancePriorityLevel]
      ,[UnapprovedActiveTagAppearancePriorityLevel]
      ,[ActiveTagMulticlickBehaviour]
      ,[IsPartoOfLayers]
      ,[LayerOrderScore]
      ,[DividesWithTags]

	  ,[LightModeColorRGB]
	  ,[DarkModeColorRGB]
      ,[BackgroundStyle]
      ,[FrameStyle]

      ,[ShowNameOnProjectView]
      ,[ShowNameOnGraph]
      ,[ShowNameOnActiveTag]
      ,[UseColorMonthGraphBar]
      ,[UseColorInDayGraph]
      ,[ShowColorOnGraph]
      ,[ShowColorOnActiveTag]
      ,[ShowNameOnGraphDarkMode]
      ,[ShowColorOnGraphDarkMode]
      ,[ShowNameInBatteryBar]
      ,[ShowColorInBatteryBar]
  FROM [TagGroup]";

                foreach (var row in conn.Query(query))
                {
                    var settings = Oblatix.ManicTime.Common.Deps.Container.ResolveNamed<SourceTagGroup>("source");
                    settings.Guid = SourceSqlCeValueHelper.GetString(row[0]);
                    settings.Name = SourceSqlCeValueHelper.GetString(row[1]);
                    settings.OrderIndex = SourceSqlCeValueHelper.GetInt(row[2]);
                    settings.IsHidden = SourceSqlCeValueHelper.GetBoolean(row[3]);
                    settings.IsOneLiner = SourceSqlCeValueHelper.GetBoolean(row[4]);
                    settings.ActiveTagAppearancePriorityLevel = SourceSqlCeValueHelper.GetInt(row[5]);
                    settings.UnapprovedActiveTagAppearancePriorityLevel = SourceSqlCeValueHelper.GetInt(row[6]);
                    settings.ActiveTagMulticlickBehaviour = SourceSqlCeValueHelper.GetInt(row[7]);
                    // IsPartoOfLayers is read as an integer rather than a boolean. The property
                    // name is kept as it stands.
                    settings.IsPartoOfLayers = SourceSqlCeValueHelper.GetInt(row[8]);
                    settings.LayerOrderScore = SourceSqlCeValueHelper.GetInt(row[9]);
                    // DividesWithTags is passed on as raw text. Any structure inside it is not
                    // interpreted here.
                    settings.DividesWithTags = SourceSqlCeValueHelper.GetString(row[10]);
                    
                    settings.LightModeColorRGB = SourceSqlCeValueHelper.GetInt(row[11]);
                    settings.DarkModeColorRGB = SourceSqlCeValueHelper.GetInt(row[12]);
                    settings.BackgroundStyle = SourceSqlCeValueHelper.GetInt(row[13]);
                    settings.FrameStyle = SourceSqlCeValueHelper.GetInt(row[14]);

                    settings.ShowNameOnProjectView = SourceSqlCeValueHelper.GetBoolean(row[15]);
                    settings.ShowNameOnGraph = SourceSqlCeValueHelper.GetBoolean(row[16]);
                    settings.ShowNameOnActiveTag = SourceSqlCeValueHelper.GetBoolean(row[17]);
                    settings.UseColorMonthGraphBar = SourceSqlCeValueHelper.GetBoolean(row[18]);
                    settings.UseColorInDayGraph = SourceSqlCeValueHelper.GetBoolean(row[19]);
                    settings.ShowColorOnGraph = SourceSqlCeValueHelper.GetBoolean(row[20]);
                    settings.ShowColorOnActiveTag = SourceSqlCeValueHelper.GetBoolean(row[21]);
                    settings.ShowNameOnGraphDarkMode = SourceSqlCeValueHelper.GetBoolean(row[22]);
                    settings.ShowColorOnGraphDarkMode = SourceSqlCeValueHelper.GetBoolean(row[23]);
                    settings.ShowNameInBatteryBar = SourceSqlCeValueHelper.GetBoolean(row[24]);
                    settings.ShowColorInBatteryBar = SourceSqlCeValueHelper.GetBoolean(row[25]);
                    yield return settings;
                }            
            }
        }

        /// <summary>
        /// Yields the tag-group shortcut rows. TagGroupGuid links each one to a SourceTagGroup.Guid
        /// from ReadTagGroups.
        /// </summary>
        public IEnumerable<SourceTagGroupShortcut> ReadTagGroupShortcuts(CancellationToken token)
        {
            using (SqlCeConnection conn = new SqlCeConnection("datasource=" + ServerSyncDatabaseFiles.LocalDatabaseFile + "; persist security info=True; file mode=read write"))
            {
                conn.Open();

                string query = @"
SELECT [Guid]
	  ,[TagGroupGuid]
	  ,[ShortcutFilter]
      ,[RankDays]
      ,[SubstractDays]
  FROM [TagGroupShortcut]
";

                foreach (var row in conn.Query(query))
                {
                    var settings = Oblatix.ManicTime.Common.Deps.Container.ResolveNamed<SourceTagGroupShortcut>("source");
                    settings.Guid = SourceSqlCeValueHelper.GetString(row[0]);
                    settings.TagGroupGuid = SourceSqlCeValueHelper.GetString(row[1]);
                    settings.ShortcutFilter = SourceSqlCeValueHelper.GetString(row[2]);
                    // RankDays and SubstractDays go through the nullable reader, unlike the plain
                    // GetInt used for most integer columns. These are the columns where a missing
                    // value is kept distinct from a number.
                    settings.RankDays = SourceSqlCeValueHelper.GetNullableInt(row[3]);
                    settings.SubstractDays = SourceSqlCeValueHelper.GetNullableInt(row[4]);
                    yield return settings;
                }                
            }
        }

        /// <summary>
        /// Yields one SourceLayer per Layer row. Guid is the key that ReadLayerTagPaths and
        /// ReadTagGroupLayers refer to.
        /// </summary>
        public IEnumerable<SourceLayer> ReadLayers(CancellationToken token)
        {
            using (SqlCeConnection conn = new SqlCeConnection("datasource=" + ServerSyncDatabaseFiles.LocalDatabaseFile + "; persist security info=True; file mode=read write"))
            {
                conn.Open();

                string query = @"
SELECT [Guid]
      ,[Name]
      ,[IsEnabled]
      ,[AssignToDurationGroups]
      ,[SplitDurationGroup]
  FROM [Layer]
";

                foreach (var row in conn.Query(query))
                {
                    var settings = Oblatix.ManicTime.Common.Deps.Container.ResolveNamed<SourceLayer>("source");
                    settings.Guid = SourceSqlCeValueHelper.GetString(row[0]);
                    settings.Name = SourceSqlCeValueHelper.GetString(row[1]);
                    settings.IsEnabled = SourceSqlCeValueHelper.GetBoolean(row[2]);
                    settings.AssignToDurationGroups = SourceSqlCeValueHelper.GetString(row[3]);
                    settings.SplitDurationGroup = SourceSqlCeValueHelper.GetBoolean(row[4]);
                    yield return settings;
                }
            }
        }

        /// <summary>
        /// Yields the LayerTagPath rows. They have no Guid of their own and belong to a layer
        /// through LayerGuid, with OrderIndex giving their position within that layer.
        /// </summary>
        public IEnumerable<SourceLayerTagPath> ReadLayerTagPaths(CancellationToken token)
        {
            using (SqlCeConnection conn = new SqlCeConnection("datasource=" + ServerSyncDatabaseFiles.LocalDatabaseFile + "; persist security info=True; file mode=read write"))
            {
                conn.Open();

                string query = @"
SELECT [LayerGuid]
      ,[Path]
      ,[IsReadOnly]
      ,[Constant]
      ,[SplitBy]
      ,[SplitByDouble]
      ,[ReplaceValue]
      ,[OrderIndex]
      ,[IgnoreCase]
  FROM [LayerTagPath]
";

                foreach (var row in conn.Query(query))
                {
                    var settings = Oblatix.ManicTime.Common.Deps.Container.ResolveNamed<SourceLayerTagPath>("source");
                    settings.LayerGuid = SourceSqlCeValueHelper.GetString(row[0]);
                    settings.Path = SourceSqlCeValueHelper.GetString(row[1]);
                    settings.IsReadOnly = SourceSqlCeValueHelper.GetBoolean(row[2]);
                    settings.Constant = SourceSqlCeValueHelper.GetString(row[3]);
                    settings.SplitBy = SourceSqlCeValueHelper.GetString(row[4]);
                    settings.SplitByDouble = SourceSqlCeValueHelper.GetBoolean(row[5]);
                    settings.ReplaceValue = SourceSqlCeValueHelper.GetString(row[6]);
                    settings.OrderIndex = SourceSqlCeValueHelper.GetInt(row[7]);
                    settings.IgnoreCase = SourceSqlCeValueHelper.GetBoolean(row[8]);
                    yield return settings;
                }
            }
        }

        /// <summary>
        /// Yields the link rows that pair a tag group with a layer. Each object holds only the two
        /// guids, so one group can appear with several layers and the reverse.
        /// </summary>
        public IEnumerable<SourceTagGroupLayer> ReadTagGroupLayers(CancellationToken token)
        {
            using (SqlCeConnection conn = new SqlCeConnection("datasource=" + ServerSyncDatabaseFiles.LocalDatabaseFile + "; persist security info=True; file mode=read write"))
            {
                conn.Open();

                string query = @"
SELECT [TagGroupGuid]
      ,[LayerGuid]
  FROM [TagGroupLayer]
";

                foreach (var row in conn.Query(query))
                {
                    var settings = Oblatix.ManicTime.Common.Deps.Container.ResolveNamed<SourceTagGroupLayer>("source");
                    settings.TagGroupGuid = SourceSqlCeValueHelper.GetString(row[0]);
                    settings.LayerGuid = SourceSqlCeValueHelper.GetString(row[1]);
                    yield return settings;
                }
            }
        }

        /// <summary>
        /// Yields one SourceTagGroupItem per TagGroupItem row. TagGroupGuid ties it to its group.
        /// </summary>
        public IEnumerable<SourceTagGroupItem> ReadTagGroupItems(CancellationToken token)
        {
            using (SqlCeConnection conn = new SqlCeConnection("datasource=" + ServerSyncDatabaseFiles.LocalDatabaseFile + "; persist security info=True; file mode=read write"))
            {
                conn.Open();

                // The item's own Guid is column 4, not column 0, because the SELECT lists the
                // group guid, name, sort index and special flag first. Check the indexes if this
                // list is reordered.
                string query = @"
SELECT [TagGroupGuid]
      ,[TagName]	  
      ,[SortIndex]
      ,[IsSpecial]
	  ,[Guid]
      ,[LongerPrefix]
      ,[ReplaceValue]
      ,[TagNameDecoded]
	  ,[LightModeColorRGB]
	  ,[DarkModeColorRGB]
  FROM [TagGroupItem]
";

                foreach (var row in conn.Query(query))
                {
                    var settings = Oblatix.ManicTime.Common.Deps.Container.ResolveNamed<SourceTagGroupItem>("source");
                    settings.TagGroupGuid = SourceSqlCeValueHelper.GetString(row[0]);
                    settings.TagName = SourceSqlCeValueHelper.GetString(row[1]);
                    settings.SortIndex = SourceSqlCeValueHelper.GetInt(row[2]);
                    settings.IsSpecial = SourceSqlCeValueHelper.GetBoolean(row[3]);
                    settings.Guid = SourceSqlCeValueHelper.GetString(row[4]);
                    // LongerPrefix is read as an integer.
                    settings.LongerPrefix = SourceSqlCeValueHelper.GetInt(row[5]);
                    settings.ReplaceValue = SourceSqlCeValueHelper.GetString(row[6]);
                    settings.TagNameDecoded = SourceSqlCeValueHelper.GetString(row[7]);
                    settings.LightModeColorRGB = SourceSqlCeValueHelper.GetInt(row[8]);
                    settings.DarkModeColorRGB = SourceSqlCeValueHelper.GetInt(row[9]);
                    yield return settings;
                }
            }
        }

        /// <summary>
        /// Yields one SourceTagShortcut per TagShortcuts row, from 15 columns at indexes 0 through
        /// 14.
        /// </summary>
        public IEnumerable<SourceTagShortcut> ReadTagShortcuts(CancellationToken token)
        {
            using (SqlCeConnection conn = new SqlCeConnection("datasource=" + ServerSyncDatabaseFiles.LocalDatabaseFile + "; persist security info=True; file mode=read write"))
            {
                conn.Open();

                string query = @"
SELECT [Guid]
	  ,[ShortcutFilter]
	  ,[CompareIgnoreCase]
      ,[AutoOpenAddTag]
      ,[AutoSelectAllText]
      ,[ReplaceValue]
      ,[IgnorableCharacters]
      ,[ReplaceSpecialCharacters]
      ,[Name]
      ,[ShortcutKeyModifiers]
      ,[ShortcutAssignedKey]
      ,[ShortcutToolTip]
      ,[ShowInMoreTagsMenu]
      ,[Icon]
      ,[SingleClickBehaviour]
  FROM [TagShortcuts]";

                foreach (var row in conn.Query(query))
                {
                    var settings = Oblatix.ManicTime.Common.Deps.Container.ResolveNamed<SourceTagShortcut>("source");
                    settings.Guid = SourceSqlCeValueHelper.GetString(row[0]);
                    settings.ShortcutFilter = SourceSqlCeValueHelper.GetString(row[1]);
                    settings.CompareIgnoreCase = SourceSqlCeValueHelper.GetBoolean(row[2]);
                    settings.AutoOpenAddTag = SourceSqlCeValueHelper.GetBoolean(row[3]);
                    settings.AutoSelectAllText = SourceSqlCeValueHelper.GetBoolean(row[4]);
                    settings.ReplaceValue = SourceSqlCeValueHelper.GetString(row[5]);
                    settings.IgnorableCharacters = SourceSqlCeValueHelper.GetString(row[6]);
                    settings.ReplaceSpecialCharacters = SourceSqlCeValueHelper.GetBoolean(row[7]);
                    settings.Name = SourceSqlCeValueHelper.GetString(row[8]);
                    // Key modifiers and the assigned key use the nullable reader, so a shortcut
                    // with no key binding keeps null rather than a number.
                    settings.ShortcutKeyModifiers = SourceSqlCeValueHelper.GetNullableInt(row[9]);
                    settings.ShortcutAssignedKey = SourceSqlCeValueHelper.GetNullableInt(row[10]);
                    settings.ShortcutToolTip = SourceSqlCeValueHelper.GetString(row[11]);
                    settings.ShowInMoreTagsMenu = SourceSqlCeValueHelper.GetBoolean(row[12]);
                    settings.Icon = SourceSqlCeValueHelper.GetString(row[13]);
                    settings.SingleClickBehaviour = SourceSqlCeValueHelper.GetInt(row[14]);
                    yield return settings;
                }
            }
        }

        /// <summary>
        /// Yields one SourceTagSource per TagSource row. Every column is copied as text, except
        /// DisplaysTimestamp, which is read as an integer.
        /// </summary>
        public IEnumerable<SourceTagSource> ReadTagSources(CancellationToken token)
        {
            using (SqlCeConnection conn = new SqlCeConnection("datasource=" + ServerSyncDatabaseFiles.LocalDatabaseFile + "; persist security info=True; file mode=read write"))
            {
                conn.Open();

                string query = @"
SELECT [TagSourceGuid]
      ,[SourceGuid]
      ,[Typename]
      ,[ContextItemGuid]
      ,[Position]
      ,[DisplaysTimestamp]
      ,[DisplaysPath]
      ,[DisplaysAs]
      ,[ApplicationProcessName]
      ,[Context]
      ,[Title]
      ,[Text]
      ,[Url]
  FROM [TagSource]";

                foreach (var row in conn.Query(query))
                {
                    var tagSource = Oblatix.ManicTime.Common.Deps.Container.ResolveNamed<SourceTagSource>("source");
                    tagSource.TagSourceGuid = SourceSqlCeValueHelper.GetString(row[0]);
                    tagSource.SourceGuid = SourceSqlCeValueHelper.GetString(row[1]);
                    tagSource.Typename = SourceSqlCeValueHelper.GetString(row[2]);
                    tagSource.ContextItemGuid = SourceSqlCeValueHelper.GetString(row[3]);
                    tagSource.Position = SourceSqlCeValueHelper.GetString(row[4]);
                    tagSource.DisplaysTimestamp = SourceSqlCeValueHelper.GetInt(row[5]);
                    tagSource.DisplaysPath = SourceSqlCeValueHelper.GetString(row[6]);
                    tagSource.DisplaysAs = SourceSqlCeValueHelper.GetString(row[7]);
                    tagSource.ApplicationProcessName = SourceSqlCeValueHelper.GetString(row[8]);
                    tagSource.Context = SourceSqlCeValueHelper.GetString(row[9]);
                    tagSource.Title = SourceSqlCeValueHelper.GetString(row[10]);
                    tagSource.Text = SourceSqlCeValueHelper.GetString(row[11]);
                    tagSource.Url = SourceSqlCeValueHelper.GetString(row[12]);
                    yield return tagSource;
                }                
            }
        }

        /// <summary>
        /// Each TagSourceInstance row holds a single JSON column, which is deserialized straight
        /// into the result object. The container is not used here.
        /// </summary>
        public IEnumerable<SourceTagSourceInstance> ReadTagSourceInstances(CancellationToken token)
        {
            using (SqlCeConnection conn = new SqlCeConnection("datasource=" + ServerSyncDatabaseFiles.LocalDatabaseFile + "; persist security info=True; file mode=read write"))
            {
                conn.Open();

                string query = @"
SELECT [TagSourceInstanceJSON]
  FROM [TagSourceInstance]";
                
                // Deserialization here uses Json.NET's default settings, not
                // JsonSerialization.Settings as in ReadApprovedServerTags, so any behaviour those
                // settings add does not apply to these rows.
                foreach (var row in conn.Query(query))               
                    yield return JsonConvert.DeserializeObject<SourceTagSourceInstance>(SourceSqlCeValueHelper.GetString(row[0]));
            }
        }        

        /// <summary>
        /// Works the same way as ReadTagSourceInstances: one JSON column per row, deserialized with
        /// default settings into the result type.
        /// </summary>
        public IEnumerable<SourceTagSourceInstanceDocument> ReadTagSourceInstanceDocuments(CancellationToken token)
        {
            using (SqlCeConnection conn = new SqlCeConnection("datasource=" + ServerSyncDatabaseFiles.LocalDatabaseFile + "; persist security info=True; file mode=read write"))
            {
                conn.Open();

                string query = @"
SELECT [TagSourceInstanceDocumentJSON]
  FROM [TagSourceInstanceDocument]";

                foreach (var row in conn.Query(query))
                    yield return JsonConvert.DeserializeObject<SourceTagSourceInstanceDocument>(SourceSqlCeValueHelper.GetString(row[0]));
            }
        }

        /// <summary>
        /// Yields the active-tag documents. Each one is built from the JSON in column 2, and then
        /// two fields are filled from their own columns.
        /// </summary>
        public IEnumerable<SourceActiveTagDocument> ReadActiveTagDocuments(CancellationToken token)
        {
            using (SqlCeConnection conn = new SqlCeConnection("datasource=" + ServerSyncDatabaseFiles.LocalDatabaseFile + "; persist security info=True; file mode=read write"))
            {
                conn.Open();

                string query = @"
SELECT [LocalTimelineGuid]
      ,[DateFrom]
      ,[DocumentJSON]
  FROM [ActiveTagDocument]";
                
                foreach (var row in conn.Query(query))
                {
                    // LocalTimelineGuid and DateFrom are assigned after deserialization, so the
                    // table columns replace any values of the same name inside the JSON.
                    var document = JsonConvert.DeserializeObject<SourceActiveTagDocument>(SourceSqlCeValueHelper.GetString(row[2]));
                    document.LocalTimelineGuid = SourceSqlCeValueHelper.GetString(row[0]);
                    document.DateFrom = SourceSqlCeValueHelper.GetDateTime(row[1]);
                    yield return document;
                }
            }
        }

        /// <summary>
        /// Yields one SourceActiveTagRating per Rating row. Type and Score are read as nullable, so
        /// a rating that lacks them carries null.
        /// </summary>
        public IEnumerable<SourceActiveTagRating> ReadActiveTagRatings(CancellationToken token)
        {
            using (SqlCeConnection conn = new SqlCeConnection("datasource=" + ServerSyncDatabaseFiles.LocalDatabaseFile + "; persist security info=True; file mode=read write"))
            {
                conn.Open();

                string query = @"
SELECT [TagName]
      ,[Emoji]
      ,[Type]
      ,[Score]
      ,[Title]
      ,[Description]
      ,[Icon]
  FROM [Rating]";

                foreach (var row in conn.Query(query))
                {
                    var document = Oblatix.ManicTime.Common.Deps.Container.ResolveNamed<SourceActiveTagRating>("source");
                    document.TagName = SourceSqlCeValueHelper.GetString(row[0]);
                    document.Emoji = SourceSqlCeValueHelper.GetString(row[1]);
                    document.Type = SourceSqlCeValueHelper.GetNullableInt(row[2]);
                    document.Score = SourceSqlCeValueHelper.GetNullableInt(row[3]);
                    document.Title = SourceSqlCeValueHelper.GetString(row[4]);
                    document.Description = SourceSqlCeValueHelper.GetString(row[5]);
                    document.Icon = SourceSqlCeValueHelper.GetString(row[6]);
                    yield return document;
                }
            }
        }

        /// <summary>
        /// Yields entries from the LweCache table for the tag, timeline and process held in each
        /// row.
        /// </summary>
        public IEnumerable<SourceActiveTagLastDurationQuery> ReadActiveTagLastDurationQueries(CancellationToken token)
        {
            using (SqlCeConnection conn = new SqlCeConnection("datasource=" + ServerSyncDatabaseFiles.LocalDatabaseFile + "; persist security info=True; file mode=read write"))
            {
                conn.Open();

                string query = @"
SELECT [TagName]
      ,[TimelineGuid]
      ,[ProcessGuid]
      ,[LweJSON]
      ,[Timestamp]
  FROM [LweCache]";

                foreach (var row in conn.Query(query))
                {
                    var document = Oblatix.ManicTime.Common.Deps.Container.ResolveNamed<SourceActiveTagLastDurationQuery>("source");
                    document.TagName = SourceSqlCeValueHelper.GetString(row[0]);
                    document.TimelineGuid = SourceSqlCeValueHelper.GetString(row[1]);
                    document.ProcessGuid = SourceSqlCeValueHelper.GetString(row[2]);
                    // The stored JSON is parsed into SourceLastDurationKeyValuePair and then
                    // written out again. Under Json.NET defaults, properties that type does not
                    // declare are dropped, and the result is compact text produced by the
                    // JsonSerialization.UTF8IncludeNulls settings instead of the original string.
                    var item = JsonConvert.DeserializeObject<SourceLastDurationKeyValuePair>(SourceSqlCeValueHelper.GetString(row[3]));
                    document.LweJSON = JsonConvert.SerializeObject(item, Newtonsoft.Json.Formatting.None, JsonSerialization.UTF8IncludeNulls);
                    // The DateTimeOffset(DateTime) constructor takes its offset from the value's
                    // Kind. Utc gives +00:00, while Local or Unspecified takes the machine's local
                    // offset. For example, an Unspecified 10:00 read on a machine at UTC+2 becomes
                    // 10:00 +02:00.
                    document.Timestamp = new DateTimeOffset(SourceSqlCeValueHelper.GetDateTime(row[4]));                    
                    yield return document;
                }
            }
        }

    }
}
