/*
 * Company list reply: a _Result status plus a list of _Company records.
 */
using System.Collections.Generic;
public struct GET_CompanyList
{
    public _Result result;
    public List<_Company> companylist;
}

public struct _Company
{
    public int id;
    public string name;
    public string contents_of_work;
    public string required_qualify;
}
