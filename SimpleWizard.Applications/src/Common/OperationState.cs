namespace SimpleWizard.Applications.Common
{
    public enum OperationState
    {
        /// <summary>
        /// CanTest allows a start only from NotStarted or Completed.
        /// </summary>
        NotStarted, // after a page navigation or reset
        Started,
        Stopping,
        Stopped,
        Completed
    }
}
