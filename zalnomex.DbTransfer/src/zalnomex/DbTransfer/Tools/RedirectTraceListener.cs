/*
 * Forwards each trace write to subscribers of TraceWritten. It copies the handler to a local
 * before the null check, so an unsubscribe between check and call cannot null it. When there are
 * no subscribers, nothing is delivered.
 */
namespace zalnomex.DbTransfer.Tools
{
    using System;
    using System.Diagnostics;
    
    public class RedirectTraceListener : TraceListener
    {
        public RedirectTraceListener()
        {
        }

        public event EventHandler<TraceEventArgs> TraceWritten;

        public override void Write(string message)
        {
            EventHandler<TraceEventArgs> handler = this.TraceWritten;
            if (handler != null)
            {
                handler(this, new TraceEventArgs(message));
            }
        }

        public override void WriteLine(string message)
        {
            EventHandler<TraceEventArgs> handler = this.TraceWritten;
            if (handler != null)
            {
                // Appends the platform newline so subscribers can tell line writes from plain
                // writes.
                handler(this, new TraceEventArgs(message + System.Environment.NewLine));
            }
        }
    }
}
