using System;
using System.Collections.Generic;
using System.Linq;
using zalnomex.DbTransfer.Shared.Mapping;

namespace zalnomex.DbTransfer.Shared.Settings
{
    /// <summary>
    /// One entry of the transfer history that the settings wizard saves and loads again: the
    /// connectors (by display name), their parameter values and the options of the transfer.
    /// </summary>
    public class TransferSettings
    {
        public TransferSettings()
        {
            InParameterValues = new List<DataConnectorParameterValue>();
            OutParameterValues = new List<DataConnectorParameterValue>();
        }

        public string Name { get; set; }

        public bool IsNameGenerated { get; set; }

        public int UsageCount { get; set; }

        public DateTime LastUsed { get; set; }

        public string InDataConnector { get; set; }

        public string OutDataConnector { get; set; }

        public string InConnectionName { get; set; }

        public string OutConnectionName { get; set; }

        public List<DataConnectorParameterValue> InParameterValues { get; set; }

        public List<DataConnectorParameterValue> OutParameterValues { get; set; }

        public bool AutoClose { get; set; }

        public string LogFile { get; set; }

        public string MappingFile { get; set; }

        public string Pattern { get; set; }

        public PatternMode PatternMode { get; set; }

        /// <summary>
        /// True when other holds the same configuration: the same connectors, connections and
        /// parameter values (by name, value and order) and the same options; a missing
        /// text equals an empty one. The bookkeeping
        /// members (Name, IsNameGenerated, UsageCount, LastUsed) are not compared, so a match
        /// stands for the entry that a new save only refreshes.
        /// </summary>
        public bool Matches(TransferSettings other)
        {
            if (other == null)
                return false;

            return Same(InDataConnector, other.InDataConnector)
                && Same(OutDataConnector, other.OutDataConnector)
                && Same(InConnectionName, other.InConnectionName)
                && Same(OutConnectionName, other.OutConnectionName)
                && SameValues(InParameterValues, other.InParameterValues)
                && SameValues(OutParameterValues, other.OutParameterValues)
                && AutoClose == other.AutoClose
                && Same(LogFile, other.LogFile)
                && Same(MappingFile, other.MappingFile)
                && Same(Pattern, other.Pattern)
                && PatternMode == other.PatternMode;
        }

        // A null text and an empty one count as the same.
        private static bool Same(string left, string right)
        {
            return (left ?? "") == (right ?? "");
        }

        private static bool SameValues(List<DataConnectorParameterValue> left, List<DataConnectorParameterValue> right)
        {
            left = left ?? new List<DataConnectorParameterValue>();
            right = right ?? new List<DataConnectorParameterValue>();
            return left.Count == right.Count
                && left.Zip(right, (l, r) => Same(l.Name, r.Name) && Same(l.Value, r.Value)).All(same => same);
        }
    }
}
