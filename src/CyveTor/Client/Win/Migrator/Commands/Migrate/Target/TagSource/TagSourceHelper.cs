/*
 * Converts tag source instance records read from a source database into target documents, and
 * builds tag combination cache DTOs for instances that already have target ids. Each source record
 * is routed by its ServiceProviderId to a per-kind migration helper, which may replace it or drop
 * it. Surviving records are converted and paired with a document id. The cache step takes a map
 * from source instance id to target instance id and attaches the matching cached tag combinations
 * to the target id.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.ServerTags;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    public static class TagSourceHelper
    {
        /// <summary>
        /// The per-kind migration runs lazily and only executes when ToArray enumerates the Select.
        /// The paired id is the DocumentId of the document a helper returned, which may not be the
        /// record that was read.
        /// </summary>
        public static Tuple<int, TagSourceInstanceDocument>[] CreateTagSourceInstanceDocuments(SourceDatabaseReader sourceDatabaseReader, MigrationInfo migrationInfo, CancellationToken cancellationToken)
        {
            var sourceTagSourceInstanceDocuments = sourceDatabaseReader.GetTagSourceInstanceDocumentsByColumns(cancellationToken).CreateTagSourceInstanceDocuments(sourceDatabaseReader, migrationInfo, cancellationToken);
            return sourceTagSourceInstanceDocuments.Select(a => Tuple.Create(a.DocumentId, CreateTagSourceInstanceDocument(a))).ToArray();
        }

        /// <summary>
        /// Deferred iterator. Records of the two recognised kinds go through their helper, and
        /// every other kind passes through unchanged.
        /// </summary>
        private static IEnumerable<SourceTagSourceInstanceDocument> CreateTagSourceInstanceDocuments(this IEnumerable<SourceTagSourceInstanceDocument> sourceTagSourceInstanceDocuments, SourceDatabaseReader sourceDatabaseReader, MigrationInfo migrationInfo, CancellationToken cancellationToken)
        {
            foreach (var sourceTagSourceInstanceDocument in sourceTagSourceInstanceDocuments)
            {
                var kind = sourceTagSourceInstanceDocument.ServiceProviderId;
                SourceTagSourceInstanceDocument result;

                switch (kind)
                {
                    case "manicTime/application":
                        {
                            result = ServerTagsHelper.MigrateDocument(sourceTagSourceInstanceDocument, migrationInfo);
                        }
                        break;

                    case "manicTime/tag":
                        {
                            result = FreshBooksHelper.MigrateDocument(sourceTagSourceInstanceDocument, sourceDatabaseReader, cancellationToken);
                        }
                        break;

                    default:
                        result = sourceTagSourceInstanceDocument;
                        break;
                }

                // A null from a helper means the record is dropped: nothing is yielded for it, so
                // it has no entry in the caller's array.
                if (result == null)
                    continue;

                yield return result;
            }
        }

        /// <summary>
        /// Copies the descriptive fields across. The ExpandoObjectConverter makes nested JSON
        /// objects in the settings come out as expandos too.
        /// </summary>
        private static TagSourceInstanceDocument CreateTagSourceInstanceDocument(SourceTagSourceInstanceDocument sourceTagSourceInstanceDocument)
        {
            var tagSourceInstanceDocument = new TagSourceInstanceDocument();
            tagSourceInstanceDocument.ServiceProviderId = sourceTagSourceInstanceDocument.ServiceProviderId;
            tagSourceInstanceDocument.StartingTags = sourceTagSourceInstanceDocument.StartingTags;
            tagSourceInstanceDocument.Name = sourceTagSourceInstanceDocument.Name;
            tagSourceInstanceDocument.IsApprovedTagSource = sourceTagSourceInstanceDocument.IsApprovedTagSource;
            // Null settings become an empty string, which Json.NET deserializes to null rather
            // than throwing, so the target gets null Settings instead of an empty object.
            tagSourceInstanceDocument.Settings = JsonConvert.DeserializeObject<ExpandoObject>(sourceTagSourceInstanceDocument.SerializedSettings ?? string.Empty, new ExpandoObjectConverter());

            return tagSourceInstanceDocument;
        }

        /// <summary>
        /// For each map entry, the cache record whose TagSourceInstanceId equals the key becomes a
        /// DTO carrying the value as its id. For example, entry 5→12 with a cache record for 5
        /// yields a DTO with id 12. Entries with no cache record are dropped. If several records
        /// share an id, only the first counts.
        /// </summary>
        public static TagCombinationListDto[] CreateTagSourceInstanceCacheDocuments(SourceDatabaseReader sourceDatabaseReader, Dictionary<int, int> migratedTagSourceInstanceIdMap, CancellationToken cancellationToken)
        {
            // Materialised once so that every map entry searches the same in-memory array.
            var sourceTagSourceInstanceCacheDocuments = sourceDatabaseReader.GetTagSourceInstanceCacheDocumentsByColumns(cancellationToken).ToArray();
            var result = migratedTagSourceInstanceIdMap.Select(item =>
            {
                var sourceTagSourceInstanceCacheDocument = sourceTagSourceInstanceCacheDocuments.FirstOrDefault(a => a.TagSourceInstanceId == item.Key);
                return CreateTagCombinationApiDocument(sourceTagSourceInstanceCacheDocument, item.Value);
            }).Where(a => a != null);

            return result.ToArray();
        }

        private static TagCombinationListDto CreateTagCombinationApiDocument(SourceTagSourceInstanceCacheDocument sourceTagSourceInstanceCacheDocument, int tagSourceInstanceId)
        {
            // Null arrives here when FirstOrDefault found no cache record for a map key, and the
            // caller's Where then removes it.
            if (sourceTagSourceInstanceCacheDocument == null)
                return null;

            var tagCombinationApiDocument = new TagCombinationListDto();
            tagCombinationApiDocument.TagSourceInstanceId = tagSourceInstanceId;
            // Each cached entry becomes one combination built from its Tags and Notes, in the same
            // order.
            tagCombinationApiDocument.TagCombinations = sourceTagSourceInstanceCacheDocument.Tags.Select(a => new TagCombinationDto(a.Tags, a.Notes)).ToArray();

            tagCombinationApiDocument.CacheTimestamp = sourceTagSourceInstanceCacheDocument.Timestamp;
            return tagCombinationApiDocument;
        }
    }
}
