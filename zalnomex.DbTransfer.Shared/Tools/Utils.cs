namespace zalnomex.DbTransfer.Shared.Tools
{
    public static class Utils
    {
        /// <summary>
        /// Appends value to a list kept as one string of values joined by separator. An empty or
        /// missing list becomes value alone.
        /// </summary>
        public static string AppendToKeyValue(string keyValue, string separator, string value)
        {
            if (string.IsNullOrEmpty(keyValue))
                return value;

            return keyValue + separator + value;
        }
    }
}
