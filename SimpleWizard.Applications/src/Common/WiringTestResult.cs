namespace SimpleWizard.Applications.Common
{
    /// <summary>
    /// Result of one wiring check (step 1) or of finding new devices on one line (step 2).
    /// </summary>
    public class WiringTestResult : TestResult
    {
        public WiringTestResult(string taskTitle, bool optional) : base(taskTitle, optional)
        {
        }
    }
}
