/*
 * Region list reply whose body entries each carry their own API URL, licence key and product id.
 */
using System.Collections.Generic;

public struct RegionListResult
{
    public int statusCode;
    public List<RegionResult> body;
}

public struct RegionResult
{
    public int id;
    public string name;
    public string description;
    public string api_url;
    public string license_key;
    public string product_id;
    public string region;
    public string created_at;
}
