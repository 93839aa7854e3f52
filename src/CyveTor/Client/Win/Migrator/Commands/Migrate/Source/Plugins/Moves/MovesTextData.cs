/*
 * Text data of a movement activity: an activity string and a platform string.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.Moves
{
    public class MovesTextData
    {
        public string Activity { get; set; }

        public string Platform { get; set; }
    }
}
