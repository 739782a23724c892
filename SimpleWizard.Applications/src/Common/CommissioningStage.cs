namespace SimpleWizard.Applications.Common
{
    /// <summary>
    /// Enumeration representing the different stages of the commissioning wizard.
    /// </summary>
    public enum CommissioningStage
    {
        /// <summary>
        /// The order matches the wizard steps, the first being "1/6".
        /// </summary>
        TestWiring,
        FindNewDevices,
        CheckDeviceList,
        SortECGAddresses,
        SortECDAddresses,
        ConfigureDevices
    }
}
