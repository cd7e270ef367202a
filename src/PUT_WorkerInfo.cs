/// <summary>
/// Worker update request keyed by id: it has no currency or face_auth_data, but adds a status flag.
/// </summary>
public struct PUT_WorkerInfo
{
    public int id;
    public string name;
    public string email;
    public int company_id;

    public string date_of_entry;
    public string expired_health_check;
    public string emergency_contact_number;
    public string qualification;

    public float paid_per_date;

    public byte[] face;
    public byte[] face_mask;

    public bool status;
}
