using System.Collections.Generic;

namespace zalnomex.DbTransfer.Shared.Settings
{
    /// <summary>
    /// The settings kept between runs: the update check, the display options and the history of
    /// transfer settings. SettingsManager loads them and Save writes them back to the same file.
    /// </summary>
    public class ApplicationSettings
    {
        public ApplicationSettings()
        {
            UpdateSettings = new UpdateSettings();
            Display = new DisplaySettings();
            TransferHistory = new List<TransferSettings>();
        }

        public UpdateSettings UpdateSettings { get; set; }

        public DisplaySettings Display { get; set; }

        /// <summary>
        /// The saved transfer settings; TransferSettingsManager.GetDefaultSettings hands it out.
        /// </summary>
        public List<TransferSettings> TransferHistory { get; set; }

        public void Save()
        {
            SettingsManager.Save(this);
        }
    }

    public class UpdateSettings
    {
        public UpdateSettings()
        {
            CheckForUpdateAtStartup = true;
        }

        public bool CheckForUpdateAtStartup { get; set; }

        /// <summary>
        /// The versions the user chose to ignore, joined by Constants.ValueSeparator.
        /// </summary>
        public string UpdatesToIgnore { get; set; }
    }

    public class DisplaySettings
    {
        /// <summary>
        /// Whether the details of the about window are shown.
        /// </summary>
        public bool ShowDetails { get; set; }
    }
}
