/// <summary>
/// Device info request body carrying only a pin number string.
/// </summary>
public struct POST_DeviceInfo
{
    public string pin_number;
}
