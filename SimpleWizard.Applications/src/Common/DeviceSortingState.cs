namespace SimpleWizard.Applications.Common
{
    /// <summary>
    /// State of the device sorting.
    /// </summary>
    public enum DeviceSortingState
    {
        /// <summary>
        /// The two waiting states await user answers during sorting.
        /// </summary>
        Normal,
        WaitingForOnOffConfirmation,
        WaitingForAddressingConfirmation
    }
}
