using System;

namespace App
{
    /// <summary>
    /// Validates a user name and serial number against the record it is bound to: the name becomes
    /// the record's contact and the serial its licence code, which the record then validates.
    /// </summary>
    internal sealed class MainForm
    {
        private readonly ActivationRecord record;

        internal string UserName;

        internal string SerialNumber;

        internal DisplayMode Mode;

        internal MainForm(ActivationRecord record)
        {
            this.record = record;
        }

        internal bool RunValidation()
        {
            record.ContactName = UserName;
            record.LicenseCode = SerialNumber;
            return record.Validate();
        }
    }

    /// <summary>
    /// Passed to ActivationRecord.OnStateChanged by its polling loop.
    /// </summary>
    internal sealed class ErrorEventArgs : EventArgs
    {
        internal DateTime StartedAt;

        internal DateTime CompletedAt;

        internal Exception Error;

        internal SwitchState Origin;
    }

    internal sealed class OperationCompletedEventArgs : EventArgs
    {
    }

    internal sealed class TimerQueueTimer
    {
    }

    internal sealed class LicenseChangeNotifier
    {
    }

    /// <summary>
    /// ActivationRecord.UsageCounter: the count of items in use, kept for the life of the record.
    /// </summary>
    internal sealed class LicenseConsumer
    {
        internal int Count;
    }
}
