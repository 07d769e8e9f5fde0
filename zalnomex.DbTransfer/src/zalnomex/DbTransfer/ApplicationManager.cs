/*
 * Runs a command-line transfer or the settings GUI: Run hooks assembly resolution, optionally
 * shows a splash, fills the connector registry and translator, then turns Key=Value arguments into
 * start parameters and transfer settings. ApplySettings checks the arguments against the
 * registered connectors and their parameters, and Execute acts on the result. Execute shows help,
 * opens an about or settings window, or loads a mapping file and hands the settings to a GUI or
 * console executor. Both methods share the private _startParameters and _transferSettings, so
 * ApplySettings must finish before Execute reads them. Every error is funnelled through Report and
 * becomes exit code 2 for argument errors or 1 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;
using App;
using zalnomex.DbTransfer.Executors;
using zalnomex.DbTransfer.Tools;
using zalnomex.DbTransfer.UserInterface;
using zalnomex.DbTransfer.UserInterface.Views;
using zalnomex.DbTransfer.Shared.Connectors;
using zalnomex.DbTransfer.Shared.Localization;
using zalnomex.DbTransfer.Shared.Mapping;
using zalnomex.DbTransfer.Transfer;

namespace zalnomex.DbTransfer
{
    public class ApplicationManager
    {
        /// <summary>
        /// Stays null until InitializeApplication runs, so console runs that show no window never
        /// create a WPF Application; Shutdown and InitializeApplication both test for null.
        /// </summary>
        private Application _application;
        private static volatile ApplicationManager _instance;
        /// <summary>
        /// Filled by ApplySettings and read by Execute and Report; Report also reads it from Run's
        /// catch blocks, so the flags set so far decide how an error is shown.
        /// </summary>
        private readonly StartParameters _startParameters;
        /// <summary>
        /// Receives the connectors and their arguments from ApplySettings, then the mapping and
        /// pattern from Execute, and is passed whole to the chosen executor.
        /// </summary>
        private readonly TransferSettings _transferSettings;

        private ApplicationManager()
        {
            _startParameters = new StartParameters();
            _transferSettings = new TransferSettings();
        }

        /// <summary>
        /// Idempotent, so the callers (ShowMessage and the window branches of Execute) can call it
        /// without checking whether it already ran.
        /// </summary>
        private void InitializeApplication()
        {
            if (_application != null)
                return;

            _application = new Application();
            // By the component URI: a bare relative one resolves against the entry assembly, which
            // is Execute.exe in the console.
            _application.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/zalnomex.DbTransfer;component/Resources/ResourceDictionary.xaml", UriKind.Relative)) as ResourceDictionary);
            // With this mode, Application.Run(window) in Execute returns once that main window
            // closes.
            _application.ShutdownMode = ShutdownMode.OnMainWindowClose;
        }

        public Application Application
        {
            get { return _application; }
        }

        public static ApplicationManager Current
        {
            // Creates the manager on first access; the constructor is private, so this property is
            // the only way to get an instance.
            get { return _instance ?? (_instance = new ApplicationManager()); }
        }

        /// <summary>
        /// Does nothing in runs where no Application was created.
        /// </summary>
        public void Shutdown()
        {
            if (_application != null)
                _application.Shutdown();
        }

        /// <summary>
        /// Fills the shared registry that ApplySettings searches for SourceProvider and
        /// TargetProvider and that BuildHelpText lists, so it must run before both.
        /// </summary>
        private void RegisterConnectors()
        {
            var localizer = new DefaultAssemblyLocalizer();
            DataConnectorRegistry.Instance.RegisterConnector(typeof(Connectors.Default.MsSql.MsSqlDataConnector), localizer);
            DataConnectorRegistry.Instance.RegisterConnector(typeof(Connectors.Default.Xls.XlsDataConnector), localizer);
            DataConnectorRegistry.Instance.RegisterConnector(typeof(Connectors.Default.Csv.CsvDataConnector), localizer);
            DataConnectorRegistry.Instance.RegisterConnector(typeof(Connectors.Default.Oracle.OracleDataConnector), localizer);
            DataConnectorRegistry.Instance.RegisterConnector(typeof(Connectors.Default.Odbc.OdbcDataConnector), localizer);
            DataConnectorRegistry.Instance.RegisterConnector(typeof(Connectors.Default.OleDb.OleDbDataConnector), localizer);
            DataConnectorRegistry.Instance.RegisterConnector(typeof(Connectors.Default.MySql.MySqlDataConnector), localizer);
            DataConnectorRegistry.Instance.RegisterConnector(typeof(Connectors.Default.PostgreSQL.PostgreSQLDataConnector), localizer);
            DataConnectorRegistry.Instance.RegisterConnector(typeof(Connectors.Default.SQLite.SQLiteDataConnector), localizer);
            DataConnectorRegistry.Instance.RegisterConnector(typeof(Connectors.Default.Xml.XmlDataConnector), localizer);
        }

        private void InitializeLocalization()
        {
            // The translations are read from a manifest resource stream of the assembly holding
            // Program.
            var translationsProvider = new XlsTranslationsProvider(
                            typeof(Program).Assembly.GetManifestResourceStream(
                            "data/translations/translations-en-US.xls"));
            // The second argument is a semicolon-separated list of resource name templates, each
            // with a {0} placeholder.
            Translator.Instance.Initialize(
                translationsProvider,
                "DbTransfer.Shared.Resources.Strings.lbls-{0}.resx;DbTransfer.Infrastructure.Resources.Strings.lbls-{0}.resx;DbTransfer.Libs.Resources.Strings.lbls-{0}.resx;DbTransfer.Libs.SemWeb.Resources.Strings.lbls-{0}.resx;DbTransfer.Light.Resources.Strings.lbls-{0}.resx");
        }

        /// <summary>
        /// Walks the parsed arguments in a fixed order, with several early returns. No arguments
        /// selects the main window. The help key ends parsing. The about and settings keys end it
        /// too. Otherwise the two providers are required, and each known key is recorded as
        /// consumed. Connection parameters are checked and validated per connector, and any key
        /// left over is rejected. Every failure is an ArgumentException, which Run turns into exit
        /// code 2.
        /// </summary>
        private void ApplySettings(Dictionary<string, string> settings)
        {
            // An empty argument list opens the settings window in the GUI; in the console, Execute
            // turns the same flags into the help text and exit code 2.
            if (settings.Count == 0)
            {
                _startParameters.ShowMainWindow = true;
                _startParameters.ShowConsoleWindow = false;
                return;
            }

            // No other key is examined once this one is present, so help combined with unknown
            // keys still succeeds.
            if (settings.ContainsKey(StringResources.ReadString(545)))
            {
                _startParameters.ShowHelp = true;
                return;
            }

            // Set before the early returns below, so Quiet also silences errors from the about and
            // settings paths.
            if (settings.ContainsKey("Quiet"))
                _startParameters.Quiet = true;

            // Like help, the about and settings windows are shown and nothing else.
            if (settings.ContainsKey("ShowAboutWindow") || settings.ContainsKey("ShowSettingsWindow"))
            {
                _startParameters.ShowAboutWindow = settings.ContainsKey("ShowAboutWindow");
                _startParameters.ShowSettingsWindow = settings.ContainsKey("ShowSettingsWindow");
                return;
            }

            // Every key that was recognised and consumed; the final check compares it with all
            // supplied keys.
            var consumedKeys = new List<string>();

            // These checks come before any provider lookup, so a missing provider is reported even
            // when other keys are also wrong.
            if (!settings.ContainsKey("SourceProvider"))
                throw new ArgumentException("SourceProvider parameter is required");

            if (!settings.ContainsKey("TargetProvider"))
                throw new ArgumentException("TargetProvider parameter is required");

            // Accepted and consumed without setting anything, so it never trips the
            // unknown-parameter check.
            if (settings.ContainsKey(StringResources.ReadString(672)))
                consumedKeys.Add(StringResources.ReadString(672));

            if (settings.ContainsKey("Verbose"))
            {
                _startParameters.Verbose = true;
                consumedKeys.Add("Verbose");
            }

            if (settings.ContainsKey("Debug"))
            {
                _startParameters.Debug = true;
                consumedKeys.Add("Debug");
            }

            // Quiet was set above; it is only recorded here because the consumed list starts after
            // the early returns.
            if (settings.ContainsKey("Quiet"))
                consumedKeys.Add("Quiet");

            if (settings.ContainsKey("AutoCloseGui"))
            {
                _startParameters.AutoCloseGui = true;
                consumedKeys.Add("AutoCloseGui");
            }

            if (settings.ContainsKey("MappingFilePath"))
            {
                _startParameters.MappingFilePath = settings["MappingFilePath"];
                consumedKeys.Add("MappingFilePath");
            }

            if (settings.ContainsKey("LogFilePath"))
            {
                _startParameters.LogFilePath = settings["LogFilePath"];
                consumedKeys.Add("LogFilePath");
            }

            if (settings.ContainsKey("SourceTable"))
            {
                _startParameters.SourceObject = settings["SourceTable"];
                consumedKeys.Add("SourceTable");
            }

            if (settings.ContainsKey("TargetTable"))
            {
                _startParameters.TargetTable = settings["TargetTable"];
                consumedKeys.Add("TargetTable");
            }

            // The value must begin with one of two prefixes, and the prefix is stripped before
            // storing. For example, the include prefix followed by Orders.* stores Orders.* with
            // mode Include. The include prefix is tested first, so it wins if both match. Any
            // other value throws.
            if (settings.ContainsKey(StringResources.ReadString(751)))
            {
                var pattern = settings[StringResources.ReadString(751)];
                if (pattern.StartsWith(StringResources.ReadString(766)))
                {
                    _startParameters.PatternMode = PatternMode.Include;
                    _startParameters.Pattern = pattern.Substring(StringResources.ReadString(766).Length);
                    consumedKeys.Add(StringResources.ReadString(751));
                }
                else if (pattern.StartsWith(StringResources.ReadString(783)))
                {
                    _startParameters.PatternMode = PatternMode.Exclude;
                    _startParameters.Pattern = pattern.Substring(StringResources.ReadString(783).Length);
                    consumedKeys.Add(StringResources.ReadString(751));
                }
                else
                    throw new ArgumentException(StringResources.ReadString(800));
            }

            var sourceProviderName = settings["SourceProvider"];
            var targetProviderName = settings["TargetProvider"];

            // The first registered connector whose ConnectorType.Name equals the value exactly
            // (case-sensitive) is taken; no match throws with the name inserted into the message.
            _transferSettings.InConnectorDetails = DataConnectorRegistry.Instance.Connectors.FirstOrDefault(e => e.ConnectorType.Name == sourceProviderName);
            if (_transferSettings.InConnectorDetails == null)
                throw new ArgumentException(string.Format(StringResources.ReadString(861), sourceProviderName));
            consumedKeys.Add("SourceProvider");

            _transferSettings.OutConnectorDetails = DataConnectorRegistry.Instance.Connectors.FirstOrDefault(e => e.ConnectorType.Name == targetProviderName);
            if (_transferSettings.OutConnectorDetails == null)
                throw new ArgumentException(string.Format(StringResources.ReadString(978), targetProviderName));
            consumedKeys.Add("TargetProvider");

            // For example, SourceConnection.Server=db1 becomes the entry Server=db1. Each name
            // must equal a parameter Name of the chosen source connector, and the value is also
            // copied into InConnectorArguments.
            var sourceConnParams = settings.Where(e => e.Key.StartsWith("SourceConnection."))
                .ToDictionary(e => e.Key.Replace("SourceConnection.", ""), e => e.Value);
            foreach (var param in sourceConnParams)
            {
                if (!_transferSettings.InConnectorDetails.Parameters.Any(e => e.Name == param.Key))
                    throw new ArgumentException(string.Format(StringResources.ReadString(1097), "SourceConnection." + param.Key));

                consumedKeys.Add("SourceConnection." + param.Key);
                _transferSettings.InConnectorArguments[param.Key] = param.Value;
            }

            // Same handling as the source parameters, checked against the target connector's
            // parameter list and copied into OutConnectorArguments.
            var targetConnParams = settings.Where(e => e.Key.StartsWith("TargetConnection."))
                .ToDictionary(e => e.Key.Replace("TargetConnection.", ""), e => e.Value);
            foreach (var param in targetConnParams)
            {
                if (!_transferSettings.OutConnectorDetails.Parameters.Any(e => e.Name == param.Key))
                    throw new ArgumentException(string.Format(StringResources.ReadString(1097), "TargetConnection." + param.Key));

                consumedKeys.Add("TargetConnection." + param.Key);
                _transferSettings.OutConnectorArguments[param.Key] = param.Value;
            }

            // The source is configured and validated before the target, so when both are invalid
            // only the source errors are reported.
            var source = _transferSettings.InConnectorDetails.DataConnector;
            _transferSettings.InConnectorDetails.ApplyParameters(source, sourceConnParams);
            var validationResult = source.Validate(DataConnectorUsage.DbTransferLight);
            if (validationResult.ContainsErrors)
            {
                var message = StringResources.ReadString(1164);
                // Each error adds a separator, then the prefixed parameter Name whose
                // Property.Name equals the error's PropertyName, then a second separator and the
                // error text. If no parameter has that property, First throws an
                // InvalidOperationException, which Run reports with exit code 1 rather than 2.
                foreach (var validationError in validationResult.Errors)
                {
                    message += StringResources.ReadString(1277);
                    message = message + "SourceConnection."
                        + _transferSettings.InConnectorDetails.Parameters.First(e => e.Property.Name == validationError.PropertyName).Name
                        + StringResources.ReadString(1280) + validationError.Message;
                }
                throw new ArgumentException(message);
            }

            // Same validation for the target connector, with its own message heading and the
            // TargetConnection. prefix.
            var target = _transferSettings.OutConnectorDetails.DataConnector;
            _transferSettings.OutConnectorDetails.ApplyParameters(target, targetConnParams);
            validationResult = target.Validate(DataConnectorUsage.DbTransferLight);
            if (validationResult.ContainsErrors)
            {
                var message = StringResources.ReadString(1285);
                foreach (var validationError in validationResult.Errors)
                {
                    message += StringResources.ReadString(1277);
                    message = message + "TargetConnection."
                        + _transferSettings.OutConnectorDetails.Parameters.First(e => e.Property.Name == validationError.PropertyName).Name
                        + StringResources.ReadString(1280) + validationError.Message;
                }
                throw new ArgumentException(message);
            }

            // Keys compare case-sensitively, so verbose=1 is never consumed and yields Unknown
            // parameter verbose. This runs last, so it is reached only when both connectors
            // validated, and only the first leftover key is named.
            var ignoredSettings = settings.Keys.Except(consumedKeys);
            if (ignoredSettings.Any())
                throw new ArgumentException(string.Format("Unknown parameter {0}", ignoredSettings.First()));
        }

        /// <summary>
        /// The one entry: runs the start steps in order, acts on the start parameters and returns
        /// the exit code (0 success, 1 failed transfer or error, 2 argument error). Internal: only
        /// Program.Start calls it, after the licence check.
        /// </summary>
        internal int Run(string[] args, bool useGui)
        {
            // Set before anything can throw, because Report in the catch blocks chooses between
            // GUI and console from this flag.
            _startParameters.UseGui = useGui;
            try
            {
                // The resolve handlers are hooked before any bundled library is needed.
                AssemblyResolver.EnsureInitialized();
                // The exception handler and the splash are set up only for GUI runs.
                if (useGui)
                {
                    ExceptionHelper.Initialize();
                    SplashScreenWindow.ShowSplashScreen();
                }

                // The settings file marks the first run as past. It is written here, after the
                // licence check (and the trial it started) and after the splash read the mark.
                if (FirstRunHelper.IsFirstRunInApplicationDataFolder(KnownStorages.Settings))
                    SaveCurrentApplicationSettings();

                // Before anything loads the native SQLite engine.
                SQLiteHelper.Initialize();
                // Registration and localization precede ApplySettings, which looks up connectors
                // and can raise localized messages.
                RegisterConnectors();
                InitializeLocalization();
                ApplySettings(ParseArguments(args));
                return Execute();
            }
            catch (ArgumentException ex)
            {
                // Argument errors always show only the message, even with Debug, and map to exit
                // code 2.
                Report(ex.Message, true);
                return 2;
            }
            catch (Exception ex)
            {
                // Debug shows the full exception with its stack trace, but only if ApplySettings
                // reached the Debug key before the failure.
                Report(_startParameters.Debug ? ex.ToString() : ex.Message, true);
                return 1;
            }
        }

        /// <summary>
        /// Returns the active settings object held by SettingsManager.
        /// </summary>
        public Shared.Settings.ApplicationSettings GetCurrentApplicationSettings()
        {
            return Shared.Settings.SettingsManager.ActiveApplicationSettings;
        }

        /// <summary>
        /// Saves the active settings object; Run calls this on a first run.
        /// </summary>
        public void SaveCurrentApplicationSettings()
        {
            Shared.Settings.SettingsManager.ActiveApplicationSettings.Save();
        }

        /// <summary>
        /// Each argument is Key=Value, split at the first '='; a bare Key has an empty value.
        /// </summary>
        private static Dictionary<string, string> ParseArguments(string[] args)
        {
            // Keys are case-sensitive and a repeated key keeps its last value. For example,
            // SourceConnection.Server=a=b gives key SourceConnection.Server with value a=b, and
            // Verbose gives key Verbose with value "". An argument that starts with = gives an
            // empty key.
            var settings = new Dictionary<string, string>();
            foreach (var arg in args)
            {
                var i = arg.IndexOf('=');
                if (i < 0)
                    settings[arg] = "";
                else
                    settings[arg.Substring(0, i)] = arg.Substring(i + 1);
            }
            return settings;
        }

        /// <summary>
        /// Acts on the parsed parameters in priority order: help, about window, settings or main
        /// window, then the transfer itself. Each earlier branch returns before the transfer
        /// settings are touched.
        /// </summary>
        private int Execute()
        {
            var parameters = _startParameters;
            if (!string.IsNullOrEmpty(parameters.LogFilePath))
            {
                // AutoFlush writes each trace line to the log file at once rather than on close.
                Trace.Listeners.Add(new TextWriterTraceListener(parameters.LogFilePath));
                Trace.AutoFlush = true;
            }

            // Console tracing is added only for console runs, since a GUI run has no console to
            // show it.
            if (parameters.Verbose && !parameters.UseGui)
                Trace.Listeners.Add(new ConsoleTraceListener());

            // Without arguments the console has no window to open, so it shows the help.
            if (parameters.ShowHelp || (parameters.ShowMainWindow && !parameters.UseGui))
            {
                Report(BuildHelpText(), false);
                // Explicit help exits with 0; a console run without arguments lands here too and
                // exits with 2.
                return parameters.ShowHelp ? 0 : 2;
            }

            // In the GUI the Application exists and the splash is closed before any window below
            // opens.
            if (parameters.UseGui)
            {
                InitializeApplication();
                UpdateManager.Current.CheckForUpdateAtStartup();
                SplashScreenWindow.CloseSplashScreen();
            }

            if (parameters.ShowAboutWindow)
            {
                InitializeApplication();
                // Returns 0 straight after Show, without running the Application's message loop.
                AboutWindow.Show();
                return 0;
            }

            if (parameters.ShowMainWindow || parameters.ShowSettingsWindow)
            {
                InitializeApplication();
                // Runs the message loop with the settings window as main window and returns its
                // exit code once that window closes.
                return _application.Run(new SettingsWindow());
            }

            // The file's pattern and mode go into the settings before Mapping, whose setter pushes
            // the settings' pattern into the mapping; a pattern on the command line replaces them.
            if (!string.IsNullOrEmpty(parameters.MappingFilePath))
            {
                // The mapping is read from an XML file and replaces the default mapping of the
                // settings.
                var mapping = TransferMapping.Deserialize(XElement.Load(parameters.MappingFilePath));
                _transferSettings.PatternMode = mapping.PatternMode;
                _transferSettings.Pattern = mapping.Pattern;
                _transferSettings.Mapping = mapping;
            }

            // Pattern stays null unless the pattern key was given, so a mapping file's pattern
            // survives when no pattern is on the command line.
            if (parameters.Pattern != null)
            {
                _transferSettings.PatternMode = parameters.PatternMode;
                _transferSettings.Pattern = parameters.Pattern;
            }

            // SourceTable narrows the transfer to that one table (matched whole, in any case),
            // written under TargetTable when one is given.
            if (!string.IsNullOrEmpty(parameters.SourceObject))
            {
                _transferSettings.PatternMode = PatternMode.RawSqlMode;
                // Regex.Escape makes the name literal, so dbo.Orders becomes ^dbo\.Orders$. This
                // overrides any pattern set above.
                _transferSettings.Pattern = "^" + Regex.Escape(parameters.SourceObject) + "$";
                // An unknown table gets a new TableMapping, so the one table is always in the
                // mapping and selected.
                var table = _transferSettings.Mapping.Table(parameters.SourceObject);
                if (table == null)
                    _transferSettings.Mapping.Tables.Add(table = new TableMapping(parameters.SourceObject));
                table.IsSelected = true;
                if (!string.IsNullOrEmpty(parameters.TargetTable))
                    table.TargetName = parameters.TargetTable;
            }

            // A true result from the executor gives exit code 0 and false gives 1; AutoCloseGui
            // applies only to the GUI executor.
            ITransferExecutor executor = parameters.UseGui
                ? new GUITransferExecutor { AutoClose = parameters.AutoCloseGui }
                : new ConsoleTransferExecutor();
            return executor.Execute(_transferSettings) ? 0 : 1;
        }

        /// <summary>
        /// Lists the argument syntax followed by every registered connector with its parameter
        /// names, so it relies on RegisterConnectors having run.
        /// </summary>
        private string BuildHelpText()
        {
            var text = new StringBuilder();
            text.AppendLine("Arguments: Key=Value ... (a bare Key has an empty value)");
            text.AppendLine("  SourceProvider=<connector> TargetProvider=<connector> (required)");
            text.AppendLine("  SourceConnection.<parameter>=<value> TargetConnection.<parameter>=<value>");
            text.AppendLine("  SourceTable=<table> TargetTable=<name>");
            text.AppendLine("  " + StringResources.ReadString(751) + "=" + StringResources.ReadString(766) + "<pattern> | "
                + StringResources.ReadString(751) + "=" + StringResources.ReadString(783) + "<pattern>");
            text.AppendLine("  MappingFilePath=<file> LogFilePath=<file> AutoCloseGui Quiet Verbose Debug");
            text.AppendLine("  ShowAboutWindow ShowSettingsWindow " + StringResources.ReadString(545));
            text.AppendLine("Connectors and their parameters:");
            foreach (var connector in DataConnectorRegistry.Instance.Connectors)
                text.AppendLine("  " + connector.ConnectorType.Name + ": " + string.Join(" ", connector.Parameters.Select(e => e.Name)));
            return text.ToString();
        }

        /// <summary>
        /// In the GUI through ShowMessage, otherwise on the console; Quiet silences errors.
        /// </summary>
        private void Report(string message, bool isError)
        {
            // Only errors are silenced; help text passes with isError false and is still shown
            // under Quiet.
            if (isError && _startParameters.Quiet)
                return;

            if (_startParameters.UseGui)
            {
                // The splash is closed before the message box so the box is the only window left
                // on screen.
                SplashScreenWindow.CloseSplashScreen();
                ShowMessage(message);
            }
            else if (isError)
                Console.Error.WriteLine(message);
            else
                Console.Out.WriteLine(message);
        }

        private void ShowMessage(string message)
        {
            // MessageBox needs the WPF Application, so it is created here if no window path
            // created it yet.
            InitializeApplication();
            MessageBox.Show(message);
        }

        /// <summary>
        /// When raised, it shuts down the Application, which ends the message loop started in
        /// Execute.
        /// </summary>
        private void OnMainWindowClosed(object sender, EventArgs e)
        {
            _application.Shutdown();
        }
    }
}
