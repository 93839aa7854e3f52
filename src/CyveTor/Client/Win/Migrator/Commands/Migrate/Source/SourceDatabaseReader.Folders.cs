/*
 * Reads folder rows from the source database and turns each row into a SourceFolder, either for
 * one folder id or for a list of ids. Each method opens its own connection, runs a resolved query
 * and checks the token before querying and again before each row.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Oblatix.ManicTime.Common.Proxies.Interfaces.Logger;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        private IEnumerable<SourceFolder> GetFoldersByTimeline(int folderId, CancellationToken cancellationToken)
        {
            // This method is an iterator, so this check and the query run only when enumeration
            // starts, not when the method is called.
            cancellationToken.ThrowIfCancellationRequested();
            var query = string.Format(StringResolver.GetString(905), folderId);

            using (Logger.BeginScope(StringResolver.GetString(91), null))
            using (var connection = OpenConnection(cancellationToken))
            {
                // The log scope and connection stay open until the caller finishes or disposes the
                // enumeration.
                foreach (var row in connection.Query(query))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Columns 1 and 3 become null when they are not strings, while Convert.ToInt32
                    // throws on DBNull in columns 0 or 2.
                    yield return new SourceFolder(
                        Convert.ToInt32(row[0]),
                        row[1] as string,
                        Convert.ToInt32(row[2]),
                        row[3] as string);
                }
            }
        }

        private IEnumerable<SourceFolder> GetFoldersByIds(int[] folderIds, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // For ids {3, 7}, the resolved separator goes between 3 and 7, and the resolved prefix
            // and suffix wrap the result; an empty array leaves nothing between them.
            var query = StringResolver.GetString(105) +
                        string.Join(StringResolver.GetString(5896), folderIds) +
                        StringResolver.GetString(62);

            using (Logger.BeginScope(StringResolver.GetString(91), null))
            using (var connection = OpenConnection(cancellationToken))
            {
                foreach (var row in connection.Query(query))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    yield return new SourceFolder(
                        Convert.ToInt32(row[0]),
                        row[1] as string,
                        Convert.ToInt32(row[2]),
                        row[3] as string);
                }
            }
        }
    }
}
