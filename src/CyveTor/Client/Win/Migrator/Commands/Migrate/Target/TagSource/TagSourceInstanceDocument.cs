/*
 * Represents one tag source instance as stored by TagSourceInstanceDatabase. The id, update time
 * and timestamp are read-only and are set only through the full constructor, which the database
 * initializer calls with stored metadata. The other fields are settable, and Settings is held as
 * an ExpandoObject so its members are not fixed at compile time.
 */
using System;
using System.Dynamic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    public class TagSourceInstanceDocument
    {
        private readonly int tagSourceInstanceId;
        private string serviceProviderId;
        private string name;
        private string[] startingTags;
        private bool isApprovedTagSource;
        private ExpandoObject settings;
        private readonly DateTime updatedUtcTime;
        private readonly string timestamp;

        public int TagSourceInstanceId
        {
            get { return tagSourceInstanceId; }
        }

        public string ServiceProviderId
        {
            get { return serviceProviderId; }
            set { serviceProviderId = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string[] StartingTags
        {
            get { return startingTags; }
            set { startingTags = value; }
        }

        public bool IsApprovedTagSource
        {
            get { return isApprovedTagSource; }
            set { isApprovedTagSource = value; }
        }

        public ExpandoObject Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        public DateTime UpdatedUtcTime
        {
            get { return updatedUtcTime; }
        }

        public string Timestamp
        {
            get { return timestamp; }
        }

        /// <summary>
        /// This constructor leaves the id at 0, UpdatedUtcTime at DateTime.MinValue and Timestamp
        /// null, since those read-only fields have no other setter.
        /// </summary>
        public TagSourceInstanceDocument()
        {
        }

        public TagSourceInstanceDocument
        (
            int tagSourceInstanceId,
            string serviceProviderId,
            string name,
            string[] startingTags,
            bool isApprovedTagSource,
            ExpandoObject settings,
            DateTime updatedUtcTime,
            string timestamp
        )
        {
            // All arguments are stored as given, with no null or range checks, and the arrays and
            // the settings object are kept by reference.
            this.tagSourceInstanceId = tagSourceInstanceId;
            this.serviceProviderId = serviceProviderId;
            this.name = name;
            this.startingTags = startingTags;
            this.isApprovedTagSource = isApprovedTagSource;
            this.settings = settings;
            this.updatedUtcTime = updatedUtcTime;
            this.timestamp = timestamp;
        }
    }
}
