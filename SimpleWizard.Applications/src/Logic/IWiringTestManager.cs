using Lorsalix.App.Common;
using SimpleWizard.Applications.Common;
using System.Collections.Generic;

namespace SimpleWizard.Applications.Logic
{
    /// <summary>
    /// The same handler type reports every wiring phase. The result passed in tells which phase
    /// finished and how.
    /// </summary>
    public delegate void TestCompletedHandler(ITestResult result);
    /// <summary>
    /// bothLines tells whether the scan covered both DALI lines.
    /// </summary>
    public delegate void FindNewDevicesTestCompletedHandler(ITestResult result, DaliLine line, bool bothLines);

    /// <summary>
    /// Interface to manage the wiring test process.
    /// </summary>
    public interface IWiringTestManager
    {
        #region Start/Stop Wiring Tests

        /// <summary>
        /// Start test for communication with DALI controller
        /// </summary>
        /// <param name="testResult">Object that can be updated with progress status of the test.</param>
        void StartTestCommunication(ITestResult testResult);

        /// <summary>
        /// Stop test for communication with DALI controller
        /// </summary>
        void StopTestCommunication();

        /// <summary>
        /// Start test for DALI short circuit protection
        /// </summary>
        /// <param name="testResult">Object that can be updated with progress status of the test.</param>
        void StartTestShortCircuit(ITestResult testResult);

        /// <summary>
        /// Stop test for DALI short circuit protection
        /// </summary>
        void StopTestShortCircuit();

        /// <summary>
        /// Start test for DALI device list discovery.
        /// </summary>
        /// <param name="testResult">Object that can be updated with progress status of the test.</param>
        void StartTestDeviceAvailability(ITestResult testResult);

        /// <summary>
        /// Stop test for DALI device list discovery.
        /// </summary>
        void StopTestDeviceAvailability();

        /// <summary>
        /// Start test for DALI networc traffic.
        /// </summary>
        /// <param name="testResult">Object that can be updated with progress status of the test.</param>
        void StartTestTraffic(ITestResult testResult);

        /// <summary>
        /// Stop test for DALI networc traffic.
        /// </summary>
        void StopTestTraffic();

        /// <summary>
        /// Start test for DALI wiring.
        /// </summary>
        /// <param name="testResult">Object that can be updated with progress status of the test.</param>
        void StartTestPhysicalWiring(ITestResult testResult);

        /// <summary>
        /// Stop test for DALI wiring.
        /// </summary>
        void StopTestPhysicalWiring();

        /// <summary>
        /// Start test for finding new devices
        /// </summary>
        /// <param name="selectedLines">lines to scan</param>
        /// <param name="clearExistingLine">specifies if existing devices are to be deleted</param>
        /// <param name="testResults">All the test resuts</param>
        void StartFindNewDevices(DaliLine selectedLines, bool clearExistingLine, IDictionary<DaliLine, ITestResult> testResults);

       /// <summary>
        /// Stop test for finding new devices
       /// </summary>
       /// <param name="selectedLines">lines to stop scan on</param>
       void StopFindNewDevices(DaliLine selectedLines);

        #endregion Start/Stop Wiring Tests

        #region Events

        /// <summary>
        /// Event triggered when any wiring test is completed
        /// </summary>
        event TestCompletedHandler TestCompleted;

        /// <summary>
        /// Event triggered when any wiring test is completed
        /// </summary>
        event FindNewDevicesTestCompletedHandler FindNewDevicesTestCompleted;

        #endregion Events

    }
}
