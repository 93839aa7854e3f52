/// <summary>
/// Protects texts (such as server passwords) for the new store; DpapiStringProtector serves it.
/// </summary>
internal interface IStringProtector
{
    string Protect(string text);
}
