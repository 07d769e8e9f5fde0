namespace zalnomex.DbTransfer.Shared.Model
{
    // In the Model namespace because TransferTableDumper, its caller, imports only that one.
    public static class StringExtensions
    {
        /// <summary>
        /// The text unchanged when it has at most maxLength characters; otherwise cut so that,
        /// with "..." appended, it is maxLength characters long.
        /// </summary>
        public static string Elipsi(this string text, int maxLength)
        {
            if (text == null || text.Length <= maxLength)
                return text;
            if (maxLength <= 3)
                return text.Substring(0, maxLength);
            return text.Substring(0, maxLength - 3) + "...";
        }
    }
}
