/*
 * Holds one column's mapping for the wizard's mapping step and reports changes to bindings. Only
 * the Include and DestinationName setters set the changed flag, each raising its own notification
 * and then HasChanges; ResetHasChanges clears the flag after a mapping is built or loaded, so only
 * later edits count.
 */
using System;
using System.ComponentModel;

namespace zalnomex.DbTransfer.UserInterface.ViewModels {
    /// <summary>
    /// One column of a table mapping. Include and DestinationName are the user's choices and mark
    /// the column changed; the other members are plain values.
    /// </summary>
    public class ColumnMappingModel : INotifyPropertyChanged {
        private String _destinationName;
        private Boolean _hasChanges;
        /// <summary>
        /// Columns start included, so setting Include to true on a new model changes nothing and
        /// leaves HasChanges false.
        /// </summary>
        private Boolean _include = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public Object ColumnMappingType { get; set; }

        public Object ConstantValue { get; set; }

        /// <summary>
        /// The value written where the source value is null.
        /// </summary>
        public String DefaultValue { get; set; }

        public String DestinationName {
            get { return _destinationName; }
            set {
                // Assigning the same name again returns early, so no notification fires and the
                // column is not marked changed; going from null to a name does mark it.
                if (value == _destinationName)
                    return;
                _destinationName = value;
                OnPropertyChanged("DestinationName");
                _hasChanges = true;
                OnPropertyChanged("HasChanges");
            }
        }

        public Boolean HasChanges {
            get { return _hasChanges; }
        }

        public Boolean Include {
            get { return _include; }
            set {
                if (value == _include)
                    return;
                _include = value;
                OnPropertyChanged("Include");
                _hasChanges = true;
                OnPropertyChanged("HasChanges");
            }
        }

        public TableMappingModel ParentModel { get; set; }

        public String SourceName { get; set; }

        public void ResetHasChanges() {
            _hasChanges = false;
        }

        protected virtual void OnPropertyChanged(String propertyName) {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
