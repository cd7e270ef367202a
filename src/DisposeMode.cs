/*
 * How far a screen resets its selection when it is disposed; 2 is the full reset of
 * WorkerSelectState and DepartmentSelectState.
 */
public static class DisposeMode
{
    public const int All = 2;
}
