namespace Lorsalix.App.Common
{
    /// <summary>
    /// Result of an action or test. Success, Successful and Pass are one value; so are Failure and
    /// Fail.
    /// </summary>
    public enum ActionStatus
    {
        None = 0,
        Success = 1,
        Successful = Success,
        Pass = Success,
        Failure = 2,
        Fail = Failure,
        Error = 3,
        Ready = 4,
        Complete = 5
    }
}
