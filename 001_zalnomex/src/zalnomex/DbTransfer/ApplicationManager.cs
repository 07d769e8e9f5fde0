using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using App;
using zalnomex.DbTransfer.Shared.Connectors;
using zalnomex.DbTransfer.Shared.Localization;
using zalnomex.DbTransfer.Shared.Mapping;
using zalnomex.DbTransfer.Transfer;

namespace zalnomex.DbTransfer
{
    /// <summary>
    /// Process-wide entry point that turns command-line settings into start parameters and transfer
    /// settings, and owns the WPF Application once one is needed.
    /// </summary>
    public class ApplicationManager
    {
        private Application _application;
        private static volatile ApplicationManager _instance;
        private readonly StartParameters _startParameters;
        private readonly TransferSettings _transferSettings;

        private ApplicationManager()
        {
            _startParameters = new StartParameters();
            _transferSettings = new TransferSettings();
        }

        /// <summary>
        /// Safe to call more than once; the Application and its merged resources are created only
        /// on the first call.
        /// </summary>
        private void InitializeApplication()
        {
            if (_application != null)
                return;

            _application = new Application();
            _application.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("Resources/ResourceDictionary.xaml", UriKind.Relative)) as ResourceDictionary);
            _application.ShutdownMode = ShutdownMode.OnMainWindowClose;
        }

        public Application Application
        {
            get { return _application; }
        }

        public static ApplicationManager Current
        {
            // The instance is created on first access and reused after that.
            get { return _instance ?? (_instance = new ApplicationManager()); }
        }

        public void Shutdown()
        {
            // Does nothing when no Application was ever created, so a run without any window can
            // still call this.
            if (_application != null)
                _application.Shutdown();
        }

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
            var xlst = new XlsTranslationsProvider(
                            typeof(Program).Assembly.GetManifestResourceStream(
                            "data/translations/translations-en-US.xls"));
            Translator.Instance.Initialize(
                xlst,
                "DbTransfer.Shared.Resources.Strings.lbls-{0}.resx;DbTransfer.Infrastructure.Resources.Strings.lbls-{0}.resx;DbTransfer.Libs.Resources.Strings.lbls-{0}.resx;DbTransfer.Libs.SemWeb.Resources.Strings.lbls-{0}.resx;DbTransfer.Light.Resources.Strings.lbls-{0}.resx");
        }

        private void ApplySettings(Dictionary<string, string> settings)
        {
            // No arguments at all means interactive use: the main window opens and nothing is
            // validated.
            if (settings.Count == 0)
            {
                _startParameters.ShowMainWindow = true;
                _startParameters.ShowConsoleWindow = false;
                return;
            }

            // The help key returns before any other check, so help works even when the required
            // providers are missing.
            if (settings.ContainsKey(StringResources.ReadString(545)))
            {
                _startParameters.ShowHelp = true;
                return;
            }

            // Despite its name, this list collects every key that was recognised and consumed. The
            // final check compares it with all supplied keys.
            var errors = new List<string>();

            if (!settings.ContainsKey("SourceProvider"))
                throw new ArgumentException("SourceProvider parameter is required");

            if (!settings.ContainsKey("TargetProvider"))
                throw new ArgumentException("TargetProvider parameter is required");

            if (settings.ContainsKey(StringResources.ReadString(672)))
                errors.Add(StringResources.ReadString(672));

            if (settings.ContainsKey("Verbose"))
            {
                _startParameters.Verbose = true;
                errors.Add("Verbose");
            }

            if (settings.ContainsKey("Debug"))
            {
                _startParameters.Debug = true;
                errors.Add("Debug");
            }

            if (settings.ContainsKey("SourceTable"))
            {
                _startParameters.SourceObject = settings["SourceTable"];
                errors.Add("SourceTable");
            }

            if (settings.ContainsKey("TargetTable"))
            {
                _startParameters.TargetTable = settings["TargetTable"];
                errors.Add("TargetTable");
            }

            if (settings.ContainsKey(StringResources.ReadString(751)))
            {
                var pattern = settings[StringResources.ReadString(751)];
                // The prefix is removed and only the rest is stored as the pattern. A value with
                // neither prefix is rejected rather than ignored.
                if (pattern.StartsWith(StringResources.ReadString(766)))
                {
                    _startParameters.PatternMode = PatternMode.Include;
                    _startParameters.Pattern = pattern.Substring(StringResources.ReadString(766).Length);
                    errors.Add(StringResources.ReadString(751));
                }
                else if (pattern.StartsWith(StringResources.ReadString(783)))
                {
                    _startParameters.PatternMode = PatternMode.Exclude;
                    _startParameters.Pattern = pattern.Substring(StringResources.ReadString(783).Length);
                    errors.Add(StringResources.ReadString(751));
                }
                else
                    throw new ArgumentException(StringResources.ReadString(800));
            }

            var sourceProviderName = settings["SourceProvider"];
            var targetProviderName = settings["TargetProvider"];

            // The match is on the connector class name and is case-sensitive, so the value must
            // be, for example, "MsSqlDataConnector".
            _transferSettings.SourceProvider = DataConnectorRegistry.Instance.Connectors.FirstOrDefault(e => e.ConnectorType.Name == sourceProviderName);
            if (_transferSettings.SourceProvider == null)
                throw new ArgumentException(string.Format(StringResources.ReadString(861), sourceProviderName));
            errors.Add("SourceProvider");

            _transferSettings.TargetProvider = DataConnectorRegistry.Instance.Connectors.FirstOrDefault(e => e.ConnectorType.Name == targetProviderName);
            if (_transferSettings.TargetProvider == null)
                throw new ArgumentException(string.Format(StringResources.ReadString(978), targetProviderName));
            errors.Add("TargetProvider");

            // Replace strips every occurrence of the prefix, not just the leading one. Two keys
            // that reduce to the same name make ToDictionary throw.
            var sourceConnParams = settings.Where(e => e.Key.StartsWith("SourceConnection."))
                .ToDictionary(e => e.Key.Replace("SourceConnection.", ""), e => e.Value);
            foreach (var param in sourceConnParams)
            {
                // Each name must be a parameter the chosen connector declares. Checking this
                // before ApplyParameters means unknown names fail with a clear message.
                if (!_transferSettings.SourceProvider.Parameters.Any(e => e.Name == param.Key))
                    throw new ArgumentException(string.Format(StringResources.ReadString(1097), "SourceConnection." + param.Key));

                errors.Add("SourceConnection." + param.Key);
                _transferSettings.SourceConnectionParameters[param.Key] = param.Value;
            }

            var targetConnParams = settings.Where(e => e.Key.StartsWith("TargetConnection."))
                .ToDictionary(e => e.Key.Replace("TargetConnection.", ""), e => e.Value);
            foreach (var param in targetConnParams)
            {
                if (!_transferSettings.TargetProvider.Parameters.Any(e => e.Name == param.Key))
                    throw new ArgumentException(string.Format(StringResources.ReadString(1097), "TargetConnection." + param.Key));

                errors.Add("TargetConnection." + param.Key);
                _transferSettings.TargetConnectionParameters[param.Key] = param.Value;
            }

            // Parameters are applied before Validate because validation inspects the configured
            // connector. A missing required value therefore fails here, not during the transfer.
            var source = _transferSettings.SourceProvider.DataConnector;
            _transferSettings.SourceProvider.ApplyParameters(source, sourceConnParams);
            var validationResult = source.Validate(DataConnectorUsage.DbTransferLight);
            if (validationResult.ContainsErrors)
            {
                var message = StringResources.ReadString(1164);
                foreach (var validationError in validationResult.Errors)
                {
                    message += StringResources.ReadString(1277);
                    // Every reported PropertyName must belong to a declared parameter, or First
                    // throws InvalidOperationException instead of building the message.
                    message = message + "SourceConnection."
                        + _transferSettings.SourceProvider.Parameters.First(e => e.Property.Name == validationError.PropertyName).Name
                        + StringResources.ReadString(1280) + validationError.Message;
                }
                throw new ArgumentException(message);
            }

            var target = _transferSettings.TargetProvider.DataConnector;
            _transferSettings.TargetProvider.ApplyParameters(target, targetConnParams);
            validationResult = target.Validate(DataConnectorUsage.DbTransferLight);
            if (validationResult.ContainsErrors)
            {
                var message = StringResources.ReadString(1285);
                foreach (var validationError in validationResult.Errors)
                {
                    message += StringResources.ReadString(1277);
                    message = message + "TargetConnection."
                        + _transferSettings.TargetProvider.Parameters.First(e => e.Property.Name == validationError.PropertyName).Name
                        + StringResources.ReadString(1280) + validationError.Message;
                }
                throw new ArgumentException(message);
            }

            // This runs last, so provider and connection errors are reported before any unknown
            // key. Only the first unknown key appears in the message.
            var ignoredSettings = settings.Keys.Except(errors);
            if (ignoredSettings.Any())
                throw new ArgumentException(string.Format("Unknown parameter {0}", ignoredSettings.First()));
        }

        private void ShowMessage(string message)
        {
            // The Application has to exist first so a message can be shown even when no window was
            // ever opened.
            InitializeApplication();
            MessageBox.Show(message);
        }

        private void OnMainWindowClosed(object sender, EventArgs e)
        {
            _application.Shutdown();
        }
    }
}
