using zalnomex.DbTransfer.Shared.Mapping;

namespace zalnomex.DbTransfer
{
    /// <summary>
    /// Holds the options a run is started with. Every member is a plain field-backed property with
    /// no checks. A new instance has all flags false, LogFilePath, MappingFilePath and Pattern
    /// null, and PatternMode at the enum's default value. Nothing here rejects contradictory
    /// combinations, such as ShowAboutWindow together with ShowSettingsWindow, or AutoCloseGui
    /// without UseGui; whatever reads these options decides which one wins. Pattern has no meaning
    /// on its own: it is read as a wildcard or a regular expression according to PatternMode, so
    /// the two belong together. Paths are stored as given and not checked for existence.
    /// </summary>
    public class StartParameters
    {
        /// <summary>
        /// Flags whether the main application should be started with gui
        /// </summary>
        private bool _useGui;

        /// <summary>
        /// Flags whether the application should run in a quiet 
        /// state and neither print nor show messages
        /// </summary>
        private bool _quiet;

        /// <summary>
        /// Flags whether the application should automatically close the main window
        /// after completing
        /// </summary>
        private bool _autoCloseGui;

        /// <summary>
        /// Path where the logfile should be written to
        /// </summary>
        private string _logFilePath;

        /// <summary>
        /// Path to mapping file
        /// </summary>
        private string _mappingFilePath;

        /// <summary>
        /// Flags whether the application should show the about window
        /// </summary>
        private bool _showAboutWindow;

        /// <summary>
        /// Flags whether the application should show the settings window
        /// </summary>
        private bool _showSettingsWindow;

        /// <summary>
        /// Gets or sets the mapping pattern mode. Specifies wheter the Pattern needs to 
        /// be a wildcard or a regular expression
        /// </summary>
        private PatternMode _patternMode;

        /// <summary>
        /// Gets or sets the pattern the mapping file needs to match
        /// </summary>
        private string _pattern;

        /// <summary>
        /// Gets or sets whether the main gui should be shown
        /// </summary>
        public bool UseGui { get => this._useGui; set => this._useGui = value; }

        /// <summary>
        /// Gets or sets whether the error output should be silent
        /// </summary>
        public bool Quiet { get => this._quiet; set => this._quiet = value; }

        /// <summary>
        /// Gets or sets whether the main gui should close automatically after pressing 
        /// start
        /// </summary>
        public bool AutoCloseGui { get => this._autoCloseGui; set => this._autoCloseGui = value; }

        /// <summary>
        /// Gets or sets the path where logs should be written to
        /// </summary>
        public string LogFilePath { get => this._logFilePath; set => this._logFilePath = value; }

        /// <summary>
        /// Gets or sets the path to the config file containing the database information
        /// of a transfer
        /// </summary>
        public string MappingFilePath { get => this._mappingFilePath; set => this._mappingFilePath = value; }

        /// <summary>
        /// Gets or sets whether the about window should be shown and nothing else
        /// </summary>
        public bool ShowAboutWindow { get => this._showAboutWindow; set => this._showAboutWindow = value; }

        /// <summary>
        /// Gets or sets whether the settings window should be shown and nothing else.
        /// </summary>
        public bool ShowSettingsWindow { get => this._showSettingsWindow; set => this._showSettingsWindow = value; }

        /// <summary>
        /// Gets or sets the mapping pattern mode. Specifies wheter the Pattern needs to 
        /// be a wildcard or a regular expression
        /// </summary>
        public PatternMode PatternMode { get => this._patternMode; set => this._patternMode = value; }

        /// <summary>
        /// Gets or sets the pattern the mapping file needs to match
        /// </summary>
        public string Pattern { get => this._pattern; set => this._pattern = value; }

        /// <summary>
        /// Gets or sets whether the interactive main (settings) window should be shown; set when
        /// no arguments are given
        /// </summary>
        public bool ShowMainWindow { get; set; }

        /// <summary>
        /// Gets or sets whether the console window should be kept
        /// </summary>
        public bool ShowConsoleWindow { get; set; }

        /// <summary>
        /// Gets or sets whether the help text should be shown and nothing else
        /// </summary>
        public bool ShowHelp { get; set; }

        /// <summary>
        /// Gets or sets whether status messages should be written to the console
        /// </summary>
        public bool Verbose { get; set; }

        /// <summary>
        /// Gets or sets whether errors should be reported with their full details
        /// </summary>
        public bool Debug { get; set; }

        /// <summary>
        /// Gets or sets the only source table to transfer
        /// </summary>
        public string SourceObject { get; set; }

        /// <summary>
        /// Gets or sets the target table name of SourceObject
        /// </summary>
        public string TargetTable { get; set; }
    }
}
