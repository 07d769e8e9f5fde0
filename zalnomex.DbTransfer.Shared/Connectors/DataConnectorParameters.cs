using System;
using System.Reflection;

namespace zalnomex.DbTransfer.Shared.Connectors
{
    /// <summary>Where a connector parameter applies.</summary>
    [Flags]
    public enum DataConnectorUsage
    {
        Source = 1,
        Destination = 2,
        /// <summary>Given on the command line (Source/TargetConnection.Name=Value) and checked there.</summary>
        DbTransferLight = 4
    }

    /// <summary>How a parameter is edited and written on a command line.</summary>
    public enum DataConnectorParameterType
    {
        String,
        Boolean,
        Enum
    }

    /// <summary>
    /// Marks a connector property as a connection parameter, named as the property. IsRequired
    /// makes Validate(usage) report it while it is null or an empty string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DataConnectorParameterAttribute : Attribute
    {
        public DataConnectorParameterAttribute(DataConnectorUsage usage, DataConnectorParameterType type)
        {
            Usage = usage;
            Type = type;
        }

        public DataConnectorUsage Usage { get; }

        public DataConnectorParameterType Type { get; }

        public int Order { get; set; }

        public bool IsRequired { get; set; }
    }

    /// <summary>A connector property carrying a DataConnectorParameterAttribute.</summary>
    public class DataConnectorParameterDetails
    {
        public DataConnectorParameterDetails(PropertyInfo property, DataConnectorParameterAttribute attribute)
        {
            Property = property;
            Attribute = attribute;
        }

        public string Name
        {
            get { return Property.Name; }
        }

        public PropertyInfo Property { get; }

        public DataConnectorParameterAttribute Attribute { get; }

        public int Order
        {
            get { return Attribute.Order; }
        }
    }
}
