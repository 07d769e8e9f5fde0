using System;
using System.Diagnostics;
using System.Linq;

namespace zalnomex.DbTransfer.Shared.UserInterface
{
    /// <summary>
    /// Reports exceptions raised inside a type T to the trace listeners, with the values that were
    /// in play. The caller decides whether to rethrow.
    /// </summary>
    public static class TypeReporter<T>
    {
        public static void ReportUnhandledException(Exception exception, params object[] context)
        {
            string values = string.Join(", ", (context ?? new object[0]).Select(v => v == null ? "null" : v.ToString()));
            Trace.TraceError("Unhandled exception in {0}: {1}{2}Context: {3}", typeof(T).FullName, exception, Environment.NewLine, values);
        }
    }
}
