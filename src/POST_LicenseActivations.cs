/// <summary>
/// Licence activation request: key, os, fingerprint, hostname, app version, user hash, product id.
/// </summary>
public struct POST_LicenseActivations
{
    public string key;
    public string os;
    public string fingerprint;
    public string hostname;
    public string appVersion;
    public string userHash;
    public string productId;
}
