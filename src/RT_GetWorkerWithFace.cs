/// <summary>
/// Single-worker reply: a _Result status and one worker whose fields match _Worker one for one,
/// including the face and face_mask bytes.
/// </summary>
public struct WorkerResult
{
    public _Result result;
    public _WorkerWithFace worker;
}

public struct _WorkerWithFace
{
    public int id;
    public string company_name;
    public string worker_name;
    public string email;
    public string date_of_entry;
    public string expired_health_check;
    public string qualification;
    public string emergency_contact_number;
    public string currency_mark;
    public byte[] face;
    public byte[] face_mask;
    public float paid_per_date;
}
