using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace zalnomex.DbTransfer.Shared.Settings
{
    /// <summary>
    /// Holds the one ApplicationSettings of the process. It is read on first use from
    /// SettingsFilePath, an XML file in the user's application-data folder; a missing file gives
    /// the defaults, and a file that cannot be read is reported to the trace and replaced by the
    /// defaults at the next Save.
    /// </summary>
    public static class SettingsManager
    {
        private static readonly object _lock = new object();
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(ApplicationSettings));
        private static ApplicationSettings _activeApplicationSettings;

        public static string SettingsFilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "zalnomex", "DbTransfer", "Settings.xml");
            }
        }

        public static ApplicationSettings ActiveApplicationSettings
        {
            get
            {
                lock (_lock)
                {
                    return _activeApplicationSettings ?? (_activeApplicationSettings = Load(SettingsFilePath));
                }
            }
        }

        private static ApplicationSettings Load(string path)
        {
            if (!File.Exists(path))
                return new ApplicationSettings();

            try
            {
                // Through a reader that keeps white space: a value of white space only (a tab as
                // the CSV delimiter) is read back as it was saved, not as empty.
                using (FileStream stream = File.OpenRead(path))
                    return (ApplicationSettings)_serializer.Deserialize(XmlReader.Create(stream));
            }
            catch (InvalidOperationException ex)
            {
                Trace.TraceError("The settings file {0} cannot be read, the defaults are used: {1}", path, ex);
                return new ApplicationSettings();
            }
        }

        internal static void Save(ApplicationSettings settings)
        {
            string path = SettingsFilePath;
            lock (_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (FileStream stream = File.Create(path))
                    _serializer.Serialize(stream, settings);
            }
        }
    }
}
