/// <summary>
/// Stands for the program's hidden string table, which this source does not carry: it hands back
/// a value made from the id alone, never the text.
/// </summary>
internal static class StringResolver
{
    public static string GetString(int id)
    {
        return "#" + id;
    }
}
