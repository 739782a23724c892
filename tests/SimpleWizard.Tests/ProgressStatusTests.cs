/*
 * Checks how UpdateAndAdvance moves PercentCompleted and what Complete leaves behind. It also
 * checks that Complete stops an automatic start before the start's background work can move the
 * percentage.
 */
using System.Linq;
using System.Threading;
using Lorsalix.App.Common;
using Xunit;

namespace SimpleWizard.Tests
{
    public class ProgressStatusTests
    {
        [Theory]
        [InlineData(3, new[] { 33, 67, 100 })]
        [InlineData(0, new[] { 10, 10 })]
        public void AdvanceStepsByTheShareOfEachStep(int totalSteps, int[] expected)
        {
            var progress = new ProgressStatus("Scan");
            // The second argument is the starting percent. With 3 steps each step adds 100/3, so
            // the values round to 33, 67 and 100. With 0 steps the percent stays at the starting
            // 10.
            progress.StartProgressing("Starting", totalSteps == 0 ? 10 : 0, totalSteps);

            foreach (var percent in expected)
            {
                progress.UpdateAndAdvance("Step");
                Assert.Equal(percent, progress.PercentCompleted);
            }
            // Reaching 100 percent does not by itself end progressing.
            Assert.True(progress.IsProgressing);
        }

        [Fact]
        public void CompleteStopsAndKeepsTheResult()
        {
            var progress = new ProgressStatus("Scan");
            progress.StartProgressing("Starting", 40, 0);

            // Complete resets the percent to 0, keeps the message, and turns Success into the
            // Result Successful.
            progress.Complete("Done", ActionStatus.Success);

            Assert.False(progress.IsProgressing);
            Assert.Equal(0, progress.PercentCompleted);
            Assert.Equal("Done", progress.Message);
            Assert.Equal(ActionStatus.Successful, progress.Result);

            // An empty message with Failure gives the Result None, not a failure value.
            progress.Complete(string.Empty, ActionStatus.Failure);

            Assert.Equal(ActionStatus.None, progress.Result);
        }

        [Fact]
        public void CompleteRightAfterAutoStartLeavesNoAutoProgress()
        {
            // Completed before the pool tasks of the auto start have run.
            var runs = Enumerable.Range(0, 20).Select(i => new ProgressStatus("Scan")).ToList();
            // Twenty runs make it more likely that some Complete lands before the background start
            // work.
            foreach (var progress in runs)
            {
                progress.StartProgressingAuto("Detecting..");
                progress.Complete("Done", ActionStatus.Success);
            }

            // Waits 1.2 s so that any pending auto-progress work has run before the check.
            Thread.Sleep(1200);

            Assert.All(runs, progress => Assert.Equal(0, progress.PercentCompleted));
        }
    }
}
