using System;
using System.Collections.Generic;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.QuickBooksExport;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource;
using Shared.Storage.DocumentDb;
using Shared.Storage.QuickBooksSettings;

// One-method helpers of the Target code and QuickBooksSettingsMapper.

internal static class ConvertInfo { public static IDictionary<int, string> GetScannerInfo(MigrationInfo info) => info.Servers; }

internal static class ajr { public static void fmh(ServerTagSourceSettings settings, string serverId) => settings.ServerId = serverId; }
