using System;
using System.Windows;
using App;
using zalnomex.DbTransfer.UserInterface;
using zalnomex.DbTransfer.UserInterface.Views;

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
                // A licensed run goes on; otherwise the stored trial record is read back (the
                // trial is started only on the first run, in the GUI once the licence agreement is
                // accepted, and then read back; ApplicationManager.Run writes the settings file
                // that marks the first run as past) and the run needs days left on it.
                if (LicenseChecker.TryActivateLicense())
                    refusal = null;
                else
                {
                    LicenseChecker.GetLicenseStatus();
                    if (LicenseChecker.RemainingDays <= 0 && FirstRunHelper.IsFirstRunInApplicationDataFolder(KnownStorages.Settings))
                    {
                        if (useGui && !AcceptLicenseAgreement())
                            return 3;
                        LicenseChecker.InitializeTrial();
                        LicenseChecker.GetLicenseStatus();
                    }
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

        // These three are kept apart so that the check itself runs without loading WPF.
        private static void ShowRefusal(string refusal)
        {
            MessageBox.Show(refusal);
        }

        // Declining (Cancel or closing the window) starts no trial.
        private static bool AcceptLicenseAgreement()
        {
            return new LicenseAgreementWindow().ShowDialog() == true;
        }

        private static int Run(string[] args, bool useGui)
        {
            return ApplicationManager.Current.Run(args, useGui);
        }
    }
}
