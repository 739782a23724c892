/*
 * Finishes a test: it writes Passed or Failed with the status text into the result, releases the
 * manager's lock and then raises a completion event. The overloads without a line raise
 * TestCompleted for the wiring checks. The overloads with a line raise
 * FindNewDevicesTestCompleted, so find-new-devices reports each line separately.
 */
using SimpleWizard.Applications.Common;
using Lorsalix.App.Common;
using Lorsalix.App.IO.Helper;

namespace SimpleWizard.Applications.Logic
{
	public partial class WiringTestManager : LockableObject, IWiringTestManager
	{
		private void MarkAsComplete(string status, ITestResult result)
		{
			// The status gets a prefix and a full stop: "No short circuit detected" becomes
			// "Passed. No short circuit detected.". Unlock comes before the event, so a handler
			// can start the next test at once.
			result.Complete(string.Format("Passed. {0}.", status), ActionStatus.Success);
			Unlock();
			RaiseEvent(result);
		}

		private void MarkAsFailed(string status, ITestResult result)
		{
			result.Complete(string.Format("Failed. {0}.", status), ActionStatus.Failure);
			Unlock();
			RaiseEvent(result);
		}

		private void MarkAsComplete(string status, ITestResult result, DaliLine line, bool bothLines)
		{
			result.Complete(string.Format("Passed. {0}.", status), ActionStatus.Success);
			Unlock();
			RaiseEvent(result, line, bothLines);
		}

		private void MarkAsFailed(string status, ITestResult result, DaliLine line, bool bothLines)
		{
			result.Complete(string.Format("Failed. {0}.", status), ActionStatus.Failure);
			Unlock();
			RaiseEvent(result, line, bothLines);
		}

		private void RaiseEvent(ITestResult result, DaliLine line, bool bothLines)
		{
			// Handlers are optional. With none subscribed, the result is only written and no event
			// is raised.
			if (FindNewDevicesTestCompleted != null)
			{
				FindNewDevicesTestCompleted(result, line, bothLines);
			}
		}

		private void RaiseEvent(ITestResult result)
		{
			if (TestCompleted != null)
			{
				TestCompleted(result);
			}
		}
	}
}
