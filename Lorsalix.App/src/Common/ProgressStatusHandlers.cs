namespace Lorsalix.App.Common
{
    /// <summary>
    /// Called when the status text of a progress changes.
    /// </summary>
    public delegate void ProgressStatusChangedHandler(string status);

    /// <summary>
    /// Called when the percent completed of a progress changes.
    /// </summary>
    public delegate void ProgressPercentCompletedChangedHandler(int percentCompleted);

    /// <summary>
    /// Called when a progress starts or stops running.
    /// </summary>
    public delegate void ProgressRunningChangedHandler(bool isRunning);
}
