using System.Media;

namespace zalnomex.DbTransfer.UserInterface
{
    /// <summary>
    /// Calls into the desktop.
    /// </summary>
    public static class AppInterop
    {
        /// <summary>
        /// Plays the system sound for a finished task (asterisk).
        /// </summary>
        public static void PlayTransferCompletedSound()
        {
            SystemSounds.Asterisk.Play();
        }
    }
}
