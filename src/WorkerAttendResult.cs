/// <summary>
/// Attendance lookup reply: a _Result status plus one attendance worker record.
/// </summary>
public struct WorkerAttendResult
{
    public _Result result;
    public _AttendWorkerInfo worker_info;
}
