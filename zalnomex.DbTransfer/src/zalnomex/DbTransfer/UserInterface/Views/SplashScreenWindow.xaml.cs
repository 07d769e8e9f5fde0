/*
 * Runs a splash window on its own STA thread with its own dispatcher loop, so it stays responsive
 * while the main thread starts up. ShowSplashScreen blocks until the window is shown and stored in
 * the static welcomeScreen field. CloseSplashScreen can be called from any thread: it marshals
 * onto the splash thread, closes the window, stops that thread's dispatcher and clears the field.
 * It then activates the application's main window on the main dispatcher. If the field is null,
 * such as before ShowSplashScreen has run, CloseSplashScreen does nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace zalnomex.DbTransfer.UserInterface.Views
{
    /// <summary>
    ///     Interaction logic for SplashScreenWindow.xaml
    /// </summary>
    public partial class SplashScreenWindow : Window
    {
        /// <summary>
        /// Shared across threads. It is assigned on the splash thread and cleared inside the splash
        /// dispatcher call, so only the first close does any work.
        /// </summary>
        static SplashScreenWindow welcomeScreen;

        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern int SetForegroundWindow(IntPtr hWnd);

        public SplashScreenWindow()
        {
            InitializeComponent();

            // The status text differs when FirstRunHelper reports a first run for the Settings
            // storage.
            if (FirstRunHelper.IsFirstRunInApplicationDataFolder(KnownStorages.Settings))
            {
                StatusText.Text = "Please wait while we prepare your storage ...";
            }
            else
            {
                StatusText.Text = "Please wait while zalnomex.DbTransfer is loading ...";
            }
        }

        #region SplashScreen Thread

        public static void CloseSplashScreen()
        {
            // Read once: another caller may clear the field between the check and the read.
            SplashScreenWindow screen = welcomeScreen;
            if (screen != null)
            {
                Dispatcher dispatcher = screen.Dispatcher;
                // Invoke is synchronous, so the caller waits until the window is closed. The null
                // check inside handles a second close call that was queued before the first one
                // cleared the field.
                dispatcher.Invoke(new Action(delegate
                                  {
                                      if (welcomeScreen == null)
                                      {
                                          return;
                                      }

                                      welcomeScreen.Close();
                                      // Ends Dispatcher.Run on the splash thread so that thread
                                      // can exit.
                                      welcomeScreen.Dispatcher.InvokeShutdown();
                                      welcomeScreen = null;

                                      Application application = Application.Current;
                                      if (application != null)
                                      {
                                          // BeginInvoke only queues the activation. A synchronous
                                          // Invoke here would deadlock when CloseSplashScreen was
                                          // called from the main thread, because that thread is
                                          // still blocked waiting on the outer Invoke.
                                          application.Dispatcher.BeginInvoke(new Action(delegate
                                                                             {
                                                                                 Window mainWindow = application.MainWindow;
                                                                                 if (mainWindow != null)
                                                                                 {
                                                                                     mainWindow.Activate();
                                                                                     mainWindow.Focus();
                                                                                 }
                                                                             }),
                                                                             new object[0]);
                                      }
                                  }),
                                  new object[0]);
            }
        }

        public static void ShowSplashScreen()
        {
            // Lets the caller block until the window exists, so a later CloseSplashScreen finds
            // the field set.
            ManualResetEvent splashScreenHasBeenShown = new ManualResetEvent(false);
            Thread splashThread = new Thread(delegate()
                                  {
                                      // Queued rather than run directly, so the window is created
                                      // once Dispatcher.Run starts pumping messages on this
                                      // thread.
                                      Dispatcher.CurrentDispatcher.BeginInvoke(new Action(delegate
                                                                               {
                                                                                   welcomeScreen = new SplashScreenWindow();
                                                                                   welcomeScreen.Show();
                                                                                   splashScreenHasBeenShown.Set();
                                                                               }),
                                                                               new object[0]);
                                      Dispatcher.Run();
                                  });

            // WPF windows need an STA thread. As a background thread, it cannot keep the process
            // alive if the splash is never closed.
            splashThread.SetApartmentState(ApartmentState.STA);
            splashThread.IsBackground = true;
            splashThread.Name = "Splash Screen";
            splashThread.Start();
            splashScreenHasBeenShown.WaitOne();
        }

        /// <summary>
        /// Makes a hidden window visible, then passes its native handle to the Win32
        /// SetForegroundWindow call.
        /// </summary>
        private static void BringToForeground(Window window)
        {
            if (false == window.IsVisible)
            {
                window.Visibility = Visibility.Visible;
            }
            SetForegroundWindow(new WindowInteropHelper(window).Handle);
        }

        #endregion SplashScreen Thread
    }
}
