using System;
using System.Windows;
using App;

namespace zalnomex.DbTransfer
{
    /// <summary>
    /// Process entry: the licence check first, then ApplicationManager.Run. The result is the exit
    /// code: 0 success, 1 failed transfer or error, 2 argument error, 3 no licence and no trial days.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            return Start(args, true);
        }

        public static int Start(string[] args, bool useGui)
        {
            string refusal = "No valid licence and no trial days left.";
            try
            {
                // A licensed run goes on; otherwise the trial record is initialized (or read back)
                // and the run needs days left on it.
                if (LicenseChecker.TryActivateLicense())
                    refusal = null;
                else
                {
                    LicenseChecker.InitializeTrial();
                    if (LicenseChecker.RemainingDays > 0)
                        refusal = null;
                }
            }
            catch (Exception ex)
            {
                refusal = refusal + " " + ex.Message;
            }

            if (refusal != null)
            {
                if (useGui)
                    ShowRefusal(refusal);
                else
                    Console.Error.WriteLine(refusal);
                return 3;
            }

            return Run(args, useGui);
        }

        // These two are kept apart so that the check itself runs without loading WPF.
        private static void ShowRefusal(string refusal)
        {
            MessageBox.Show(refusal);
        }

        private static int Run(string[] args, bool useGui)
        {
            return ApplicationManager.Current.Run(args, useGui);
        }
    }
}
