using System.ComponentModel;

namespace Expression.Blend.SampleData.SampleDataSource
{
    /// <summary>
    /// Connector item class.
    /// </summary>
    public class ConnectorsItem : INotifyPropertyChanged
    {
        #region Variables

        /// <summary>
        /// Defines the _ConnectorTitle.
        /// </summary>
        private string _ConnectorTitle = string.Empty;

        /// <summary>
        /// Defines the _ConnectorDescription.
        /// </summary>
        private string _ConnectorDescription = string.Empty;

        /// <summary>
        /// Defines the _ConnectorIcon.
        /// </summary>
        private string _ConnectorIcon = string.Empty;

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">The name of the changed property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, and raising it would throw.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets ConnectorTitle.
        /// </summary>
        public string ConnectorTitle
        {
            get
            {
                return this._ConnectorTitle;
            }

            set
            {
                // Strings compare by value, so assigning an equal string raises no notice. Null
                // counts as different from the initial empty string and does raise one.
                if (this._ConnectorTitle != value)
                {
                    this._ConnectorTitle = value;
                    // The name must match the property exactly, or bindings on ConnectorTitle will
                    // not refresh.
                    this.OnPropertyChanged("ConnectorTitle");
                }
            }
        }

        /// <summary>
        /// Gets or sets ConnectorDescription.
        /// </summary>
        public string ConnectorDescription
        {
            get
            {
                return this._ConnectorDescription;
            }

            set
            {
                if (this._ConnectorDescription != value)
                {
                    this._ConnectorDescription = value;
                    // The name must match ConnectorDescription exactly for bindings to refresh.
                    this.OnPropertyChanged("ConnectorDescription");
                }
            }
        }

        /// <summary>
        /// Gets or sets ConnectorIcon.
        /// </summary>
        public string ConnectorIcon
        {
            get
            {
                return this._ConnectorIcon;
            }

            set
            {
                if (this._ConnectorIcon != value)
                {
                    this._ConnectorIcon = value;
                    // The name must match ConnectorIcon exactly for bindings to refresh.
                    this.OnPropertyChanged("ConnectorIcon");
                }
            }
        }

        #endregion
    }// ConnectorsItem.
}// namespace.
