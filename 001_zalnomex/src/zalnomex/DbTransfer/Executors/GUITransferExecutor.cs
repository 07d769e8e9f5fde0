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
            mw.Closed += (e, s) =>
            {
                ApplicationManager.Current.Application.Shutdown();
            };

            // Run blocks until shutdown. Only exit code 0 counts as success.
            int result = ApplicationManager.Current.Application.Run(mw);
            return result == 0;
        }
    }
}
