/*
 * Reads migration inputs from a source store and turns them into settings entries or arrays of
 * Change records. SaveLastSourceRecordId and SyncServerSettings replace the caller's settings
 * through a ref parameter with the value returned by With, and leave it as it was when the source
 * has nothing to add. BuildChangeLogs and BuildFolderChanges load source folders or groups and
 * pass each one to TryMigrateFolder or TryMigrateGroup, which receive a shared change list plus a
 * sequence and change index by reference. Each method opens a logger scope and disposes it in a
 * finally block, so the scope closes on early returns and exceptions too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Oblatix.ManicTime.Common.Proxies.Interfaces.Logger;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.StartupServices;
using Shared.Storage;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using Oblatix.ManicTime.Shared.Storage.Helpers;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Server;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Server.Dtos;

internal partial class MigrationStartupService : IStartupService
{
	private void SaveLastSourceRecordId(ref DynamicSettings settings, CancellationToken cancellationToken)
	{
		int? recordId;
		var scope = Logger.BeginScope(StringResolver.GetString(5829), null);
		try
		{
			recordId = SourceReader.GetSequenceValue(StringResolver.GetString(5843), cancellationToken);
			// A null or zero sequence value returns before With is called, so the caller's
			// settings stay unchanged.
			if (recordId.HasValue == false || recordId == 0)
			{
				return;
			}
			settings = settings.With(StringResolver.GetString(5861), recordId.Value);
		}
		finally
		{
			// BeginScope may return null, so the scope is only disposed when one was created.
			if (!ReferenceEquals(scope, null))
				scope.Dispose();
		}
	}

	private void SyncServerSettings(MigrationInfo info, ref DynamicSettings settings, CancellationToken cancellationToken)
	{
		SettingsServerDto[] otherSettings;
		var scope = Logger.BeginScope(StringResolver.GetString(5887), null);
		try
		{
			// Fetch returns a pair: Item1 is the id written to info.ServerId and Item2 holds the
			// server settings.
			var result = ServerSettingsFetcher.Fetch(SourceReader, stringProtector, info, cancellationToken);
			var lastId = result.Item1;
			var serverSettings = result.Item2;
			// With no settings, neither info.ServerId nor settings is touched.
			if (!serverSettings.Any())
				return;
			info.ServerId = lastId;
			// First throws when no setting passes IsPrimaryServerSetting. By then info.ServerId
			// has already been set, but settings is still unchanged.
			var primarySetting = serverSettings.First(DelegateCache.Instance.IsPrimaryServerSetting);
			settings = settings.With(StringResolver.GetString(5772), primarySetting);
			// Except drops the primary setting and also removes duplicates under the element
			// type's default equality.
			otherSettings = serverSettings.Except(new[] { primarySetting }).ToArray();
			settings = settings.With(StringResolver.GetString(5781), otherSettings);
		}
		finally
		{
			if (!ReferenceEquals(scope, null))
				scope.Dispose();
		}
	}

	/// <summary>
	/// schemaName picks the branch: the document schema yields folder changes, computer usage
	/// yields group changes, and any other schema gets an empty array. The context holds the
	/// caller's folderIdMap instance itself, not a copy.
	/// </summary>
	private Change[] BuildChangeLogs(string schemaName, ChangeLogSchema schema, Dictionary<int, int> folderIdMap, Dictionary<int, int> groupIdMap, Dictionary<int, string> groupNames, Dictionary<string, int> groupIdsByName, CancellationToken cancellationToken)
	{
		var changeLogContext = new ChangeLogContext();
		changeLogContext.Ids = folderIdMap;
		var scope = Logger.BeginScope(StringResolver.GetString(5794), null);
		try
		{
			if (schemaName == ChangeLogSchemas.Document.Id.Value)
			{
				var documentFolders = new DocumentFolderContext();
				var folderKeys = new[] { DocumentFolderKeys.WebSites.GetSourceDocumentFolderKeyHash(), DocumentFolderKeys.Files.GetSourceDocumentFolderKeyHash() };
				documentFolders.Folders = SourceFolderLoader.Load(SourceReader, folderKeys, cancellationToken).ToDictionary(DelegateCache.Instance.GetFolderId);
				// Every required folder key must load. Any missing key is named by its display
				// form in the exception message, which aborts the whole build.
				var missingFolders = folderKeys.Where(documentFolders.IsMissingFolder).Select(DocumentFolderKeys.GetDisplayKeyFromKeyHash).ToArray();
				if (missingFolders.Any())
				{
					throw new InvalidOperationException(string.Concat(StringResolver.GetString(5957), string.Join(StringResolver.GetString(5964), missingFolders), StringResolver.GetString(5961)));
				}
				var folderChanges = new List<Change>();
				// The sequence starts as null and the index at zero. Because both are passed by
				// ref, each TryMigrateFolder call continues from the values the previous call
				// left.
				RandomSequence folderSequence = null;
				var folderChangeIndex = 0;
				// Select is lazy, so FindFolder runs once per key during the loop, in the order
				// the keys are listed.
				var folders = folderKeys.Select(documentFolders.FindFolder);
				foreach (var folder in folders)
				{
					TryMigrateFolder(schemaName, folder.FolderId, changeLogContext.Ids, documentFolders.Folders, folderChanges, ref folderSequence, ref folderChangeIndex);
				}

				return folderChanges.ToArray();
			}
			else
			{
				if (schemaName == ChangeLogSchemas.ComputerUsage.Id.Value)
				{
					var groupLookup = new SourceGroupLookup();
					var usageKeys = new[] { ComputerUsageKeys.Active.GetSourceComputerUsageKeyHash(), ComputerUsageKeys.Away.GetSourceComputerUsageKeyHash(), ComputerUsageKeys.SessionLocked.GetSourceComputerUsageKeyHash(), ComputerUsageKeys.PowerOff.GetSourceComputerUsageKeyHash() };
					groupLookup.Groups = SourceReader.GetGroups(usageKeys, cancellationToken).ToDictionary(DelegateCache.Instance.GetGroupId);
					var missingGroups = usageKeys.Where(groupLookup.IsMissingGroup).Select(ComputerUsageKeys.GetDisplayKeyFromKeyHash).ToArray();
					if (missingGroups.Any())
					{
						throw new InvalidOperationException(string.Concat(StringResolver.GetString(5981), string.Join(StringResolver.GetString(5964), missingGroups), StringResolver.GetString(5961)));
					}

					var groupChanges = new List<Change>();
					RandomSequence groupSequence = null;
					var groupChangeIndex = 0;
					// Only groups that have a folder contribute folder ids. Duplicates are
					// removed, and only ids passing IsMissingId are kept, so those folders are the
					// only ones loaded.
					var folderIds = groupLookup.Groups.Values.Where(DelegateCache.Instance.HasFolder).Select(DelegateCache.Instance.GetGroupFolderId).Distinct().Where(changeLogContext.IsMissingId).ToArray();
					var groupFolders = new Dictionary<int, SourceFolder>();
					// When no folder id remains, the loader is skipped and groupFolders stays
					// empty.
					if (folderIds.Any())
					{
						groupFolders.AddRange(SourceFolderLoader.Load(SourceReader, folderIds, cancellationToken).ToDictionary(DelegateCache.Instance.GetFolderId));
					}

					var groups = usageKeys.Select(groupLookup.FindGroup);
					foreach (var group in groups)
					{
						TryMigrateGroup(schemaName, schema, group.GroupId, changeLogContext.Ids, groupIdMap, groupNames, groupLookup.Groups, groupFolders, groupChanges, groupIdsByName, ref groupSequence, ref groupChangeIndex);
					}

					return groupChanges.ToArray();
				}
			}

			return new Change[0];
		}
		finally
		{
			if (!ReferenceEquals(scope, null))
				scope.Dispose();
		}
	}

	/// <summary>
	/// Builds changes for the folders loaded for timelineId, returning an empty array when none of
	/// their mapped keys is in idMap.
	/// </summary>
	private Change[] BuildFolderChanges(string schemaName, int timelineId, Dictionary<int, int> idMap, RandomSequence randomSequence, int changeIndex, CancellationToken cancellationToken)
	{
		var folderContext = new FolderContext();
		folderContext.IdMap = idMap;
		var scope = Logger.BeginScope(StringResolver.GetString(5989), null);
		try
		{
			var folderFilter = new FolderFilterContext();
			var folders = SourceFolderLoader.Load(SourceReader, timelineId, cancellationToken).ToArray();
			// Distinct runs before the filter, so ids 3, 3, 7 become 3, 7 and then only those
			// passing IsUnmappedId remain.
			folderFilter.FolderIds = folders.Select(DelegateCache.Instance.GetFolderId).Distinct().Where(folderContext.IsUnmappedId).ToArray();

			// If no id passes the filter, the method returns without calling TryMigrateFolder at
			// all.
			if (!folderFilter.FolderIds.Any())
			{
				return new Change[0];
			}

			var changes = new List<Change>();
			// Every loaded folder is attempted, but the dictionary passed with it holds only the
			// filtered folders. randomSequence and changeIndex are plain parameters, so their
			// advances stay inside this method and never reach the caller.
			foreach (var folder in folders)
			{
				// The filtered dictionary is rebuilt on every pass; the loader returns each folder
				// once, so no two filtered folders share a key.
				TryMigrateFolder(schemaName, folder.FolderId, folderContext.IdMap, folders.Where(folderFilter.MatchesFolderId).ToDictionary(DelegateCache.Instance.GetFolderId), changes, ref randomSequence, ref changeIndex);
			}

			return changes.ToArray();
		}
		finally
		{
			if (!ReferenceEquals(scope, null))
				scope.Dispose();
		}
	}
}
