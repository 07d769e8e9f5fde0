/*
 * Carries a process and the exception raised for it to event handlers, with a Handled flag that
 * handlers may clear; the process and exception can only be read through the public properties.
 */
using System;

namespace App
{
    using System.Diagnostics;

    internal sealed class ProcessErrorEventArgs : EventArgs
    {
        internal Process Process;

        internal System.Exception Error;

        internal bool IsHandled;

        internal ProcessErrorEventArgs(Process process, System.Exception error)
        {
            // Handled starts as true, so an error counts as handled unless some handler sets it to
            // false.
            this.IsHandled = true;
            this.Process = process;
            this.Error = error;
        }

        public Process RunningProcess
        {
            get
            {
                return this.Process;
            }
        }

        public System.Exception Exception
        {
            get
            {
                return this.Error;
            }
        }

        public bool Handled
        {
            get
            {
                return this.IsHandled;
            }

            set
            {
                this.IsHandled = value;
            }
        }
    }
}
