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

// Tag combination list configuration steps.
internal static class ajs { public static DocumentConfiguration<T> fmj<T>(DocumentConfiguration<T> configuration, string name) => configuration.WithCollectionName(name); }

internal static class ajt { public static DocumentConfiguration<T> fml<T>(DocumentConfiguration<T> configuration, Func<T, int> key, bool flag) => configuration.UsingKey(key, flag); }

internal static class aju { public static DocumentConfiguration<T> fmn<T>(DocumentConfiguration<T> configuration) => configuration; }

internal static class ajv { public static DocumentConfiguration<T> fmp<T>(DocumentConfiguration<T> configuration, Func<T, string> key, Func<string, string> map) => configuration.BySecondaryKey(key, map); }

internal static class ajw { public static DocumentConfiguration<T> fmr<T>(DocumentConfiguration<T> configuration, Func<T, string> timestamp) => configuration.WithTimestamp(timestamp); }

internal static class ajx { public static DocumentConfiguration<T> fmt<T>(DocumentConfiguration<T> configuration, Func<T, DocumentMetadata, T> initializer) => configuration.WithInitializer(initializer); }

internal static class ajz { public static string fmx(TagCombinationListDto list) => list.TagSourceInstanceId.ToString(System.Globalization.CultureInfo.InvariantCulture); }

// The secondary key is compared case-insensitively, as the tag source instance names are.
internal static class adr { public static string fah(string key) => key; }

internal static class qf { public static string dzk(string key) => key.ToLowerInvariant(); }

internal static class ads { public static string faj(string key) => key; }

internal static class aka { public static void fmz(TagCombinationListDto list, int id) => list.TagCombinationListId = id; }

internal static class akb { public static void fnb(TagCombinationListDto list, string timestamp) => list.Timestamp = timestamp; }

internal static class adt { public static string fal(DocumentMetadata metadata) => metadata.Id; }

internal static class adu { public static int fan(string value) => int.Parse(value); }

internal static class adv { public static string fap(DocumentMetadata metadata) => metadata.Timestamp; }
