/// <summary>
/// Licence service reply holding a message string and a code string.
/// </summary>
public struct CryptlexResult
{
    public string message;
    public string code;
}
