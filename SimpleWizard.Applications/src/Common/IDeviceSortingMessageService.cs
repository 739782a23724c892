namespace SimpleWizard.Applications.Common
{
    /// <summary>
    /// Interface that visualise the communication between the message dialogs and the logic class during device sorting.
    /// </summary>
    public interface IDeviceSortingMessageService
    {
        /// <summary>
        /// Ask for the user's confirmation whether the target device is on.
        /// </summary>
        /// <returns>
        /// True if the light is on,
        /// False if the light is off,
        /// Null if the user decides to cancel the device sorting.
        /// </returns>
        bool? CheckIfTargetOn();

        /// <summary>
        /// Ask for the user's confirmation whether the target device is correctly sorted.
        /// </summary>
        /// <returns>
        /// True if the light is on,
        /// False if the light is off,
        /// Null if the user decides to cancel the device sorting.
        /// </returns>
        bool? CheckIfTargetCorrectlyAddressed();

        /// <summary>
        /// Shows the empty message.
        /// </summary>
        void ShowEmpty();

        /// <summary>
        /// Cancel sorting.
        /// </summary>
        void CancelSort();
    }
}
