/*
 * Drives the transfer settings wizard through connectors, source and destination parameters,
 * mapping and formats, then writes a mapping file when needed, records the settings in the history
 * and starts a separate transfer program with command-line arguments. Choosing a connector sets
 * the matching current data connector and rebuilds its parameter values, which revalidate on every
 * change and fill the error lists that ValidateStep reads. Entering the mapping step queues a
 * thread-pool load that reads the mapping file or has the destination connector generate one;
 * assigning Mapping validates it and updates the mapping errors on the UI thread.
 */
namespace zalnomex.DbTransfer.UserInterface.ViewModels {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows.Input;
    using System.Xml.Linq;
    using zalnomex.Wpf.Assistants;
    using zalnomex.Wpf.Components.Mvvm;
    using zalnomex.DbTransfer.Extensions;
    using zalnomex.DbTransfer.Models;
    using zalnomex.DbTransfer.Shared;
    using zalnomex.DbTransfer.Shared.Connectors;
    using zalnomex.DbTransfer.Shared.Extensions;
    using zalnomex.DbTransfer.Shared.Mapping;
    using zalnomex.DbTransfer.Shared.Model;
    using zalnomex.DbTransfer.Shared.Model.Database;
    using zalnomex.DbTransfer.Shared.Settings;
    using zalnomex.DbTransfer.Shared.Tools;
    using zalnomex.DbTransfer.Shared.Tools.Tasks;
    using zalnomex.DbTransfer.Shared.UI.Editors;
    using zalnomex.DbTransfer.UserInterface.Mvvm;
    using Telerik.Windows.Controls;


    public partial class SettingsWindowViewModel : zalnomex.Wpf.Components.Mvvm.ViewModelBase {
      #region Fields

        /// <summary>
        /// Parameter values of the source connector, rebuilt by RebuildInConnectorParameterValues
        /// whenever the source connector changes; a PropertyChanged on any of them re-runs
        /// OnInConnectorValidating.
        /// </summary>
        private readonly ObservableCollection<ParameterValue> _inConnectorParameterValues;

        /// <summary>
        /// Filled by OnInConnectorValidating with one entry per error of each source parameter,
        /// labelled with that parameter's display name; any entry blocks the SourceSettings step.
        /// </summary>
        private readonly ObservableCollection<ValidationError> _inConnectorValidationErrors;

        /// <summary>
        /// Refilled on the UI thread by OnMappingChange from the destination connector's validation
        /// of the mapping; any entry blocks the Mapping step.
        /// </summary>
        private readonly ObservableCollection<ValidationError> _mappingValidationErrors;

        private readonly ObservableCollection<ParameterValue> _outConnectorParameterValues;

        private readonly ObservableCollection<ValidationError> _outConnectorValidationErrors;

        private bool _autoClose;
        private List<DataConnectorDetails> _connectors;

        /// <summary>
        /// Set by BackgroundLoadMapping; when reading the destination throws, the value from an
        /// earlier load stays.
        /// </summary>
        private DatabaseInfo _currentOutDatabase;

        /// <summary>
        /// Follows InConnectorDetails through OnInConnectorDetailsChanged. It creates the source
        /// parameter values and supplies the database info that every mapping model is built
        /// against, so it must be set before a mapping loads.
        /// </summary>
        private DataConnector _currentInDataConnector;

        private DataConnectorDetails _inConnectorDetails;
        private bool _isUseOfMappingRecommended;

        private string _logFilePath;

        /// <summary>
        /// Starts as an empty model with no changes and is replaced by the background mapping load;
        /// its HasChanges decides whether StartTransfer writes the mapping file.
        /// </summary>
        private TransferMappingModel _mapping;

        private string _mappingHint;

        /// <summary>
        /// No property exposes this path: LoadSettings sets it from saved settings and
        /// StartTransfer defaults it to New Mapping.xml when a mapping must be written. While it is
        /// empty, the mapping load generates a mapping, and MappingFilePath stays off the command
        /// line.
        /// </summary>
        private string _mappingPath;

        private bool _noGUI;

        private DataConnector _currentOutDataConnector;

        private DataConnectorDetails _outConnectorDetails;

        /// <summary>
        /// Together with _patternMode this reaches the transfer in one of two ways: Include and
        /// Exclude patterns go on the command line, while a RawSqlMode pattern travels only in the
        /// mapping file written from CreateTransferMapping.
        /// </summary>
        private string _pattern;

        private PatternMode _patternMode;

        private DatabaseInfo _currentInDatabase;

        /// <summary>
        /// Serializes the thread-pool loads queued by OnMappingHintUpdate.
        /// </summary>
        private readonly Object _mappingLoadLock = new Object();

        private SettingsWindowStep _step;

        #endregion

        #region Constructors

        /// <summary>
        /// Each validation error list raises HasValidationErrors whenever it changes, so bindings
        /// refresh after every validation pass. The initial empty mapping is marked unchanged, so
        /// StartTransfer writes no file for it unless it is edited or the mode is RawSqlMode.
        /// </summary>
        public SettingsWindowViewModel() {
            this._connectors = new List<DataConnectorDetails>();
            this._inConnectorParameterValues = new ObservableCollection<ParameterValue>();
            this._outConnectorParameterValues = new ObservableCollection<ParameterValue>();
            this._inConnectorValidationErrors = new ObservableCollection<ValidationError>();
            this._inConnectorValidationErrors.CollectionChanged += this.InConnectorValidationErrorsOnCollectionChanged;
            this._outConnectorValidationErrors = new ObservableCollection<ValidationError>();
            this._outConnectorValidationErrors.CollectionChanged +=
                    this.OutConnectorValidationErrorsOnCollectionChanged;
            this._mappingValidationErrors = new ObservableCollection<ValidationError>();
            this._mappingValidationErrors.CollectionChanged += this.MappingValidationErrorsOnCollectionChanged;
            this._step = SettingsWindowStep.Connectors;
            this._mapping = new TransferMappingModel();
            this._mapping.ResetHasChanges();
        }

