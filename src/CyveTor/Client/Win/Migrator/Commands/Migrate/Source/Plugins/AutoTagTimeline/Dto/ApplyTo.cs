/*
 * Declares three choices whose implicit values follow their order, 0 to 2, so All is the default.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.AutoTagTimeline.Dto
{
    public enum ApplyTo
    {
        All,
        Selected,
        NotSelected
    }
}
