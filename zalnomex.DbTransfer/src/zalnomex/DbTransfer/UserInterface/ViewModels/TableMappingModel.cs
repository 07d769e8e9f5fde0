/*
 * View model for one table in a database transfer: it holds the source and destination names, the
 * select, insert and update statements, per-table options, and a collection of column mappings.
 * Most setters raise PropertyChanged for themselves and for HasChanges and set a private dirty
 * flag. HasChanges combines that flag with each column's own flag. AddColumn links a column to
 * this table, so a column added straight to Columns gets no change forwarding. ResetHasChanges
 * clears the flag here and on every column.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using JetBrains.Annotations;
using zalnomex.DbTransfer.Shared;

namespace zalnomex.DbTransfer.UserInterface.ViewModels {
    public class TableMappingModel : INotifyPropertyChanged {
        /// <summary>
        /// Starts empty; AddColumn removes each added column's destination name from it, and it is
        /// exposed only read-only through AvailableDestinationNames.
        /// </summary>
        private readonly List<String> _availableDestinationNames;
        private readonly ObservableCollection<ColumnMappingModel> _columns;
        private String _destinationInsertStatement;
        private String _destinationName;
        private String _destinationSelectStatement;
        private String _destinationUpdateStatement;
        /// <summary>
        /// Tracks table-level edits only; column edits are read from the columns themselves by
        /// HasChanges.
        /// </summary>
        private Boolean _hasChanges;
        private String _sourceInsertStatement;
        private String _sourceName;
        private String _sourceSelectStatement;
        private String _sourceUpdateStatement;
        /// <summary>
        /// Defaults to true, so a new table takes part in the transfer until it is switched off.
        /// </summary>
        private Boolean _includeInTransfer = true;
        public TableMappingModel() {
            _columns = new ObservableCollection<ColumnMappingModel>();
            // Adding, removing or replacing a column raises a HasChanges notification without
            // setting _hasChanges, so the reported value changes only if some column reports
            // changes.
            Columns.CollectionChanged += delegate { OnPropertyChanged("HasChanges"); };
            _availableDestinationNames = new List<String>();
        }

        public ReadOnlyCollection<String> AvailableDestinationNames {
            // The wrapper reflects later removals from the list but lets callers not modify it.
            get { return _availableDestinationNames.AsReadOnly(); }
        }

        public ObservableCollection<ColumnMappingModel> Columns {
            get { return _columns; }
        }

        public String DestinationInsertStatement {
            get { return _destinationInsertStatement; }
            set {
                // String equality compares content, so assigning the same text raises nothing and
                // leaves the dirty flag untouched.
                if (value == _destinationInsertStatement)
                    return;
                {
                    _destinationInsertStatement = value;
                    OnPropertyChanged("DestinationInsertStatement");
                    _hasChanges = true;
                    OnPropertyChanged("HasChanges");
                }
            }
        }

        public String DestinationName {
            get { return _destinationName; }
            set {
                if (value == _destinationName)
                    return;
                {
                    _destinationName = value;
                    OnPropertyChanged("DestinationName");
                    _hasChanges = true;
                    OnPropertyChanged("HasChanges");
                }
            }
        }

        public String DestinationSelectStatement {
            get { return _destinationSelectStatement; }
            set {
                if (value == _destinationSelectStatement)
                    return;
                {
                    _destinationSelectStatement = value;
                    OnPropertyChanged("DestinationSelectStatement");
                    _hasChanges = true;
                    OnPropertyChanged("HasChanges");
                }
            }
        }

        public String DestinationUpdateStatement {
            get { return _destinationUpdateStatement; }
            set {
                if (value == _destinationUpdateStatement)
                    return;
                {
                    _destinationUpdateStatement = value;
                    OnPropertyChanged("DestinationUpdateStatement");
                    _hasChanges = true;
                    OnPropertyChanged("HasChanges");
                }
            }
        }

        public Boolean HasChanges {
            // Computed on every read: with no table-level edit but one column whose HasChanges is
            // true, this returns true.
            get { return _hasChanges || Columns.Any(e => e.HasChanges); }
        }

        /// <summary>
        /// Tri-state for a checkbox: 5 of 5 columns included gives true, 3 of 5 gives null, 0 of 5
        /// gives false; with no columns, 0 equals 0 and it returns true.
        /// </summary>
        public Boolean? Include {
            get {
                var count = Columns.Count(e => e.Include);

                if (count == Columns.Count)
                    return true;
                if (count > 0)
                    return null;
                return false;
            }
            set {
                foreach (var column in Columns)
                    column.Include = value == true;

                OnPropertyChanged("Include");
                _hasChanges = true;
                OnPropertyChanged("HasChanges");
            }
        }

        public String SourceInsertStatement {
            get { return _sourceInsertStatement; }
            set {
                if (value == _sourceInsertStatement)
                    return;
                {
                    _sourceInsertStatement = value;
                    OnPropertyChanged("SourceInsertStatement");
                    _hasChanges = true;
                    OnPropertyChanged("HasChanges");
                }
            }
        }

        public String SourceName {
            get { return _sourceName; }
            set {
                // Unlike the other setters, this raises no notification and leaves the dirty flag
                // alone, so HasChanges does not reflect a new source name.
                _sourceName = value;
            }
        }

        public String SourceSelectStatement {
            get { return _sourceSelectStatement; }
            set {
                if (value == _sourceSelectStatement)
                    return;
                {
                    _sourceSelectStatement = value;
                    OnPropertyChanged("SourceSelectStatement");
                    _hasChanges = true;
                    OnPropertyChanged("HasChanges");
                }
            }
        }

        public String SourceUpdateStatement {
            get { return _sourceUpdateStatement; }
            set {
                if (value == _sourceUpdateStatement)
                    return;
                {
                    _sourceUpdateStatement = value;
                    OnPropertyChanged("SourceUpdateStatement");
                    _hasChanges = true;
                    OnPropertyChanged("HasChanges");
                }
            }
        }

        public Boolean IncludeInTransfer {
            get { return _includeInTransfer; }
            set {
                if (value == _includeInTransfer)
                    return;
                _includeInTransfer = value;
                OnPropertyChanged("IncludeInTransfer");
                _hasChanges = true;
                OnPropertyChanged("HasChanges");
            }
        }

        /// <summary>
        /// Scripts and row filter of the table, on the source and on the target side.
        /// </summary>
        public String SourcePreScript { get; set; }

        /// <summary>
        /// These auto-properties raise no PropertyChanged and do not set _hasChanges, so editing
        /// them does not change HasChanges.
        /// </summary>
        public String SourcePostScript { get; set; }

        public String SourceFilter { get; set; }

        public String TargetPreScript { get; set; }

        public String TargetPostScript { get; set; }

        public String TargetFilter { get; set; }

        public String SourceOrderBy { get; set; }

        public Int32? RowLimit { get; set; }

        public Boolean SecondaryEncryption { get; set; }

        public Boolean TruncateBeforeTransfer { get; set; }

        public Boolean FormatFullRowBeforeHashing { get; set; }

        public void AddColumn(ColumnMappingModel model) {
            _columns.Add(model);

            // Forwards a column's Include change as the table's Include so the tri-state value
            // refreshes, and re-raises HasChanges for any column property change. The anonymous
            // handler cannot be unsubscribed later.
            model.PropertyChanged += delegate(object sender, PropertyChangedEventArgs args) {
                if (args.PropertyName == "Include")
                    OnPropertyChanged("Include");
                OnPropertyChanged("HasChanges");
            };
            // List.Remove does nothing if the name is absent and removes only its first
            // occurrence.
            _availableDestinationNames.Remove(model.DestinationName);
            model.ParentModel = this;
        }

        public void ResetHasChanges() {
            foreach (var e in Columns)
                e.ResetHasChanges();
            // No PropertyChanged is raised here, so bound views keep showing the old HasChanges
            // until another notification arrives.
            _hasChanges = false;
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(String propertyName) {
            // Copying the delegate to a local keeps a handler that unsubscribes between the null
            // check and the call from causing a null invocation.
            var handler = PropertyChanged;

            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
