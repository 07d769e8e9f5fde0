using System;
using System.Diagnostics;

namespace zalnomex.DbTransfer
{
    /// <summary>
    /// The remote desktop session the process runs in, or null (Current) when it runs on the
    /// machine's own console. Errors written here go to the trace, so a log file keeps them.
    /// </summary>
    public class TerminalServerSession
    {
        private static readonly TerminalServerSession _current = CreateCurrent();

        private TerminalServerSession(string name)
        {
            Name = name;
        }

        public static TerminalServerSession Current
        {
            get { return _current; }
        }

        public string Name { get; }

        public void WriteError(string message)
        {
            Trace.TraceError("[{0}] {1}", Name, message);
        }

        private static TerminalServerSession CreateCurrent()
        {
            var name = Environment.GetEnvironmentVariable("SESSIONNAME");
            return name != null && name.StartsWith("RDP-", StringComparison.OrdinalIgnoreCase) ? new TerminalServerSession(name) : null;
        }
    }
}
