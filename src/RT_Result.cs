/// <summary>
/// Wrapper holding only the shared _Result code and message strings.
/// </summary>
public struct Result
{
    public _Result result;
}

public struct _Result
{
    public string code;
    public string message;
}
