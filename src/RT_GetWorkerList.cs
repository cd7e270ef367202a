/*
 * Worker list reply: a _Result status and a list of _Worker records. face and face_mask hold raw
 * bytes, dates and contacts stay strings, and paid_per_date is a float.
 */
using System.Collections.Generic;
using UnityEngine;
public struct WorkerListResult
{
    public _Result result;
    public List<_Worker> workerlist;
}

public struct _Worker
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
