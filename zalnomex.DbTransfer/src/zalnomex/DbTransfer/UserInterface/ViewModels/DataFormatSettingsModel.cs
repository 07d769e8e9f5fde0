using System;
using System.ComponentModel;

namespace zalnomex.DbTransfer.UserInterface.ViewModels {
    /// <summary>
    /// The data format settings of a mapping. It holds no setting yet, so it never has changes and
    /// raises no PropertyChanged.
    /// </summary>
    public class DataFormatSettingsModel : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        public Boolean HasChanges {
            get { return false; }
        }

        public DataFormatSettingsModel Clone() {
            return new DataFormatSettingsModel();
        }

        public void ResetHasChanges() {
        }
    }
}
