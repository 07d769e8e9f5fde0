using System.Diagnostics;
using zalnomex.DbTransfer.Shared.Tools.Tasks;

namespace zalnomex.DbTransfer
{
    /// <summary>
    /// What a running transfer reports, with or without a window. Progress owners and tasks go to
    /// the TransferEvents hub, which the transfer window listens to when there is one. Status
    /// messages go to the trace: the window shows them in its logs, the console prints them with
    /// Verbose and a log file keeps them. An empty message (clearing the status) writes nothing.
    /// </summary>
    public static class MainApplication
    {
        private static readonly ProgressView _mainWindow = new ProgressView();

        public static ProgressView MainWindow
        {
            get { return _mainWindow; }
        }

        public static void ShowStatusMessage(string message)
        {
            if (!string.IsNullOrEmpty(message))
                Trace.WriteLine(message);
        }

        public class ProgressView
        {
            public void RegisterProgress(object owner, double weight)
            {
                TransferEvents.Instance.RegisterProgress(owner, weight);
            }

            public void SwitchProgressView(TaskProgress progress)
            {
                TransferEvents.Instance.StartTask(progress);
            }
        }
    }
}
