/// <summary>
/// Protects texts (such as server passwords) for the new store; DpapiStringProtector serves it.
/// </summary>
internal interface AuxiliaryDependencyType
{
    string Protect(string text);
}
