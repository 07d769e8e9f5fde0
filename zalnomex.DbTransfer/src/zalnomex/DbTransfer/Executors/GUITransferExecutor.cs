using zalnomex.DbTransfer.Transfer;
using zalnomex.DbTransfer.UserInterface.Views;

namespace zalnomex.DbTransfer.Executors
{
    public class GUITransferExecutor : ITransferExecutor
    {

        public bool AutoClose
        {
            get
            {
                return _autoClose;
            }
            set
            {
                _autoClose = value;
            }
        }

        private bool _autoClose = false;


        public bool Execute(TransferSettings settings)
        {
            MainWindow mw = new MainWindow();
            mw.ViewModel.Settings = settings;
            mw.ViewModel.Executor = this;
            mw.ViewModel.AutoClose = this.AutoClose;

            // Closing the main window shuts the application down, which ends Run.
            mw.Closed += (sender, e) =>
            {
                ApplicationManager.Current.Application.Shutdown();
            };

            // The main window's close has already begun the shutdown with code 0 when Closed is
            // raised, so the code of a transfer that ended in error is set at the Exit.
            ApplicationManager.Current.Application.Exit += (sender, e) =>
            {
                if (mw.ViewModel.HasError)
                    e.ApplicationExitCode = 1;
            };

            // Run blocks until shutdown. Only exit code 0 counts as success.
            int result = ApplicationManager.Current.Application.Run(mw);
            return result == 0;
        }
    }
}
