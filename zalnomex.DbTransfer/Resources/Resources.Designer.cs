namespace zalnomex
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strings of Resources/Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get { return _resourceManager ?? (_resourceManager = new ResourceManager("zalnomex.DbTransfer.Resources.Resources", typeof(Resources).Assembly)); }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string Exception_NoSource { get { return ResourceManager.GetString("Exception_NoSource", Culture); } }
        internal static string TransferSettingsNameFormat { get { return ResourceManager.GetString("TransferSettingsNameFormat", Culture); } }
        internal static string SettingsHaveBeenSaved { get { return ResourceManager.GetString("SettingsHaveBeenSaved", Culture); } }
        internal static string StartR { get { return ResourceManager.GetString("StartR", Culture); } }
        internal static string AbortANoClose { get { return ResourceManager.GetString("AbortANoClose", Culture); } }
        internal static string InitializingR { get { return ResourceManager.GetString("InitializingR", Culture); } }
    }
}
