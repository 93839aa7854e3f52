namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
  /// <summary>
  /// A mutable list of tag combinations that the document database stores and returns.
  /// </summary>
  public class TagCombinationListDto
  {
    private int tagCombinationListId;
    /// <summary>
    /// Timestamp is the member configured as the document's timestamp, so it changes when the
    /// database writes the document.
    /// </summary>
    private string timestamp;
    /// <summary>
    /// CacheTimestamp is filled from document metadata when a document is read.
    /// </summary>
    private string cacheTimestamp;
    private TagCombinationDto[] tagCombinations;

    public int TagCombinationListId
    {
      get
      {
        return this.tagCombinationListId;
      }
      set
      {
        this.tagCombinationListId = value;
      }
    }

    public string Timestamp
    {
      get
      {
        return this.timestamp;
      }
      set
      {
        this.timestamp = value;
      }
    }

    public string CacheTimestamp
    {
      get
      {
        return this.cacheTimestamp;
      }
      set
      {
        this.cacheTimestamp = value;
      }
    }

    public TagCombinationDto[] TagCombinations
    {
      get
      {
        return this.tagCombinations;
      }
      set
      {
        this.tagCombinations = value;
      }
    }
  }
}
