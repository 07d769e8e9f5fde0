using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using zalnomex.DbTransfer.Connectors.Default;
using zalnomex.DbTransfer.Shared.Localization;

namespace zalnomex.DbTransfer.Shared.Connectors
{
    /// <summary>Identifies a connector class independently of its name (Guid = the class's GUID).</summary>
    public class DataConnectorReference
    {
        public DataConnectorReference(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }

    /// <summary>
    /// A registered connector class: its names, its parameters (the properties that carry a
    /// DataConnectorParameterAttribute) and a factory for new instances.
    /// </summary>
    public class DataConnectorDetails
    {
        public DataConnectorDetails(Type connectorType, DefaultAssemblyLocalizer localizer)
        {
            ConnectorType = connectorType;
            Reference = new DataConnectorReference(connectorType.GUID);
            Parameters = ReadParameters(connectorType);
            _localizer = localizer;
        }

        private readonly DefaultAssemblyLocalizer _localizer;

        /// <summary>The class name, e.g. "MsSqlDataConnector" (what a command line names).</summary>
        public string Name
        {
            get { return ConnectorType.Name; }
        }

        /// <summary>The name shown to the user, e.g. "SQL Server".</summary>
        public string DisplayName
        {
            get
            {
                // A translation keyed by the class name wins; without one the connector's own name
                // is used. Read at each call, so translations loaded after registration count.
                string translated = _localizer == null ? null : _localizer.GetDisplayName(ConnectorType);
                return !string.IsNullOrEmpty(translated) && translated != ConnectorType.Name
                    ? translated
                    : CreateConnector().DisplayName;
            }
        }

        public string TypeName
        {
            get { return ConnectorType.FullName; }
        }

        public Type ConnectorType { get; }

        public DataConnectorReference Reference { get; }

        public IList<DataConnectorParameterDetails> Parameters { get; }

        /// <summary>A new, unconfigured instance at each call.</summary>
        public DataConnector DataConnector
        {
            get { return CreateConnector(); }
        }

        /// <summary>
        /// Sets the connector's parameters from text values keyed by parameter name. Text is
        /// converted to the property's type as ConnectorTools.ConvertValue reads it (an empty
        /// Boolean means true). An unknown name or an unreadable value throws ArgumentException.
        /// </summary>
        public void ApplyParameters(DataConnector connector, IDictionary<string, string> parameters)
        {
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                DataConnectorParameterDetails details = Parameters.FirstOrDefault(p => p.Name == parameter.Key);
                if (details == null)
                    throw new ArgumentException(string.Format("Unknown parameter {0}", parameter.Key));

                Type type = details.Property.PropertyType;
                try
                {
                    details.Property.SetValue(connector, type == typeof(bool) && string.IsNullOrEmpty(parameter.Value) ? true
                        : ConnectorTools.ConvertValue(parameter.Value, type), null);
                }
                catch (Exception ex) when (ConnectorTools.IsConversionError(ex))
                {
                    throw new ArgumentException(string.Format("Invalid value \"{0}\" for parameter {1}", parameter.Value, parameter.Key), ex);
                }
            }
        }

        internal static IList<DataConnectorParameterDetails> ReadParameters(Type connectorType)
        {
            return connectorType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => new { Property = p, Attribute = p.GetCustomAttributes(typeof(DataConnectorParameterAttribute), true).OfType<DataConnectorParameterAttribute>().FirstOrDefault() })
                .Where(p => p.Attribute != null)
                .Select(p => new DataConnectorParameterDetails(p.Property, p.Attribute))
                .OrderBy(p => p.Order)
                .ToList();
        }

        private DataConnector CreateConnector()
        {
            return (DataConnector)Activator.CreateInstance(ConnectorType);
        }
    }
}
