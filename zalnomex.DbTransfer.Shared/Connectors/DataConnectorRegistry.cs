using System;
using System.Collections.Generic;
using System.Linq;
using zalnomex.DbTransfer.Shared.Localization;

namespace zalnomex.DbTransfer.Shared.Connectors
{
    /// <summary>The connectors the application knows, in the order they were registered.</summary>
    public sealed class DataConnectorRegistry
    {
        private static readonly DataConnectorRegistry _instance = new DataConnectorRegistry();
        private readonly List<DataConnectorDetails> _connectors = new List<DataConnectorDetails>();

        private DataConnectorRegistry()
        {
        }

        public static DataConnectorRegistry Instance
        {
            get { return _instance; }
        }

        public IEnumerable<DataConnectorDetails> Connectors
        {
            get
            {
                lock (_connectors)
                    return _connectors.ToList();
            }
        }

        /// <summary>
        /// Adds a connector class (a non-abstract DataConnector with a public parameterless
        /// constructor). A class registered before is left as it is.
        /// </summary>
        public void RegisterConnector(Type connectorType, DefaultAssemblyLocalizer localizer)
        {
            if (connectorType == null)
                throw new ArgumentNullException("connectorType");
            if (!typeof(DataConnector).IsAssignableFrom(connectorType) || connectorType.IsAbstract)
                throw new ArgumentException(connectorType.FullName + " is not a data connector class.", "connectorType");

            lock (_connectors)
            {
                if (_connectors.Any(c => c.ConnectorType == connectorType))
                    return;
                _connectors.Add(new DataConnectorDetails(connectorType, localizer));
            }
        }

        /// <summary>The registered details of a connector class, or null.</summary>
        public DataConnectorDetails GetDetails(Type connectorType)
        {
            lock (_connectors)
                return _connectors.FirstOrDefault(c => c.ConnectorType == connectorType);
        }
    }
}
