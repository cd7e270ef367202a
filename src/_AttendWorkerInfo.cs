/*
 * Worker record returned with an attendance entry: log id, worker id, timestamp string, log type,
 * worker details, plus schedule and health flags.
 */
using UnityEngine;

public struct _AttendWorkerInfo
{
    public int id;
    public int worker_id;
    public string time_stamp;
    public int log_type;
    public string worker_name;
    public string company_name;
    public string date_of_entry;
    public string expired_health_check;
    public string qualification;
    public string emergency_contact_number;
    public float paid_per_date;
    public string currency_mark;

    public bool schedule;
    public bool health;
}
