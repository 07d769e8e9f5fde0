using System;
using App;

namespace zalnomex.DbTransfer.UserInterface
{
    /// <summary>
    /// Logging for the views' catch blocks, which rethrow after the call.
    /// </summary>
    public static class LoggingService
    {
        /// <summary>
        /// Writes the exception with the values that were at hand through ExceptionLogger.
        /// </summary>
        public static void LogException(Exception exception, params object[] context)
        {
            ExceptionLogger.Report(exception, context);
        }
    }
}
