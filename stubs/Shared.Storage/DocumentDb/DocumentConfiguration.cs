// Stands in for the maker's storage library: how a document type is stored (collection, key, secondary key, metadata).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Shared.Storage.DocumentDb
{
    public static class DocumentConfiguration
    {
        public static DocumentConfiguration<T> Create<T>()
        {
            return new DocumentConfiguration<T>();
        }
    }

    // What the store keeps beside a document; Revision and LastModified are the same values under their other names.
    public class DocumentMetadata
    {
        public string Id { get; }

        public string Timestamp { get; }

        public DateTime UpdatedUtcTime { get; }

        public string Revision => Timestamp;

        public DateTime LastModified => UpdatedUtcTime;

        public DocumentMetadata(string id, string timestamp, DateTime updatedUtcTime)
        {
            Id = id;
            Timestamp = timestamp;
            UpdatedUtcTime = updatedUtcTime;
        }
    }

    public class DocumentConfiguration<T>
    {
        public string CollectionName { get; private set; } = typeof(T).Name;

        // Null: the store numbers the documents.
        public Func<T, string> KeySelector { get; private set; }

        public Func<T, string> SecondaryKeySelector { get; private set; }

        public Func<T, DocumentMetadata, T> Initializer { get; private set; }

        // Metadata columns that get an index.
        public List<string> IndexedColumns { get; } = new List<string>();

        public DocumentConfiguration<T> WithCollectionName(string collectionName)
        {
            CollectionName = collectionName;
            return this;
        }

        // assignedByCaller false: the store gives each new document the next number.
        public DocumentConfiguration<T> UsingKey(Func<T, int> key, bool assignedByCaller)
        {
            KeySelector = assignedByCaller ? (Func<T, string>)(document => key(document).ToString(CultureInfo.InvariantCulture)) : null;
            updateKey = document => key(document).ToString(CultureInfo.InvariantCulture);
            return this;
        }

        // A text key, always given by the document.
        public DocumentConfiguration<T> UsingKey(Func<T, string> key)
        {
            KeySelector = key;
            updateKey = key;
            return this;
        }

        public DocumentConfiguration<T> BySecondaryKey(Func<T, string> key, Func<string, string> normalize)
        {
            SecondaryKeySelector = document => normalize(key(document));
            IndexedColumns.Add("SecondaryKey");
            return this;
        }

        public DocumentConfiguration<T> WithTimestamp(Func<T, string> timestamp)
        {
            return this;
        }

        public DocumentConfiguration<T> WithUpdatedTime(Func<T, DateTime> updatedTime, bool indexed)
        {
            if (indexed)
                IndexedColumns.Add("UpdatedUtcTime");
            return this;
        }

        public DocumentConfiguration<T> WithInitializer(Func<T, DocumentMetadata, T> initializer)
        {
            Initializer = initializer;
            return this;
        }

        public DocumentConfiguration<T> WithId(Func<T, int> id, bool assignedByCaller)
        {
            return UsingKey(id, assignedByCaller);
        }

        public DocumentConfiguration<T> WithShardKey(Func<T, string> key, Func<string, string> normalize)
        {
            return BySecondaryKey(key, normalize);
        }

        // A DateTime is the updated time, anything else the timestamp.
        public DocumentConfiguration<T> WithMetadataIndexed<TValue>(Func<T, TValue> value, bool indexed = true)
        {
            if (indexed)
                IndexedColumns.Add(typeof(TValue) == typeof(DateTime) ? "UpdatedUtcTime" : "Timestamp");
            return this;
        }

        public DocumentConfiguration<T> WithMetadataMapping(Func<T, DocumentMetadata, T> mapping)
        {
            return WithInitializer(mapping);
        }

        // The key of a stored document, for updates.
        public string GetKey(T document)
        {
            return updateKey(document);
        }

        private Func<T, string> updateKey;
    }

    public class DocumentQuery
    {
        public static DocumentQuery All { get; } = new DocumentQuery(null);

        // Null: every document.
        public string[] Keys { get; }

        private DocumentQuery(string[] keys)
        {
            Keys = keys;
        }

        public DocumentQuery WithKeys(params string[] keys)
        {
            return new DocumentQuery(keys);
        }
    }
}
