namespace zalnomex.Wpf.Components.Mvvm
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Base of the view models: property change notification, validation through OnValidating
    /// (read by bindings through IDataErrorInfo) and keyed notifications to the view. Names no
    /// WPF type, so view models can be used without WPF.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDataErrorInfo
    {
        private readonly List<KeyValuePair<string, string>> _validationErrors = new List<KeyValuePair<string, string>>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised by Notify and CloseView; the view acts on the key ("Close", "TransferCompleted"...).
        /// </summary>
        public event EventHandler<ViewNotificationEventArgs> ViewNotification;

        /// <summary>
        /// True when OnValidating reports an error.
        /// </summary>
        public bool HasValidationErrors
        {
            get { return Validate().Any(); }
        }

        public string Error
        {
            get { return string.Join(Environment.NewLine, Validate().Select(e => e.Value)); }
        }

        public string this[string columnName]
        {
            get
            {
                var messages = Validate().Where(e => e.Key == columnName).Select(e => e.Value).ToArray();
                return messages.Length == 0 ? null : string.Join(Environment.NewLine, messages);
            }
        }

        public virtual void Initialize()
        {
        }

        public void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Tells the view that every property may have changed.
        /// </summary>
        public void NotifyChanges()
        {
            OnPropertyChanged(string.Empty);
        }

        public void Notify(string key, object parameter = null)
        {
            var handler = ViewNotification;
            if (handler != null)
                handler(this, new ViewNotificationEventArgs(key, parameter));
        }

        /// <summary>
        /// Asks the view to close; the parameter says how (e.g. "DialogResult").
        /// </summary>
        public void CloseView(object parameter)
        {
            Notify("Close", parameter);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Override to report errors with AddValidationError.
        /// </summary>
        protected virtual void OnValidating()
        {
        }

        protected void AddValidationError(string propertyName, string message)
        {
            _validationErrors.Add(new KeyValuePair<string, string>(propertyName, message));
        }

        private List<KeyValuePair<string, string>> Validate()
        {
            _validationErrors.Clear();
            OnValidating();
            return _validationErrors.ToList();
        }
    }
}
