using System;

namespace zalnomex.DbTransfer.Tools
{
    /// <summary>
    /// Result of an update check. A new instance is the defaulted result: no version, no error.
    /// Setting IsCheckErrorReported marks the check as failed (IsError), whatever the value says
    /// about reporting it.
    /// </summary>
    public class UpdateCheckResult
    {
        private bool _isCheckErrorReported;

        public Version OfficialVersion { get; set; }

        public DateTime ReleaseDate { get; set; }

        public bool IsNewVersionAvailable { get; set; }

        public bool IsCheckErrorReported
        {
            get { return _isCheckErrorReported; }
            set
            {
                _isCheckErrorReported = value;
                IsError = true;
            }
        }

        public bool IsError { get; private set; }
    }
}
