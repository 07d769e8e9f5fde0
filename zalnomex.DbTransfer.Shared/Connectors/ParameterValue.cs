/*
 * Lets an editor show and change one connector parameter: Value gets and sets the connector's
 * property by reflection, and ValidationErrors runs the connector's Validate for the given usage
 * and keeps the errors whose PropertyName equals the parameter's name. Setting Value raises change
 * notices for Value and then ValidationErrors, so a bound view re-reads the errors after every
 * edit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace zalnomex.DbTransfer.Shared.Connectors
{
    /// <summary>
    /// One parameter of one connector instance, for editing: Value reads and writes the
    /// connector's property, and ValidationErrors are the connector's current errors for it.
    /// </summary>
    public class ParameterValue : INotifyPropertyChanged
    {
        private readonly DataConnector _connector;
        private readonly DataConnectorUsage _usage;
        private bool _isVisible = true;

        public ParameterValue(DataConnector connector, DataConnectorUsage usage, DataConnectorParameterDetails details)
        {
            _connector = connector;
            _usage = usage;
            Details = details;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DataConnectorParameterDetails Details { get; }

        public string Name
        {
            get { return Details.Name; }
        }

        public string DisplayName
        {
            get { return Details.Name; }
        }

        public DataConnectorParameterType Type
        {
            get { return Details.Attribute.Type; }
        }

        /// <summary>The property's type (for an Enum parameter, the enum type).</summary>
        public Type ComplexValueType
        {
            get { return Details.Property.PropertyType; }
        }

        public object Value
        {
            // Read on every get, so a change the connector makes to the property itself shows here
            // on the next read, though no notice is raised for it.
            get { return Details.Property.GetValue(_connector, null); }
            set
            {
                // If the value cannot be assigned to the property's type, SetValue throws and
                // neither notice is raised.
                Details.Property.SetValue(_connector, value, null);
                OnPropertyChanged("Value");
                OnPropertyChanged("ValidationErrors");
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public IEnumerable<ValidationError> ValidationErrors
        {
            // Validates the whole connector on each read; ToList fixes the result so a view that
            // enumerates it twice does not validate twice.
            get { return _connector.Validate(_usage).Errors.Where(e => e.PropertyName == Name).ToList(); }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
