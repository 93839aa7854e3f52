/*
 * Supplies the fixed schema name for Skype call timelines and always succeeds.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.SkypeCalls
{
    public static class SkypeCallsHelper
    {
        public static bool MigrateTargetValues(out string schemaName)
        {
            schemaName = "SkypeCalls";

            return true;
        }
    }
}
