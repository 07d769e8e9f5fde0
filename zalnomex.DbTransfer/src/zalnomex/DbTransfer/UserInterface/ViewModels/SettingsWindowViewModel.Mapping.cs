namespace zalnomex.DbTransfer.UserInterface.ViewModels {
    using System;
    using System.Diagnostics;
    using System.IO;
    using zalnomex.DbTransfer.Shared.Mapping;
    using Telerik.Windows.Controls;

    public partial class SettingsWindowViewModel {
        /// <summary>
        /// The mapping the wizard's model stands for, with the wizard's pattern and mode (the
        /// command line carries no RawSqlMode pattern, the mapping file does). Scripts and filters
        /// are keyed by the source and the destination connector's display name, as
        /// CreateMappingModel reads them.
        /// </summary>
        private TransferMapping CreateTransferMapping(TransferMappingModel mappingModel) {
            TransferMapping transferMapping = new TransferMapping();
            transferMapping.Options = mappingModel.Options;
            transferMapping.ApplyPattern(this._pattern);
            transferMapping.ApplyPatternMode(this._patternMode);
            foreach (TableMappingModel tableModel in mappingModel.Tables) {
                TableMapping tableMapping = new TableMapping(tableModel.SourceName);
                tableMapping.IsSelected = tableModel.IncludeInTransfer;
                tableMapping.TargetName = tableModel.DestinationName ?? tableModel.SourceName;
                if (this._inConnectorDetails != null) {
                    tableMapping.SetScripts(this._inConnectorDetails.DisplayName, tableModel.SourcePreScript, tableModel.SourcePostScript, tableModel.SourceFilter);
                }
                if (this._outConnectorDetails != null) {
                    tableMapping.SetScripts(this._outConnectorDetails.DisplayName, tableModel.TargetPreScript, tableModel.TargetPostScript, tableModel.TargetFilter);
                }
                foreach (ColumnMappingModel columnModel in tableModel.Columns) {
                    ColumnMapping columnMapping = new ColumnMapping(columnModel.SourceName);
                    columnMapping.IsSelected = columnModel.Include;
                    columnMapping.TargetName = columnModel.DestinationName ?? columnModel.SourceName;
                    columnMapping.DefaultValue = columnModel.DefaultValue;
                    tableMapping.Columns.Add(columnMapping);
                }
                transferMapping.Tables.Add(tableMapping);
            }
            return transferMapping;
        }

        /// <summary>
        /// Loads the mapping file at path (LoadMapping reads _mappingPath); false when there is
        /// no such file or it cannot be read, and the reason goes to the trace.
        /// </summary>
        private Boolean TryLoadMapping(String path) {
            if (!File.Exists(path)) {
                return false;
            }
            try {
                this.LoadMapping();
                return true;
            }
            catch (Exception ex) {
                Trace.WriteLine(String.Format("The mapping file {0} could not be loaded: {1}", path, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Start runs the transfer and closes the wizard; Abort only keeps the settings in the
        /// history and leaves the wizard open.
        /// </summary>
        private void OnSettingsDialogClosed(Object sender, WindowClosedEventArgs e) {
            if (e.DialogResult == true) {
                this.Finish(true);
            }
            else {
                this.SaveTransferSettings(null);
            }
        }
    }
}
