using System;

namespace zalnomex.DbTransfer.Shared.Tools
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }

    public static class VersionExtensions
    {
        /// <summary>
        /// True when version is higher than other; any version is newer than null.
        /// </summary>
        public static bool IsNewerThan(this Version version, Version other)
        {
            return version.CompareTo(other) > 0;
        }
    }
}
