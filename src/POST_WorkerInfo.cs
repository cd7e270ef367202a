/*
 * Request body for registering a worker: company and currency ids, personal and date strings, face
 * bytes, and a face_auth_data string.
 */
using UnityEngine;

public struct POST_WorkerInfo
{
    public int company_id;
    public string name;
    public string email;

    public string date_of_entry;
    public string expired_health_check;
    public string emergency_contact_number;
    public string qualification;

    public int currency_id;

    public string face_auth_data;
    public byte[] face;
    public byte[] face_mask;

    public float paid_per_date;
}
