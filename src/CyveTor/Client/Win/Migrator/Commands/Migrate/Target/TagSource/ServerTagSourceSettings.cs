namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
  /// <summary>
  /// Holds the server identifier that a server-backed tag source points to.
  /// </summary>
  public class ServerTagSourceSettings
  {
    private string serverId;

    public string ServerId
    {
      get
      {
        return this.serverId;
      }
      set
      {
        this.serverId = value;
      }
    }

    public ServerTagSourceSettings(string serverId)
    {
      // The identifier is stored through the ServerId property instead of a direct field assignment.
      this.ServerId = serverId;
    }
  }
}
