/// <summary>
/// Login token reply: an expiry string and a token string.
/// </summary>
public struct _Token
{
    public string expire;
    public string token;
}
