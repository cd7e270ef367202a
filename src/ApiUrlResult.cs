/// <summary>
/// Server reply holding a status code and an API URL string.
/// </summary>
public struct ApiUrlResult
{
    public int statusCode;
    public string api_url;
}
