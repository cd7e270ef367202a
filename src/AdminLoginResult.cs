/// <summary>
/// Admin login reply with a numeric code, an expiry string and a token.
/// </summary>
public struct AdminLoginResult
{
    public int code;
    public string expire;
    public string token;
}
