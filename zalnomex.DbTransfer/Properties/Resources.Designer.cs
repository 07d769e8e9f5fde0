namespace zalnomex.DbTransfer.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strings of Properties/Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get { return _resourceManager ?? (_resourceManager = new ResourceManager("zalnomex.DbTransfer.Properties.Resources", typeof(Resources).Assembly)); }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string Description { get { return ResourceManager.GetString("Description", Culture); } }
        internal static string Copyright { get { return ResourceManager.GetString("Copyright", Culture); } }
    }
}
