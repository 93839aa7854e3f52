/*
 * Declares three tag kinds numbered 0 to 2 in order, so Regular is the default value.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.AutoTagTimeline.Dto
{
    public enum AutoTagType
    {
        Regular,
        Absorb,
        Append
    }
}
