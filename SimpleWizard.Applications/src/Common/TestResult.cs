using System.ComponentModel.Composition;
using Lorsalix.App.DALI.Common;

namespace SimpleWizard.Applications.Common
{
    /// <summary>
    /// <see cref="DaliTestResult"/> as an <see cref="ITestResult"/>: the progress and result of one test or step.
    /// NonShared, so every request gets its own result.
    /// </summary>
    [Export(typeof(ITestResult))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TestResult : DaliTestResult, ITestResult
    {
        #region Constructors

        public TestResult()
        {
        }

        public TestResult(string taskTitle) : base(taskTitle)
        {
        }

        public TestResult(string taskTitle, bool optional) : base(taskTitle, optional)
        {
        }

        #endregion

        #region ITestResult Members

        /// <summary>
        /// Reset clears the icon and the status, so either one set means a change since then.
        /// </summary>
        public bool IsDirty
        {
            get { return IsIconAvailable || !string.IsNullOrEmpty(CurrentProgressStatus.Status); }
        }

        #endregion
    }
}
