/// <summary>
/// Holds a username and password pair, both set by the constructor.
/// </summary>
public struct Post_AdminUser
{
    public string username;
    public string password;

    public Post_AdminUser(string _username, string _password)
    {
        username = _username;
        password = _password;
    }
}
