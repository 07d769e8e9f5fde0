using System.Collections.Generic;
using Xunit;
using zalnomex.DbTransfer.Shared.Settings;
using zalnomex.DbTransfer.Shared.Tools.Tasks;

namespace zalnomex.DbTransfer.Tests
{
    [Collection("stores")]
    public class EngineTests
    {
        // The transfer window's progress bar: a task that succeeds adds its step times its
        // owner's weight; a failed one adds nothing; each is reported completed once.
        [Fact]
        public void ProgressAddsWeightedStepsOfSucceededTasks()
        {
            var events = TransferEvents.Instance;
            var owner = new object();
            events.RegisterProgress(owner, 0.5);
            var completed = new List<TaskProgress>();
            events.TaskCompleted += (s, e) => completed.Add(e.TaskProgress);
            double before = events.Progress;

            var ok = new TaskProgress { Step = 0.4, Owner = owner };
            var failed = new TaskProgress { Step = 0.3, Owner = owner };
            events.StartTask(ok);
            events.StartTask(failed);
            failed.Status = TaskStatus.Failed;
            ok.Status = TaskStatus.Success;
            ok.Status = TaskStatus.Failed;

            Assert.Equal(0.2, events.Progress - before, 6);
            Assert.Equal(new[] { failed, ok }, completed.FindAll(t => t == ok || t == failed));
        }

        // The wizard refreshes a history entry that Matches the new settings instead of adding one.
        [Fact]
        public void HistoryEntryMatchesOnConfigurationOnly()
        {
            TransferSettings Entry(string name, string value, string log) => new TransferSettings
            {
                Name = name, UsageCount = name.Length, InDataConnector = "CSV", OutDataConnector = "PostgreSQL", LogFile = log,
                InParameterValues = { new DataConnectorParameterValue { Name = "FileName", Value = value } }
            };

            Assert.True(Entry("a", "x.csv", null).Matches(Entry("bb", "x.csv", "")));
            Assert.False(Entry("a", "x.csv", null).Matches(Entry("a", "y.csv", null)));
            Assert.False(Entry("a", "x.csv", null).Matches(Entry("a", "x.csv", "log.txt")));
        }
    }
}
