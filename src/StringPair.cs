/// <summary>
/// Holds two strings; the code shown never reads or writes either one.
/// </summary>
internal class StringPair
{
    public string First { get; set; }

    public string Second { get; set; }
}