        #endregion

        #region Properties

        public bool AutoClose {
            get {
                return this._autoClose;
            }
            set {
                if (value != this._autoClose) {
                    this._autoClose = value;
                    this.OnPropertyChanged("AutoClose");
                }
            }
        }

        /// <summary>
        /// With saved settings in the history, loading them is offered only on the first step; with
        /// none, only when Constants.DEBUG is true.
        /// </summary>
        public Boolean CanLoadPreviousSettings {
            get {
                if (TransferSettingsManager.GetDefaultSettings(SettingsManager.ActiveApplicationSettings).Any()) {
                    return this.Step == SettingsWindowStep.Connectors;
                }
                else {
                    return Constants.DEBUG;
                }
            }
        }

        /// <summary>
        ///     All connectors
        /// </summary>
        public List<DataConnectorDetails> Connectors {
            get {
                return this._connectors;
            }
            set {
                if (value != this._connectors) {
                    this._connectors = value;
                    this.OnPropertyChanged("Connectors");
                }
            }
        }

        /// <summary>
        ///     Indicates Validation on incoming data connector parameters
        /// </summary>
        public Boolean HasInConnectorValidationErrors {
            get {
                // True while OnInConnectorValidating has left at least one error;
                // ValidateStep(SourceSettings) reads this.
                return (this._inConnectorValidationErrors.Any());
            }
        }

        /// <summary>
        ///     Indicates if any errors were found in the mapping
        /// </summary>
        public Boolean HasMappingValidationErrors {
            get {
                return (this._mappingValidationErrors.Any());
            }
        }

        /// <summary>
        ///     Indicates Validation on outgoing data connector parameters
        /// </summary>
        public Boolean HasOutConnectorValidationErrors {
            get {
                return (this._outConnectorValidationErrors.Any());
            }
        }

        public DataConnectorDetails InConnectorDetails {
            get {
                return this._inConnectorDetails;
            }
            set {
                // Changing the source connector refreshes _currentInDataConnector and rebuilds and
                // revalidates the source parameters; assigning the same details again does
                // neither.
                if (value != this._inConnectorDetails) {
                    this._inConnectorDetails = value;
                    this.OnPropertyChanged("InConnectorDetails");
                    this.OnInConnectorDetailsChanged();
                }
            }
        }

        public ObservableCollection<ParameterValue> InConnectorParameterValues {
            get {
                return this._inConnectorParameterValues;
            }
        }

        public ObservableCollection<ValidationError> InConnectorValidationErrors {
            get {
                return this._inConnectorValidationErrors;
            }
        }

        /// <summary>
        ///     Indicates if the user has choosen to use only the recommended mapping
        /// </summary>
        public Boolean IsUseOfMappingRecommended {
            get {
                return this._isUseOfMappingRecommended;
            }
            set {
                if (value != this._isUseOfMappingRecommended) {
                    this._isUseOfMappingRecommended = value;
                    this.OnPropertyChanged("IsUseOfMappingRecommended");
                }
            }
        }

        public String LogFilePath {
            get {
                return (this._logFilePath);
            }
            set {
                if (value != this._logFilePath) {
                    this._logFilePath = value;
                    this.OnPropertyChanged("LogFilePath");
                }
            }
        }

        public TransferMappingModel Mapping {
            get {
                return this._mapping;
            }
            set {
                // A new mapping is validated by the destination connector right after the change
                // notification, on the thread that assigns it, which is a thread-pool thread
                // during a background load.
                if (value != this._mapping) {
                    this._mapping = value;
                    this.OnPropertyChanged("Mapping");
                    this.OnMappingChange();
                }
            }
        }

        public String MappingHint {
            get {
                return (this._mappingHint);
            }
            set {
                if (value != this._mappingHint) {
                    this._mappingHint = value;
                    this.OnPropertyChanged("MappingHint");
                }
            }
        }

        public ObservableCollection<ValidationError> MappingValidationErrors {
            get {
                return (this._mappingValidationErrors);
            }
        }

        public Boolean NoGui {
            get {
                return this._noGUI;
            }
            set {
                if (value != this._noGUI) {
                    this._noGUI = value;
                    this.OnPropertyChanged("NoGui");
                }
            }
        }

        public DataConnectorDetails OutConnectorDetails {
            get {
                return this._outConnectorDetails;
            }
            set {
                if (value != this._outConnectorDetails) {
                    this._outConnectorDetails = value;
                    this.OnPropertyChanged("OutConnectorDetails");
                    this.OnOutConnectorDetailsChanged();
                }
            }
        }

        public ObservableCollection<ParameterValue> OutConnectorParameterValues {
            get {
                return this._outConnectorParameterValues;
            }
        }

        public ObservableCollection<ValidationError> OutConnectorValidationErrors {
            get {
                return this._outConnectorValidationErrors;
            }
        }

        public String Pattern {
            get {
                return (this._pattern);
            }
            set {
                if (value != this._pattern) {
                    this._pattern = value;
                    this.OnPropertyChanged("Pattern");
                }
            }
        }

        public PatternMode PatternMode {
            get {
                return this._patternMode;
            }
            set {
                // UsePattern is derived from the mode, so its notification goes out with the
                // mode's; Pattern is raised as well so bindings on it re-evaluate.
                if (value != this._patternMode) {
                    this._patternMode = value;
                    this.OnPropertyChanged("PatternMode");
                    this.OnPropertyChanged("UsePattern");
                    this.OnPropertyChanged("Pattern");
                }
            }
        }

