namespace zalnomex.DbTransfer.Shared.Mapping
{
    /// <summary>How the destination writes the mapped tables.</summary>
    public class TransferMappingOptions
    {
        public TransferMappingOptions()
        {
            CreateTables = true;
            TransferData = true;
            TransferIndexes = true;
            TransferForeignKeys = true;
            TransferDefaults = true;
            TransferIdentity = true;
            UseTransaction = true;
            QuoteIdentifiers = true;
            BatchSize = 1000;
            CommandTimeout = 30;
        }

        /// <summary>Create target tables that do not exist.</summary>
        public bool CreateTables { get; set; }

        /// <summary>Drop existing target tables first (then they are created anew).</summary>
        public bool DropTables { get; set; }

        /// <summary>Delete the rows of existing target tables before writing.</summary>
        public bool DeleteData { get; set; }

        /// <summary>Write the rows (off: only the structure).</summary>
        public bool TransferData { get; set; }

        public bool TransferIndexes { get; set; }

        public bool TransferForeignKeys { get; set; }

        public bool TransferDefaults { get; set; }

        public bool TransferIdentity { get; set; }

        /// <summary>Write everything in one transaction, rolled back on an error.</summary>
        public bool UseTransaction { get; set; }

        /// <summary>Go on with the next table after a table failed.</summary>
        public bool ContinueOnError { get; set; }

        public bool QuoteIdentifiers { get; set; }

        /// <summary>Compare table and column names with case (off: ignoring case).</summary>
        public bool CaseSensitive { get; set; }

        /// <summary>Rows per insert batch.</summary>
        public int BatchSize { get; set; }

        /// <summary>Seconds per command.</summary>
        public int CommandTimeout { get; set; }
    }
}
