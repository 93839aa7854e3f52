// Stands in for the maker's storage library: change log schemas (timeline types) and their entity types.
using System.Collections.Generic;

namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
    public static class EntityTypes
    {
        public const string Activity = "Activity";
        public const string Group = "Group";
        public const string GroupList = "GroupList";
        public const string Folder = "Folder";
    }

    public class EntitySchema
    {
        private readonly string keyColumnName;

        public EntitySchema(string keyColumnName)
        {
            this.keyColumnName = keyColumnName;
        }

        // Null for entities that are not looked up by key.
        public string GetKeyColumnName()
        {
            return keyColumnName;
        }
    }

    public class ChangeLogSchemaId
    {
        public string Value { get; }

        public ChangeLogSchemaId(string value)
        {
            Value = value;
        }
    }

    public class ChangeLogSchema
    {
        public ChangeLogSchemaId Id { get; }

        public IReadOnlyDictionary<string, EntitySchema> Entities { get; }

        public ChangeLogSchema(string name)
        {
            Id = new ChangeLogSchemaId(name);
            Entities = new Dictionary<string, EntitySchema>
            {
                [EntityTypes.Activity] = new EntitySchema(null),
                [EntityTypes.Group] = new EntitySchema("Key"),
                [EntityTypes.GroupList] = new EntitySchema("GroupIds"),
                [EntityTypes.Folder] = new EntitySchema("Key")
            };
        }
    }

    public static class ChangeLogSchemas
    {
        public static readonly ChangeLogSchema Application = new ChangeLogSchema("Applications");
        public static readonly ChangeLogSchema Document = new ChangeLogSchema("Documents");
        public static readonly ChangeLogSchema ComputerUsage = new ChangeLogSchema("ComputerUsage");

        // The known schema of that name, else a schema of that name with the common entities.
        public static ChangeLogSchema Get(string name)
        {
            foreach (var schema in new[] { Application, Document, ComputerUsage })
                if (schema.Id.Value == name)
                    return schema;
            return new ChangeLogSchema(name);
        }
    }
}
