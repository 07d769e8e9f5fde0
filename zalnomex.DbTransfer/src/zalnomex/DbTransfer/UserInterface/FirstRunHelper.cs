using System.IO;
using zalnomex.DbTransfer.Shared.Settings;

namespace zalnomex.DbTransfer.UserInterface
{
    /// <summary>
    /// Stores the application keeps in the user's application-data folder.
    /// </summary>
    public enum KnownStorages
    {
        /// <summary>
        /// The settings file, SettingsManager.SettingsFilePath.
        /// </summary>
        Settings
    }

    public static class FirstRunHelper
    {
        /// <summary>
        /// True while the store has not been written yet.
        /// </summary>
        public static bool IsFirstRunInApplicationDataFolder(KnownStorages storage)
        {
            return !File.Exists(SettingsManager.SettingsFilePath);
        }
    }
}
