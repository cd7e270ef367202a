/// <summary>
/// Licence activation reply carrying only an activation token string.
/// </summary>
public struct LicenseActivationsResult
{
    public string activationToken;
}
