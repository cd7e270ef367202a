/// <summary>
/// Request body for creating a company: name, work contents, required qualification.
/// </summary>
public struct POST_Company
{
    public string name;
    public string contents_of_work;
    public string required_qualify;
}
