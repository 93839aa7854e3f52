/*
 * Writes recent searches to a DocumentDatabase. The constructor registers the
 * RecentSearchesDocument configuration on the database, so that registration happens before any
 * save through this instance.
 */
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch
{
    public class RecentSearchesDatabase
    {
        private readonly DocumentDatabase documentDatabase;

        public RecentSearchesDatabase(DocumentDatabase documentDatabase)
        {
            this.documentDatabase = documentDatabase;
            this.documentDatabase.Configure<RecentSearchesDocument>(DocumentConfiguration.Create<RecentSearchesDocument>());
        }

        public async Task SaveRecentSearchesDocument(RecentSearchesDocument recentSearches, CancellationToken cancellationToken)
        {
            // ConfigureAwait(false) lets the rest of the method run off the caller's context;
            // nothing after the await needs that context.
            await this.documentDatabase.CreateAsync(recentSearches, cancellationToken).ConfigureAwait(false);
        }
    }
}
