namespace zalnomex.DbTransfer.Shared.Mapping
{
    /// <summary>How TransferMapping's pattern selects the tables that transfer.</summary>
    public enum PatternMode
    {
        /// <summary>No pattern: every table the mapping selects transfers.</summary>
        None,
        /// <summary>Wildcard pattern (* any text, ? one character, whole name, any case): only matching tables transfer.</summary>
        Include,
        /// <summary>Wildcard pattern as for Include: matching tables do not transfer.</summary>
        Exclude,
        /// <summary>The pattern is a regular expression used as written (any case): only tables it matches transfer.</summary>
        RawSqlMode
    }
}