        public SettingsWindowStep Step {
            get {
                return this._step;
            }
            set {
                // Entering the Mapping step queues a background mapping load through
                // OnStepChanged, each time the step changes to it.
                if (value != this._step) {
                    this._step = value;
                    this.OnPropertyChanged("Step");
                    this.OnPropertyChanged("HasValidationErrors");
                    this.OnStepChanged();
                }
            }
        }

        /// <summary>
        /// True only in RawSqlMode, the one mode whose pattern travels in the mapping file rather
        /// than on the command line.
        /// </summary>
        public Boolean UsePattern {
            get {
                return this.PatternMode == PatternMode.RawSqlMode;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns true only on the Finish step; GotoPreviousStep itself steps back from any step
        /// after Connectors.
        /// </summary>
        public Boolean CanGotoPreviousStep() {
            return this.Step == SettingsWindowStep.Finish;
        }

        /// <summary>
        /// Each step needs every step before it to validate, so reaching Mapping with both
        /// connectors and valid source parameters but destination errors fails. Finish checks the
        /// same steps as Formats, since ValidateStep(Formats) is always true. An unknown value
        /// throws.
        /// </summary>
        public Boolean CanGotoStep(SettingsWindowStep step) {
            switch (step) {
                case SettingsWindowStep.Connectors:
                    return true;
                case SettingsWindowStep.SourceSettings:
                    return this.ValidateStep(SettingsWindowStep.Connectors);
                case SettingsWindowStep.DestinationSettings:
                    return this.ValidateStep(SettingsWindowStep.Connectors) &&
                           this.ValidateStep(SettingsWindowStep.SourceSettings);
                case SettingsWindowStep.Mapping:
                    return this.ValidateStep(SettingsWindowStep.Connectors) &&
                           this.ValidateStep(SettingsWindowStep.SourceSettings) &&
                           this.ValidateStep(SettingsWindowStep.DestinationSettings);
                case SettingsWindowStep.Formats:
                    return this.ValidateStep(SettingsWindowStep.Connectors) &&
                           this.ValidateStep(SettingsWindowStep.SourceSettings) &&
                           this.ValidateStep(SettingsWindowStep.DestinationSettings) &&
                           this.ValidateStep(SettingsWindowStep.Mapping);
                case SettingsWindowStep.Finish:
                    return this.ValidateStep(SettingsWindowStep.Connectors) &&
                           this.ValidateStep(SettingsWindowStep.SourceSettings) &&
                           this.ValidateStep(SettingsWindowStep.DestinationSettings) &&
                           this.ValidateStep(SettingsWindowStep.Mapping);
                default:
                    throw new ArgumentOutOfRangeException("step");
            }
        }

        /// <summary>
        /// The transfer starts before the view closes; CloseView runs only when closeView is true,
        /// as when the saved-settings prompt is confirmed.
        /// </summary>
        public void Finish(Boolean closeView = false) {
            this.StartTransfer();
            if (closeView) {
                this.CloseView("DialogResult");
            }
        }

        /// <summary>
        ///     Goto next step
        /// </summary>
        public void GotoNextStep() {
            // The switch checks, through CanGotoStep for the next step, that every step up to the
            // current one validates; the ValidateStep call below checks the current step again,
            // which is what decides the Finish case. Example: on Mapping with one mapping error,
            // CanGotoStep(Formats) fails at ValidateStep(Mapping) and the step stays.
            switch (this.Step) {
                case SettingsWindowStep.Connectors:
                    if (!this.CanGotoStep(SettingsWindowStep.SourceSettings)) {
                        return;
                    }
                    break;
                case SettingsWindowStep.SourceSettings:
                    if (!this.CanGotoStep(SettingsWindowStep.DestinationSettings)) {
                        return;
                    }
                    break;
                case SettingsWindowStep.DestinationSettings:
                    if (!this.CanGotoStep(SettingsWindowStep.Mapping)) {
                        return;
                    }
                    break;
                case SettingsWindowStep.Mapping:
                    if (!this.CanGotoStep(SettingsWindowStep.Formats)) {
                        return;
                    }
                    break;
                case SettingsWindowStep.Formats:
                    if (!this.CanGotoStep(SettingsWindowStep.Finish)) {
                        return;
                    }
                    break;
                case SettingsWindowStep.Finish:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            if (!this.ValidateStep(this.Step)) {
                return;
            }
            // On Finish the step does not move; otherwise it becomes the step whose value is one
            // higher, and the Step setter raises the notifications and may start a mapping load.
            if (this.Step < SettingsWindowStep.Finish) {
                this.Step = this.Step + 1;
            }
        }

        public void GotoPreviousStep() {
            // Stops at Connectors; moving back runs no validation.
            if (this.Step > SettingsWindowStep.Connectors) {
                this.Step = this.Step - 1;
            }
        }

        /// <summary>
        ///     Setup this view model
        /// </summary>
        public override void Initialize() {
            // Connectors are sorted by TypeName, then Name. The default source is the one
            // displayed as SQL Server and the destination the one displayed as SQLite, else the
            // first of the list; an empty registry leaves both null, which fails the Connectors
            // step. Each assignment rebuilds that side's parameters.
            this.Connectors =
                    DataConnectorRegistry.Instance.Connectors.OrderBy(c => c.TypeName).ThenBy(
                    c => c.Name).ToList();

            this.InConnectorDetails = this.Connectors.FirstOrDefault(c => c.DisplayName == "SQL Server") ?? this.Connectors.FirstOrDefault();
            this.OutConnectorDetails = this.Connectors.FirstOrDefault(c => c.DisplayName == "SQLite") ?? this.Connectors.FirstOrDefault();

        }

        public void SaveMapping() {
            // Builds the file content from the current model, pattern and mode, and overwrites
            // whatever file is at _mappingPath.
            TransferMapping transferMapping = this.CreateTransferMapping(this.Mapping);

            File.WriteAllText(this._mappingPath, transferMapping.Serialize().ToString());
        }

        public void SaveSettings() {
            // The prompt's Closed handler, OnSettingsDialogClosed, chooses between starting the
            // transfer and only saving the settings.
            DialogParameters dialogParameters = new DialogParameters {Header = String.Format(Resources.SettingsHaveBeenSaved), Content = null, OkButtonContent = String.Format(Resources.StartR), CancelButtonContent = String.Format(Resources.AbortANoClose), Closed = new EventHandler<WindowClosedEventArgs>(this.OnSettingsDialogClosed)
            };
            RadWindow.Prompt(dialogParameters);
        }

        /// <summary>
        /// Connectors needs both sides chosen; the parameter and mapping steps need their error
        /// lists empty; Formats and Finish always pass.
        /// </summary>
        public Boolean ValidateStep(SettingsWindowStep step) {
            switch (step) {
                case SettingsWindowStep.Connectors:
                    return this.InConnectorDetails != null && this.OutConnectorDetails != null;
                case SettingsWindowStep.SourceSettings:
                    return !this.HasInConnectorValidationErrors;
                case SettingsWindowStep.DestinationSettings:
                    return !this.HasOutConnectorValidationErrors;
                case SettingsWindowStep.Mapping:
                    return !this.HasMappingValidationErrors;
                case SettingsWindowStep.Formats:
                    return true;
                case SettingsWindowStep.Finish:
                    return true;
                default:
                    throw new ArgumentOutOfRangeException("step");
            }
        }

        #endregion

        #region Private methods

        private void BackgroundLoadMapping(Object state) {
            // An existing, readable mapping file wins and skips generation and its progress
            // report; no path, a missing file or a failed read falls through to a mapping the
            // destination connector generates from the source.
            Boolean isMappingLoaded = false;
            if (!String.IsNullOrEmpty(this._mappingPath)) {
                isMappingLoaded = this.TryLoadMapping(this._mappingPath);
            }
            if (!isMappingLoaded) {
                TaskProgress progress = new TaskProgress();
                progress.Status = TaskStatus.Running;
                progress.StatusMessage = String.Format(Resources.InitializingR);
                TaskProgressManager.TaskProgress.Value = progress;
                try {
                    // The recommendation flag and hint are set only for a recommended mapping and
                    // cleared otherwise, so a hint from an earlier load does not linger.
                    TransferMappingResult result = this._currentOutDataConnector.CreateMapping(this._currentInDataConnector);
                    if (result.IsRecommended) {
                        this.IsUseOfMappingRecommended = result.IsRecommended;
                        this.MappingHint = result.Hint;
                    }
                    else {
                        this.IsUseOfMappingRecommended = false;
                        this.MappingHint = null;
                    }
                    this._currentInDatabase = this._currentInDataConnector.GetDatabaseInfo();
                    // A failure reading the destination is caught here and does not fail the load;
                    // _currentOutDatabase keeps its earlier value.
                    try {
                        this._currentOutDatabase = this._currentOutDataConnector.GetDatabaseInfo();
                    }
                    catch (Exception) {
                    }
                    TransferMappingModel mapping = this.CreateMappingModel(this._currentInDatabase, result.Mapping);
                    // The options the user has already set carry over; only the tables and columns
                    // come from the new mapping.
                    mapping.Options = this._mapping.Options;
                    this.Mapping = mapping;
                    // A generated mapping that is not recommended is marked unchanged, so
                    // StartTransfer writes it only after edits; a recommended one is not reset, so
                    // changes recorded while building it remain.
                    if (!result.IsRecommended) {
                        this._mapping.ResetHasChanges();
                    }
                    progress.Status = TaskStatus.Success;
                }
                catch (Exception ex) {
                    // A source or destination that cannot be read ends the load as failed, with
                    // its message, and the previous mapping stays.
                    progress.Status = TaskStatus.Failed;
                    progress.StatusMessage = ex.Message;
                }
            }
        }

        private void LoadMapping() {
            // A loaded mapping is rebuilt against the live source database and marked unchanged,
            // so StartTransfer does not rewrite the file unless it was edited. The Mapping setter
            // validates it before ResetHasChanges runs.
            XElement element = XElement.Load(this._mappingPath);
            TransferMapping transferMapping = TransferMapping.Deserialize(element);
            // Reading the source database can throw; TryLoadMapping catches that and reports the
            // load as failed.
            DatabaseInfo databaseInfo = this._currentInDataConnector.GetDatabaseInfo();
            this.Mapping = this.CreateMappingModel(databaseInfo, transferMapping);
            this.Mapping.ResetHasChanges();
        }

        private String BuildParameterListFromSource() {
            StringBuilder parameterList = new StringBuilder();
            // Writes the Key=Value arguments that ApplicationManager reads, e.g. for a string
            // parameter X holding a"b, a true boolean Y and a mapping path:
            // SourceProvider=MsSqlDataConnector TargetProvider=SQLiteDataConnector "SourceConnection.X=a\"b"
            // TargetConnection.Y "MappingFilePath=New Mapping.xml". Empty strings are left out.
            // Booleans become a bare key (an empty value means true) only when true. Enums are
            // always passed by name.
            parameterList.AppendFormat("SourceProvider={0} TargetProvider={1}", this._inConnectorDetails.ConnectorType.Name, this._outConnectorDetails.ConnectorType.Name);
            // Boolean and Enum parameters cast Value directly; a parameter type other than the
            // three handled throws NotSupportedException, and no command line is built.
            foreach (ParameterValue inParameter in this._inConnectorParameterValues) {
                switch (inParameter.Details.Attribute.Type) {
                    case DataConnectorParameterType.String:
                        String stringValue = inParameter.Value as String;
                        if (!String.IsNullOrEmpty(stringValue)) {
                            // Each non-empty string becomes one quoted argument, so spaces and
                            // quotes inside the value stay within it.
                            parameterList.Append(" " + QuoteArgument("SourceConnection." + inParameter.Name + "=" + stringValue));
                        }
                        break;
                    case DataConnectorParameterType.Boolean:
                        Boolean booleanValue = (Boolean)inParameter.Value;
                        if (booleanValue) {
                            parameterList.AppendFormat(" SourceConnection.{0}", inParameter.Name);
                        }
                        break;
                    case DataConnectorParameterType.Enum:
                        Enum enumValue = (Enum)inParameter.Value;
                        parameterList.AppendFormat(" SourceConnection.{0}={1}", inParameter.Name, enumValue.ToString());
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }
            foreach (ParameterValue outParameter in this._outConnectorParameterValues) {
                switch (outParameter.Details.Attribute.Type) {
                    case DataConnectorParameterType.String:
                        String stringValue = outParameter.Value as String;
                        if (!String.IsNullOrEmpty(stringValue)) {
                            parameterList.Append(" " + QuoteArgument("TargetConnection." + outParameter.Name + "=" + stringValue));
                        }
                        break;
                    case DataConnectorParameterType.Boolean:
                        Boolean booleanValue = (Boolean)outParameter.Value;
                        if (booleanValue) {
                            parameterList.AppendFormat(" TargetConnection.{0}", outParameter.Name);
                        }
                        break;
                    case DataConnectorParameterType.Enum:
                        Enum enumValue = (Enum)outParameter.Value;
                        parameterList.AppendFormat(" TargetConnection.{0}={1}", outParameter.Name, enumValue.ToString());
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }
            // These come after both connectors' parameters; only the pattern and AutoCloseGui
            // follow them.
            if (!String.IsNullOrEmpty(this._mappingPath)) {
                parameterList.Append(" " + QuoteArgument("MappingFilePath=" + this._mappingPath));
            }
            if (!String.IsNullOrEmpty(this._logFilePath)) {
                parameterList.Append(" " + QuoteArgument("LogFilePath=" + this._logFilePath));
            }
            // The command line carries only Include and Exclude patterns, each as the pattern key
            // with the mode's prefix before the pattern.
            if (!String.IsNullOrEmpty(this._pattern) && (this._patternMode == PatternMode.Include || this._patternMode == PatternMode.Exclude)) {
                // The prefix and the key are string resources read by number; which prefix is used
                // depends only on whether the mode is Include or Exclude.
                String prefix = global::App.StringResources.ReadString(this._patternMode == PatternMode.Include ? 766 : 783);
                parameterList.Append(" " + QuoteArgument(global::App.StringResources.ReadString(751) + "=" + prefix + this._pattern));
            }
            // AutoCloseGui is a bare flag, present only when AutoClose is true.
            if (this._autoClose) {
                parameterList.Append(" AutoCloseGui");
            }
            return parameterList.ToString();
        }

        /// <summary>
        /// Quotes one argument by the Windows command-line rules: inner quotes become \" and
        /// backslashes are doubled where they precede a quote or the closing quote.
        /// </summary>
        private static String QuoteArgument(String argument) {
            // Example: a"b becomes "a\"b" and C:\dir\ becomes "C:\dir\\". The first replacement
            // doubles any backslashes before a quote and escapes the quote; the second doubles a
            // trailing run so it cannot escape the closing quote.
            String escaped = System.Text.RegularExpressions.Regex.Replace(argument, "(\\\\*)\"", "$1$1\\\"");
            return "\"" + System.Text.RegularExpressions.Regex.Replace(escaped, "(\\\\+)$", "$1$1") + "\"";
        }

        private String GetLauncherName() {
            // NoGui selects the console program Execute.exe, otherwise the windowed
            // zalnomex.DbTransfer.exe. Both are looked up in the startup folder.
            return (this._noGUI ? "Execute.exe" : "zalnomex.DbTransfer.exe");
        }

        /// <summary>
        /// Tables and columns come from the live source database, not from the mapping: a table
        /// found only in the mapping is dropped, and each source table and column takes its
        /// selection, target name, scripts, filter and default from the mapping's lookups by
        /// connector display name. Options are copied one by one, so an option not listed here is
        /// not carried over.
        /// </summary>
        private TransferMappingModel CreateMappingModel(DatabaseInfo originDatabaseInfo, TransferMapping transferMapping) {
            TransferMappingModel transferMappingModel = new TransferMappingModel();
            transferMappingModel.Options.CreateTables = transferMapping.Options.CreateTables;
            transferMappingModel.Options.DropTables = transferMapping.Options.DropTables;
            transferMappingModel.Options.DeleteData = transferMapping.Options.DeleteData;
            transferMappingModel.Options.TransferData = transferMapping.Options.TransferData;
            transferMappingModel.Options.TransferIndexes = transferMapping.Options.TransferIndexes;
            transferMappingModel.Options.TransferForeignKeys = transferMapping.Options.TransferForeignKeys;
            transferMappingModel.Options.TransferDefaults = transferMapping.Options.TransferDefaults;
            transferMappingModel.Options.TransferIdentity = transferMapping.Options.TransferIdentity;
            transferMappingModel.Options.UseTransaction = transferMapping.Options.UseTransaction;
            transferMappingModel.Options.ContinueOnError = transferMapping.Options.ContinueOnError;
            transferMappingModel.Options.BatchSize = transferMapping.Options.BatchSize;
            transferMappingModel.Options.CommandTimeout = transferMapping.Options.CommandTimeout;
            transferMappingModel.Options.QuoteIdentifiers = transferMapping.Options.QuoteIdentifiers;
            transferMappingModel.Options.CaseSensitive = transferMapping.Options.CaseSensitive;

            foreach (TableInfo originTableInfo in originDatabaseInfo.Tables) {
                TableMappingModel tableMappingModel = new TableMappingModel();
                tableMappingModel.IncludeInTransfer = transferMapping.IsTableSelected(this._outConnectorDetails.DisplayName, originTableInfo.Name);
                tableMappingModel.SourceName = originTableInfo.Name;
                // Target names are looked up with both connectors' display names; the scripts and
                // filters use only the one side's name.
                tableMappingModel.DestinationName = transferMapping.GetTargetTableName(this._inConnectorDetails.DisplayName, this._outConnectorDetails.DisplayName, originTableInfo.Name);
                tableMappingModel.SourcePreScript = transferMapping.GetPreScript(this._inConnectorDetails.DisplayName, originTableInfo.Name);
                tableMappingModel.SourcePostScript = transferMapping.GetPostScript(this._inConnectorDetails.DisplayName, originTableInfo.Name);
                tableMappingModel.SourceFilter = transferMapping.GetFilter(this._inConnectorDetails.DisplayName, originTableInfo.Name);
                tableMappingModel.TargetPreScript = transferMapping.GetPreScript(this._outConnectorDetails.DisplayName, originTableInfo.Name);
                tableMappingModel.TargetPostScript = transferMapping.GetPostScript(this._outConnectorDetails.DisplayName, originTableInfo.Name);
                tableMappingModel.TargetFilter = transferMapping.GetFilter(this._outConnectorDetails.DisplayName, originTableInfo.Name);
                // The table is added before its columns; AddColumn fills it in the loop below.
                transferMappingModel.AddTable(tableMappingModel);

                foreach (ColumnInfo originColumnInfo in originTableInfo.Columns) {
                    ColumnMappingModel columnMappingModel = new ColumnMappingModel();
                    // Setting Include and DestinationName here marks the column changed whenever
                    // the value differs from the model's starting state of included with no name.
                    columnMappingModel.Include = transferMapping.IsColumnSelected(this._inConnectorDetails.DisplayName, originTableInfo.Name, originColumnInfo.Name);
                    columnMappingModel.DefaultValue = transferMapping.GetDefaultValue(this._inConnectorDetails.DisplayName, originTableInfo.Name, originColumnInfo.Name);
                    columnMappingModel.SourceName = originColumnInfo.Name;
                    columnMappingModel.DestinationName = transferMapping.GetTargetColumnName(this._inConnectorDetails.DisplayName, this._outConnectorDetails.DisplayName, originTableInfo.Name, originColumnInfo.Name);
                    tableMappingModel.AddColumn(columnMappingModel);
                }
            }
            return transferMappingModel;
        }

        /// <summary>
        /// Builds a settings record from the current choices and merges it into the history. A
        /// match found by Matches keeps its stored values and only gets a new LastUsed and, when a
        /// name is given or its name was generated, a new name; otherwise the record is added with
        /// UsageCount 1. The application settings are saved either way.
        /// </summary>
        private void SaveTransferSettings(String name = null) {
            TransferSettings transferSettings = new TransferSettings();
            transferSettings.IsNameGenerated = true;
            transferSettings.UsageCount = 1;
            transferSettings.LastUsed = DateTime.Now;
            transferSettings.InDataConnector = this._inConnectorDetails.DisplayName;
            transferSettings.InConnectionName = this._currentInDataConnector.ConnectionName;
            transferSettings.OutDataConnector = this._outConnectorDetails.DisplayName;
            transferSettings.OutConnectionName = this._currentOutDataConnector.ConnectionName;
            // One conversion serves both parameter lists, so source and destination values are
            // stored alike.
            Func<ParameterValue, DataConnectorParameterValue> toSettingsValue = ToDataConnectorParameterValue;
            transferSettings.InParameterValues = this._inConnectorParameterValues.Select(toSettingsValue).ToList();
            transferSettings.OutParameterValues = this._outConnectorParameterValues.Select(toSettingsValue).ToList();
            transferSettings.AutoClose = this._autoClose;
            transferSettings.LogFile = this._logFilePath;
            transferSettings.MappingFile = this._mappingPath;
            transferSettings.Pattern = this._pattern;
            transferSettings.PatternMode = this._patternMode;
            TransferSettings existingSettings = TransferSettingsManager.GetDefaultSettings(SettingsManager.ActiveApplicationSettings).FirstOrDefault(s => s.Matches(transferSettings));
            if (existingSettings != null) {
                // Without a name, an entry named by the user keeps its name; a generated name is
                // rebuilt from the current time and the connector and connection names.
                if (String.IsNullOrEmpty(name)) {
                    if (existingSettings.IsNameGenerated) {
                        existingSettings.Name = String.Format(Resources.TransferSettingsNameFormat, DateTime.Now, this._inConnectorDetails.Name, this._currentInDataConnector.ConnectionName, this._outConnectorDetails.Name, this._currentOutDataConnector.ConnectionName);
                    }
                }
                else {
                    existingSettings.Name = name;
                    existingSettings.IsNameGenerated = false;
                }
                existingSettings.LastUsed = DateTime.Now;
            }
            else {
                if (String.IsNullOrEmpty(name)) {
                    transferSettings.Name = String.Format(Resources.TransferSettingsNameFormat, DateTime.Now, this._inConnectorDetails.Name, this._currentInDataConnector.ConnectionName, this._outConnectorDetails.Name, this._currentOutDataConnector.ConnectionName);
                }
                else {
                    transferSettings.Name = name;
                    transferSettings.IsNameGenerated = false;
                }
                TransferSettingsManager.GetDefaultSettings(SettingsManager.ActiveApplicationSettings).Add(transferSettings);
            }
            SettingsManager.ActiveApplicationSettings.Save();
        }

        /// <summary>
        /// Saves the mapping first because this step may default _mappingPath, and both the saved
        /// settings and the MappingFilePath argument read that path afterwards. A RawSqlMode pattern
        /// reaches the run only through the mapping file, so it is saved then as well. A relative
        /// path such as "New Mapping.xml" resolves against the current working directory.
        /// Process.Start returns without waiting for the transfer tool to exit.
        /// </summary>
        private void StartTransfer() {
            // Example: a mapping loaded from a file and left unedited, in Include mode, writes
            // nothing and passes the loaded path as MappingFilePath; in RawSqlMode the same file
            // is rewritten so that it carries the pattern.
            if (this._mapping.HasChanges || this._patternMode == PatternMode.RawSqlMode) {
                if (String.IsNullOrEmpty(this._mappingPath)) {
                    this._mappingPath = "New Mapping.xml";
                }
                this.SaveMapping();
            }
            this.SaveTransferSettings(null);
            String parameterList = this.BuildParameterListFromSource();
            Process.Start(Path.Combine(SpecialFolderAssistant.StartupPath, this.GetLauncherName()), parameterList);
        }

        /// <summary>
        /// Stores every value as text: booleans as True or False, which LoadSettings reads back
        /// with Boolean.Parse, and enums by name, which it reads back ignoring case.
        /// </summary>
        private static DataConnectorParameterValue ToDataConnectorParameterValue(ParameterValue parameterValue) {
            DataConnectorParameterValue settingsValue = new DataConnectorParameterValue();
            settingsValue.Name = parameterValue.Name;
            switch (parameterValue.Type) {
                case DataConnectorParameterType.String:
                    settingsValue.Value = parameterValue.Value as String;
                    break;
                case DataConnectorParameterType.Boolean:
                    settingsValue.Value = (Boolean)parameterValue.Value ? Boolean.TrueString : Boolean.FalseString;
                    break;
                case DataConnectorParameterType.Enum:
                    settingsValue.Value = parameterValue.Value.ToString();
                    break;
                default:
                    throw new NotSupportedException();
            }
            return settingsValue;
        }

        #endregion

        #region on events

        private void OnInConnectorDetailsChanged() {
            // A null selection leaves no current connector and an empty parameter list.
            this._currentInDataConnector = this._inConnectorDetails == null ? null : this._inConnectorDetails.DataConnector;
            this.RebuildInConnectorParameterValues();
        }

        private void OnMappingChange() {
            // Validation runs on the calling thread against the destination connector, using the
            // model converted just as it would be saved.
            ValidationResult validationResult = this._currentOutDataConnector.ValidateMapping(this.CreateTransferMapping(this.Mapping));
            // The mapping is loaded on a worker thread; the bound list changes on the UI thread.
            UITools.InvokeOnUiThread(() => {
                this.MappingValidationErrors.Clear();
                this.MappingValidationErrors.AddRange(validationResult.Errors);
            });
        }

        private void OnOutConnectorDetailsChanged() {
            this._currentOutDataConnector = this._outConnectorDetails == null ? null : this._outConnectorDetails.DataConnector;
            this.RebuildOutConnectorParameterValues();
        }

        private void OnStepChanged() {
            // Only entering the Mapping step starts a load, and each entry queues a new one.
            if (this.Step == SettingsWindowStep.Mapping) {
                this.OnMappingHintUpdate();
            }
        }

        /// <summary>
        /// All three error lists raise the same HasValidationErrors notification.
        /// </summary>
        private void MappingValidationErrorsOnCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e) {
            this.OnPropertyChanged("HasValidationErrors");
        }

        private void InConnectorValidationErrorsOnCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e) {
            this.OnPropertyChanged("HasValidationErrors");
        }

        private void OutConnectorValidationErrorsOnCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e) {
            this.OnPropertyChanged("HasValidationErrors");
        }

        private void RebuildInConnectorParameterValues() {
            this.InConnectorParameterValues.Clear();
            // Only parameters usable as a source are included, in their declared Order. A saved
            // entry whose connector is no longer installed selects none, which has no parameters.
            IEnumerable<DataConnectorParameterDetails> connectorParameters = this._inConnectorDetails == null ? Enumerable.Empty<DataConnectorParameterDetails>() : this._inConnectorDetails.Parameters.Where(p => p.Attribute.Usage.IsSet(DataConnectorUsage.Source)).OrderBy(p => p.Attribute.Order);
            foreach (DataConnectorParameterDetails connectorParameter in connectorParameters) {
                // Each value is created by the current source connector and watched, so a change
                // to any property revalidates the whole list.
                ParameterValue inParameterValue = this._currentInDataConnector.CreateParameterValue(DataConnectorUsage.Source, connectorParameter);
                inParameterValue.PropertyChanged += new PropertyChangedEventHandler(InParameterValuePropertyChanged);

                this.InConnectorParameterValues.Add(inParameterValue);
            }
            // Validating right after the rebuild fills the error list from the fresh values, so
            // defaults that fail validation block the step at once.
            this.OnInConnectorValidating();
        }

        private void RebuildOutConnectorParameterValues() {
            this._outConnectorParameterValues.Clear();
            // Mirrors the source side, but takes the parameters usable as a destination and
            // creates them with the destination connector.
            IEnumerable<DataConnectorParameterDetails> connectorParameters = this._outConnectorDetails == null ? Enumerable.Empty<DataConnectorParameterDetails>() : this._outConnectorDetails.Parameters.Where(p => p.Attribute.Usage.IsSet(DataConnectorUsage.Destination)).OrderBy(p => p.Attribute.Order);
            foreach (DataConnectorParameterDetails connectorParameter in connectorParameters) {
                ParameterValue outParameterValue = this._currentOutDataConnector.CreateParameterValue(DataConnectorUsage.Destination, connectorParameter);
                outParameterValue.PropertyChanged += new PropertyChangedEventHandler(OutParameterValuePropertyChanged);

                this._outConnectorParameterValues.Add(outParameterValue);
            }
            this.OnOutConnectorValidating();
        }

        private void InParameterValuePropertyChanged(Object sender, PropertyChangedEventArgs e) {
            this.OnInConnectorValidating();
        }

        private void OutParameterValuePropertyChanged(Object sender, PropertyChangedEventArgs e) {
            this.OnOutConnectorValidating();
        }

        #endregion

        private void OnInConnectorValidating() {
            // The list is cleared and refilled in full on each change, so every pass raises
            // HasValidationErrors again; each error keeps its message and is labelled with the
            // parameter's display name.
            this._inConnectorValidationErrors.Clear();

            foreach (ParameterValue inConnectorParameterValue in this._inConnectorParameterValues) {
                foreach (ValidationError validationError in inConnectorParameterValue.ValidationErrors) {
                    this._inConnectorValidationErrors.Add(new ValidationError(inConnectorParameterValue.DisplayName, validationError.Message));
                }
            }
        }

        private void OnMappingHintUpdate() {
            // One load at a time, so a load queued by entering the step again waits for the one
            // before it instead of writing the same fields at once.
            ThreadPool.QueueUserWorkItem(state => { lock (this._mappingLoadLock) { this.BackgroundLoadMapping(state); } });
        }

        private void OnOutConnectorValidating() {
            this._outConnectorValidationErrors.Clear();

            foreach (ParameterValue outConnectorParameterValue in this._outConnectorParameterValues) {
                foreach (ValidationError validationError in outConnectorParameterValue.ValidationErrors) {
                    this._outConnectorValidationErrors.Add(new ValidationError(outConnectorParameterValue.DisplayName, validationError.Message));
                }
            }
        }

        protected override void OnPropertyChanged(String propertyName) {
            base.OnPropertyChanged(propertyName);
            // Every property change also asks WPF to requery command CanExecute, marshalled to the
            // UI thread because background loads set properties too.
            UITools.InvokeOnUiThread(CommandManager.InvalidateRequerySuggested);
        }

        protected override void OnValidating() {
            // Any mode other than None needs a pattern; the error is reported under Pattern.
            if (this._patternMode != PatternMode.None) {
                if (String.IsNullOrEmpty(this._pattern)) {
                    this.AddValidationError("Pattern", "Pattern is not optional!");
                }
            }
        }

        public void LoadSettings(TransferSettings transferSettings) {
            // A connector name that is not installed selects null and an empty parameter list. The
            // explicit rebuilds give fresh parameter values even when the setters found the same
            // connector and did nothing.
            this.InConnectorDetails = this.Connectors.FirstOrDefault(d => d.DisplayName == transferSettings.InDataConnector);
            this.OutConnectorDetails = this.Connectors.FirstOrDefault(d => d.DisplayName == transferSettings.OutDataConnector);
            this.RebuildInConnectorParameterValues();
            this.RebuildOutConnectorParameterValues();
            // Boolean.Parse throws on text other than true or false in any case; Enum.Parse
            // ignores case and throws on an unknown name.
            Func<ParameterValue, DataConnectorParameterValue, Object> toParameterValue = delegate(ParameterValue parameterValue, DataConnectorParameterValue parameter) {
                Object result = null;

                switch (parameterValue.Type) {
                    case DataConnectorParameterType.String:
                        result = parameter.Value;
                        break;
                    case DataConnectorParameterType.Boolean:
                        result = Boolean.Parse(parameter.Value);
                        break;
                    case DataConnectorParameterType.Enum:
                        result = Enum.Parse(parameterValue.ComplexValueType, parameter.Value, true);
                        break;
                    default:
                        throw new NotSupportedException();
                }
                return (result);
            };
            foreach (DataConnectorParameterValue parameter in transferSettings.InParameterValues) {
                // Saved values are matched by name; those with no current parameter are skipped,
                // and parameters without a saved value keep their defaults.
                ParameterValue inParameterValue = this.InConnectorParameterValues.FirstOrDefault(v => v.Name == parameter.Name);
                if (inParameterValue != null) {
                    inParameterValue.Value = toParameterValue(inParameterValue, parameter);
                }
            }
            foreach (DataConnectorParameterValue parameter in transferSettings.OutParameterValues) {
                ParameterValue outParameterValue = this.OutConnectorParameterValues.FirstOrDefault(v => v.Name == parameter.Name);
                if (outParameterValue != null) {
                    outParameterValue.Value = toParameterValue(outParameterValue, parameter);
                }
            }
            // Pattern is set before PatternMode; the mapping path has no property and so raises no
            // notification.
            this.Pattern = transferSettings.Pattern;
            this.PatternMode = transferSettings.PatternMode;
            this._mappingPath = transferSettings.MappingFile;
            this.LogFilePath = transferSettings.LogFile;
            this.AutoClose = transferSettings.AutoClose;

            // The record passed in has its use count raised and LastUsed set before the
            // application settings are saved.
            transferSettings.UsageCount++;
            transferSettings.LastUsed = DateTime.Now;
            SettingsManager.ActiveApplicationSettings.Save();
            this.NotifyChanges();
        }
    }
}
