/// <summary>
/// Attendance request sending a face image's bytes with a log type.
/// </summary>
public struct POST_WorkerAttend
{
    public byte[] face_image;
    public int log_type;
}
