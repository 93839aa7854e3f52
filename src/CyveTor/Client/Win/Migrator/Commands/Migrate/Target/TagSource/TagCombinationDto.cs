/*
 * Immutable pair of a tag array and free-text notes; Tags returns the very array given to the
 * constructor, so its elements can still change.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
  public class TagCombinationDto
  {
    private readonly string[] tags;
    private readonly string notes;

    public string[] Tags
    {
      get
      {
        return this.tags;
      }
    }

    public string Notes
    {
      get
      {
        return this.notes;
      }
    }

    public TagCombinationDto(string[] tags, string notes)
    {
      this.tags = tags;
      this.notes = notes;
    }
  }
}
