using Shared.Storage.DocumentDb;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
  public class TagCombinationListDatabase
  {
    private readonly DocumentDatabase documentDatabase;

    /// <summary>
    /// Registers the document mapping once, here, so it has to run before any save.
    /// </summary>
    public TagCombinationListDatabase(DocumentDatabase documentDatabase)
    {
      this.documentDatabase = documentDatabase;
      DocumentDatabase database = this.documentDatabase;
      DocumentConfiguration<TagCombinationListDto> configuration = ajs.fmj(DocumentConfiguration.Create<TagCombinationListDto>(), StringResolver.GetString(6660));
      // Documents are keyed on TagCombinationListId, and false is passed for the key option.
      configuration = aju.fmn(ajt.fml(configuration, list => list.TagCombinationListId, false));
      configuration = ajv.fmp(configuration, list => ajz.fmx(list), key => ads.faj(qf.dzk(adr.fah(key))));
      configuration = ajw.fmr(configuration, list => list.Timestamp);
      // Fills metadata-derived fields back into each list as it is materialized and returns that
      // same instance.
      database.Configure<TagCombinationListDto>(ajx.fmt(configuration, (list, metadata) =>
      {
        aka.fmz(list, adu.fan(adt.fal(metadata)));
        akb.fnb(list, adv.fap(metadata));
        return list;
      }));
    }

    public async Task<TagCombinationListDto> SaveTagCombinationListAsync(TagCombinationListDto tagCombinationListDto, CancellationToken cancellationToken)
    {
      // Always creates a new document; it never updates an existing one, and the stored copy is
      // returned.
      TagCombinationListDto task = await this.documentDatabase.CreateAsync<TagCombinationListDto>(tagCombinationListDto, cancellationToken).ConfigureAwait(false);
      return task;
    }
  }
}
