/*
 * Holds the help file name, the topic names and the numeric topic ids for the wizard's help pages.
 * A page's HelpTopicId is passed as a string to Help.ShowHelp with HelpNavigator.TopicId, and
 * WizardViewModel disables its help command when that id is 0.
 */
namespace SimpleWizard.Applications.Common
{
    public static class HelpConstants
    {
        // url names for the sub titles on the main help page
        public const string HelpFile = "DALI Simple Wizard.chm";
        public const string Introduction = "Introduction";
        public const string Overview = "Overview";
        public const string Licensing = "Licensing";
        public const string TestWiringStep = "TestWiringStep";
        public const string CheckCommunicationsTest = "CheckCommunicationsTest";
        public const string CheckShortCircuitTest = "CheckShortCircuitTest";
        public const string CheckDevicesTest = "CheckDevicesTest";
        public const string CheckTrafficTest = "CheckDALITrafficTest";
        public const string CheckWiringTest = "CheckWiringTest";
        public const string FindNewDevicesStep = "FindNewDevicesStep";
        /// <summary>
        /// The constant is named CheckDeviceList, but its value is ScanDevicesStep and its id
        /// counterpart is CheckDeviceListStepId.
        /// </summary>
        public const string CheckDeviceList = "ScanDevicesStep";
        public const string SortECGAddressesStep = "SortECGAddressesStep";
        public const string SortECDAddressesStep = "SortECDAddressesStep";
        public const string ConfigurationStep = "ConfigurationStep";

        // actual id values for pages on the help chm
        public const int IntroductionId = 22142;
        public const int OverviewId = 22140;
        public const int LicensingId = 22150;
        /// <summary>
        /// The test-wiring step and all five of its checks share one id, so help for any of them
        /// opens the same page.
        /// </summary>
        public const int TestWiringStepId = 22179;
        public const int CheckCommunicationsTestId = 22179;
        public const int CheckShortCircuitTestId = 22179;
        public const int CheckDevicesTestId = 22179;
        public const int CheckTrafficTestId = 22179;
        public const int CheckWiringTestId = 22179;
        /// <summary>
        /// The five steps after test wiring take consecutive ids, one for each later
        /// CommissioningStage.
        /// </summary>
        public const int FindNewDevicesStepId = 22180;
        public const int CheckDeviceListStepId = 22181;
        public const int SortECGAddressesStepId = 22182;
        public const int SortECDAddressesStepId = 22183;
        public const int ConfigurationStepId = 22184;
    }
}
