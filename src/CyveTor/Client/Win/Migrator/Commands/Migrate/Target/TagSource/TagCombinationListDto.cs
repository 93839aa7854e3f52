namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
  /// <summary>
  /// A mutable list of tag combinations that the document database stores and returns.
  /// </summary>
  public class TagCombinationListDto
  {
    private int tagCombinationListId;
    private int tagSourceInstanceId;
    /// <summary>
    /// Timestamp is the member configured as the document's timestamp, so it changes when the
    /// database writes the document.
    /// </summary>
    private string timestamp;
    /// <summary>
    /// CacheTimestamp is the timestamp of the source cache the combinations came from.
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

    /// <summary>
    /// The tag source instance whose cache this list holds; the list's secondary key.
    /// </summary>
    public int TagSourceInstanceId
    {
      get
      {
        return this.tagSourceInstanceId;
      }
      set
      {
        this.tagSourceInstanceId = value;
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
