using System;

namespace zalnomex.DbTransfer
{
    public static partial class SQLiteHelper
    {
        /// <summary>
        /// Nested so that it does not hide System.Diagnostics.Debug elsewhere; writes to the trace.
        /// </summary>
        private static class Debug
        {
            public static void DebugMessage(string format, params object[] args)
            {
                System.Diagnostics.Trace.WriteLine(args.Length == 0 ? format : string.Format(format, args));
            }

            public static void DebugException(Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }
    }
}
