using System;
using System.Collections.Generic;

namespace zalnomex.DbTransfer.Shared.Settings
{
    public static class TransferSettingsManager
    {
        /// <summary>
        /// The transfer history of the given settings, newest entries last. Entries added to it
        /// are written by the next Save of those settings.
        /// </summary>
        public static ICollection<TransferSettings> GetDefaultSettings(ApplicationSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException("settings");

            return settings.TransferHistory;
        }
    }
}
