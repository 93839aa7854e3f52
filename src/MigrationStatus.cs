/// <summary>
/// Set once the migration has run through all its steps; the finish on stop runs only then.
/// </summary>
internal static class MigrationStatus
{
    public static bool Completed;
}
