/*
 * Holds the FreshBooks plugin's time-entry ids for one project on one day. The day and project are
 * packed into an Index string of the form yyyyMMdd-projectId, which CreateIndex builds and GetDate
 * and GetProjectId split back apart. CreateNew starts a document with an empty id array.
 */
using System;
using System.Globalization;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks
{
    public class FreshBooksDailyTimeEntryPerProjectDocument
    {
        private string[] pluginOwnedTimeEntryIds;
        private string index;

        public string[] PluginOwnedTimeEntryIds
        {
            get { return pluginOwnedTimeEntryIds; }
            set { pluginOwnedTimeEntryIds = value; }
        }

        public string Index
        {
            get { return index; }
            set { index = value; }
        }

        public DateTime GetDate()
        {
            // Splitting on '-' puts the date at position 0. For project id 42, for example, the
            // index is the eight date digits followed by "-42".
            var splitted = Index.Split('-');

            // Read in the compact yyyyMMdd form that CreateIndex writes.
            return DateTime.ParseExact(splitted[0], "yyyyMMdd", CultureInfo.InvariantCulture);
        }

        public int GetProjectId()
        {
            var splitted = Index.Split('-');

            // The part after the first dash is parsed as an int. A project id that itself contains
            // a dash would shift the parts.
            return int.Parse(splitted[1]);
        }

        public static string CreateIndex(string projectId, DateTime date)
        {
            return $"{date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}-{projectId}";
        }

        public static FreshBooksDailyTimeEntryPerProjectDocument CreateNew(string projectId, DateTime date)
        {
            var document = new FreshBooksDailyTimeEntryPerProjectDocument();

            document.PluginOwnedTimeEntryIds = new string[0];
            document.Index = CreateIndex(projectId: projectId, date: date);
            
            return document;
        }
    }
}
