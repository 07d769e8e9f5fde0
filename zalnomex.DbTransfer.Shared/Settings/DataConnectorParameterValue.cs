namespace zalnomex.DbTransfer.Shared.Settings
{
    /// <summary>
    /// One stored connector parameter: its name and its value as text.
    /// </summary>
    public class DataConnectorParameterValue
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
