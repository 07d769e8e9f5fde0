using System;
using System.ComponentModel;
using System.Windows;

namespace Expression.Blend.SampleData.SampleDataSource
{
    /// <summary>
    /// Sample data source that exposes the connectors collection.
    /// </summary>
    public class SampleDataSource : INotifyPropertyChanged
    {
        #region Variables

        /// <summary>
        /// Defines the _Connectors.
        /// </summary>
        private Connectors _Connectors = new Connectors();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SampleDataSource"/> class and loads the packaged sample values.
        /// </summary>
        public SampleDataSource()
        {
            // Any failure while building the URI or loading is ignored, so the constructor never
            // throws and the instance keeps an empty Connectors collection.
            try
            {
                Uri resourceUri = new Uri(App.StringResources.ReadString(5221), (UriKind)App.BlobReader.ReadInt32(668));
                // Loading is attempted only when the packaged resource is found, so a missing
                // resource leaves the sample values unset.
                if (Application.GetResourceStream(resourceUri) != null)
                {
                    // Fills this existing instance from the resource rather than creating a new
                    // object.
                    Application.LoadComponent(this, resourceUri);
                }
            }
            catch (Exception)
            {
            }
        }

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
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets connectors collection object.
        /// </summary>
        public Connectors Connectors
        {
            get
            {
                // No setter exists, so the same collection lives as long as this object and
                // changes are reported through the collection's own notices.
                return this._Connectors;
            }
        }

        #endregion
    }// SampleDataSource.

}// namespace.
