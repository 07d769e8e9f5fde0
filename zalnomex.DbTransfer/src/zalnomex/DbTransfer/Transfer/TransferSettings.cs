/*
 * Holds the settings for one transfer: the details, string arguments and connector object for the
 * source (In) and the destination (Out), plus a mapping with a pattern and a pattern mode. Pattern
 * and mode are stored here and pushed into the current mapping whenever either one or the mapping
 * changes. So they can be set in any order and the mapping still ends up with both.
 */
using System.Collections.Generic;
using zalnomex.DbTransfer.Shared.Connectors;
using zalnomex.DbTransfer.Shared.Mapping;

namespace zalnomex.DbTransfer.Transfer
{
    public class TransferSettings
    {
        private TransferMapping _transferMapping;
        private string _pattern;
        private PatternMode _patternMode;
        private DataConnectorDetails _inConnectorDetails;
        private Dictionary<string, string> _inConnectorArguments;
        private DataConnector _inDataConnector;
        private DataConnectorDetails _outConnectorDetails;
        private Dictionary<string, string> _outConnectorArguments;
        private DataConnector _outDataConnector;

        /// <summary>
        /// Argument dictionaries start empty rather than null. Because this goes through the
        /// Mapping setter, the new mapping straight away gets the default pattern and mode.
        /// </summary>
        public TransferSettings()
        {
            InConnectorArguments = new Dictionary<string, string>();
            OutConnectorArguments = new Dictionary<string, string>();
            Mapping = new TransferMapping();
        }

        // --------------------------
        // IN DB
        // --------------------------
        public DataConnectorDetails InConnectorDetails
        {
            get { return _inConnectorDetails; }
            set { _inConnectorDetails = value; }
        }

        public Dictionary<string, string> InConnectorArguments
        {
            get { return _inConnectorArguments; }
            set { _inConnectorArguments = value; }
        }

        public DataConnector InConnector
        {
            get { return _inDataConnector; }
            set { _inDataConnector = value; }
        }

        // --------------------------
        // OUT DB
        // --------------------------
        public DataConnectorDetails OutConnectorDetails
        {
            get { return _outConnectorDetails; }
            set { _outConnectorDetails = value; }
        }

        public Dictionary<string, string> OutConnectorArguments
        {
            get { return _outConnectorArguments; }
            set { _outConnectorArguments = value; }
        }

        public DataConnector OutConnector
        {
            get { return _outDataConnector; }
            set { _outDataConnector = value; }
        }

        // --------------------------
        // MAPPING
        // --------------------------

        public TransferMapping Mapping
        {
            get { return _transferMapping; }
            // Replacing the mapping copies the stored pattern and mode into it, so a Pattern set
            // before Mapping is not lost. A null mapping is stored as is and simply skipped.
            set
            {
                _transferMapping = value;

                if (_transferMapping != null)
                {
                    _transferMapping.ApplyPattern(_pattern);
                    _transferMapping.ApplyPatternMode(_patternMode);
                }
            }
        }

        public string Pattern
        {
            get { return _pattern; }
            // With no mapping yet, the value only waits in the field until Mapping is assigned.
            set
            {
                _pattern = value;

                if (_transferMapping != null)
                    _transferMapping.ApplyPattern(_pattern);
            }
        }

        public PatternMode PatternMode
        {
            get { return _patternMode; }
            // Same rule as Pattern: applied now if a mapping exists, otherwise when one is set.
            set
            {
                _patternMode = value;

                if (_transferMapping != null)
                    _transferMapping.ApplyPatternMode(_patternMode);
            }
        }

        // --------------------------
        // NAMES
        // --------------------------

        public string InConnectorName
        {
            // Built on each read from the In details' reference GUID, so it follows later changes
            // to InConnectorDetails.
            get { return InConnectorDetails.Reference.Guid.ToString(); }
        }

        public string OutConnectorName
        {
            get { return OutConnectorDetails.Reference.Guid.ToString(); }
        }




    }
}
