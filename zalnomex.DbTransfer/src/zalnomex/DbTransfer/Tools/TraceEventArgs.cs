/*
 * Carries one string of trace text, fixed at construction, to event handlers.
 */
using System;

namespace zalnomex.DbTransfer.Tools
{
    public class TraceEventArgs : EventArgs
    {
        public TraceEventArgs(string content)
        {
            Content = content;
        }

        public string Content { get; }
    }
}
