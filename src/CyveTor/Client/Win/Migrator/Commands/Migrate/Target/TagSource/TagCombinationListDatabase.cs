/*
 * Sets up how TagCombinationListDto documents are stored in a DocumentDatabase, then saves new
 * lists there. The constructor registers the collection, integer key, secondary key, timestamp and
 * initializer before any save uses them.
 */
using Shared.Storage.DocumentDb;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
  public class TagCombinationListDatabase
  {
    private readonly DocumentDatabase documentDatabase;

    public TagCombinationListDatabase(DocumentDatabase documentDatabase)
    {
      this.documentDatabase = documentDatabase;
      DocumentConfiguration<TagCombinationListDto> configuration = DocumentConfiguration.Create<TagCombinationListDto>().WithCollectionName(StringResolver.GetString(6660));
      configuration = configuration.UsingKey(list => list.TagCombinationListId, false);
      // The secondary key is the instance id as invariant-culture digits, so 42 becomes "42".
      configuration = configuration.BySecondaryKey(list => list.TagSourceInstanceId.ToString(CultureInfo.InvariantCulture), key => key.ToLowerInvariant());
      configuration = configuration.WithTimestamp(list => list.Timestamp);
      this.documentDatabase.Configure<TagCombinationListDto>(configuration.WithInitializer((list, metadata) =>
      {
        // int.Parse throws if the metadata id is not a decimal integer within Int32 range.
        list.TagCombinationListId = int.Parse(metadata.Id);
        list.Timestamp = metadata.Timestamp;
        return list;
      }));
    }

    public async Task<TagCombinationListDto> SaveTagCombinationListAsync(TagCombinationListDto tagCombinationListDto, CancellationToken cancellationToken)
    {
      // Returns what CreateAsync yields, not the passed-in DTO.
      return await this.documentDatabase.CreateAsync<TagCombinationListDto>(tagCombinationListDto, cancellationToken).ConfigureAwait(false);
    }
  }
}
