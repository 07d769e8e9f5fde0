using System;
using System.IO;
using System.Reflection;

namespace zalnomex.DbTransfer.Tools
{
    /// <summary>
    /// Wrapper for information about a build of an assembly
    /// </summary>
    public class AssemblyBuildInfo
    {
        /// <summary>
        /// Holds the build name of the assembly
        /// </summary>
        private readonly string _buildName;

        #region private ctor

        /// <summary>
        /// Creates a new AssemblyBuildInfomation object from the specified arguments
        /// </summary>
        /// <param name="buildName">build name of an assembly</param>
        /// <param name="version">build version of an assembly</param>
        /// <param name="buildDate">build date of an assembly</param>
        private AssemblyBuildInfo(string buildName, Version version,
                DateTime buildDate)
        {
            _buildName = buildName;
            BuildVersion = version;
            BuildDate = buildDate;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets the build name of an assemebly build.
        /// </summary>
        /// <returns>Build name</returns>
        public string BuildName
        {
            get
            {
                return _buildName;
            }
        }

        /// <summary>
        /// Gets the build version of an assemebly build.
        /// </summary>
        /// <returns>Version</returns>
        public Version BuildVersion { get; }

        /// <summary>
        /// Gets the build date of an assemebly build.
        /// </summary>
        /// <returns>Build date</returns>
        public DateTime BuildDate { get; }

        #endregion

        #region public factory methods

        /// <summary>
        /// Creates a new instance of the AssemblyBuildInformation class 
        /// for the specified assembly
        /// </summary>
        /// <param name="assembly">Assembly to aquire build information 
        /// for</param>
        /// <returns>a new AssemblyBuildInformation instance</returns>
        public static AssemblyBuildInfo GetBuildInfo(Assembly assembly)
        {
            // Name and Version come from the assembly's metadata, so this is the AssemblyVersion
            // rather than the file version.
            AssemblyName assemblyName = assembly.GetName();
            return new AssemblyBuildInfo(assemblyName.Name, assemblyName.Version,
                GetLinkDate(assembly));
        }

        /// <summary>
        /// Creates a new instance of the AssemblyBuildInformation class 
        /// for the assembly denoted by the specified type
        /// </summary>
        /// <param name="type">A type in the assembly 
        /// to get build infos for.</param>
        /// <returns>a new AssemblyBuildInformation instance</returns>
        public static AssemblyBuildInfo GetBuildInfo(Type type)
        {
            return GetBuildInfo(type.Assembly);
        }

        #endregion

        /// <summary>
        /// Returns a string that describes the assembly build information
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // F formats the date with the current culture's full date and long time pattern.
            return string.Format("{0}, Version={1}, Build Date={2:F}", BuildName,
                                 BuildVersion, BuildDate);
        }

        /// <summary>
        /// Gets the real time stamp a file was created.
        /// </summary>
        /// <param name="assembly">File to get link data from</param>
        /// <returns>Link Date in local time</returns>
        private static DateTime GetLinkDate(Assembly assembly)
        {
            const int c_PeHeaderOffset = 60;
            // The linker timestamp sits 8 bytes after the PE signature: 4 bytes of signature, 2 of
            // machine type and 2 of section count.
            const int c_LinkerTimestampOffset = 8;

            // Only the first 2048 bytes are read, so the PE header must lie within them. A header
            // offset above 2036 makes BitConverter.ToInt32 throw, since 2036 + 8 + 4 = 2048.
            byte[] b = new byte[2048];
            string filePath = assembly.Location;
            using (FileStream file = File.Open(filePath, FileMode.Open, FileAccess.Read))
                file.Read(b, 0, b.Length);
            // The DOS header stores the file offset of the PE signature at byte 60 (0x3C).
            int secondHeaderOffset = BitConverter.ToInt32(b, c_PeHeaderOffset);
            int linkTimestamp = BitConverter.ToInt32(b,
                secondHeaderOffset + c_LinkerTimestampOffset);
            // The timestamp counts seconds since the Unix epoch in UTC; a value of 86400 lands
            // exactly one day after it.
            DateTime linkDate = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(linkTimestamp);
            // Shift the UTC value into local time using the zone's offset for that instant, for
            // example one hour later in UTC+1.
            linkDate = linkDate + TimeZone.CurrentTimeZone.GetUtcOffset(linkDate);
            return linkDate;

        }
    }
}
