using System;
using System.Diagnostics;
using System.Text;

namespace App
{
    /// <summary>
    /// Called from catch blocks that rethrow. Each call writes the exception and the values passed
    /// to Trace; the first call for an exception also raises ExceptionThrown, which ExceptionHelper
    /// handles. Nothing here throws, so the exception being handled is the one that travels on.
    /// </summary>
    internal static class ExceptionLogger
    {
        /// <summary>
        /// Internal because its delegate type ExceptionThrownEventHandler is internal.
        /// </summary>
        internal static event ExceptionThrownEventHandler ExceptionThrown;

        [ThreadStatic]
        private static Exception lastRaised;

        [ThreadStatic]
        private static bool raising;

        internal static void Log(Exception e, params object[] values)
        {
            Write(e, values);
        }

        internal static void LogWithArgs(Exception e, object source, params object[] values)
        {
            object[] all = new object[(values == null ? 0 : values.Length) + 1];
            all[0] = source;
            if (values != null)
            {
                values.CopyTo(all, 1);
            }
            Write(e, all);
        }

        internal static void Report(Exception e, params object[] values)
        {
            Write(e, values);
        }

        internal static void ReportException(Exception e, object source)
        {
            Write(e, source);
        }

        internal static void ReportExceptionWithValue(Exception e, object source, object value)
        {
            Write(e, source, value);
        }

        internal static void ReportExceptionWithTwoValues(Exception e, object source, object value1, object value2)
        {
            Write(e, source, value1, value2);
        }

        internal static void ReportExceptionWithThreeValues(Exception e, object source, object value1, object value2, object value3)
        {
            Write(e, source, value1, value2, value3);
        }

        internal static void ReportWith2(Exception e, object value1, object value2)
        {
            Write(e, value1, value2);
        }

        internal static void ReportWith3(Exception e, object value1, object value2, object value3)
        {
            Write(e, value1, value2, value3);
        }

        internal static void ReportWith5(Exception e, object value1, object value2, object value3, object value4, object value5)
        {
            Write(e, value1, value2, value3, value4, value5);
        }

        internal static void ReportWith6(Exception e, object value1, object value2, object value3, object value4, object value5, object value6)
        {
            Write(e, value1, value2, value3, value4, value5, value6);
        }

        internal static void Handle(Exception e, params object[] values)
        {
            Write(e, values);
        }

        internal static void HandleStatic(Exception e)
        {
            Write(e);
        }

        private static void Write(Exception e, params object[] values)
        {
            try
            {
                StringBuilder text = new StringBuilder();
                text.Append(e == null ? "null" : e.GetType().FullName + ": " + e.Message);
                if (values != null)
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        text.Append(i == 0 ? " | " : ", ");
                        text.Append(values[i] == null ? "null" : values[i].ToString());
                    }
                }
                Trace.WriteLine(text.ToString(), "Exception");
            }
            catch
            {
            }
            // The rethrown exception passes through every enclosing catch; only the first one
            // raises the event, and a handler that fails (and is logged) does not raise it again.
            ExceptionThrownEventHandler handler = ExceptionThrown;
            if (handler == null || e == null || raising || ReferenceEquals(e, lastRaised))
            {
                return;
            }
            lastRaised = e;
            raising = true;
            try
            {
                ExceptionThrownEventArgs args = new ExceptionThrownEventArgs();
                args.ExceptionValue = e;
                handler(null, args);
            }
            catch
            {
            }
            finally
            {
                raising = false;
            }
        }
    }
}
