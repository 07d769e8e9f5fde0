namespace zalnomex.DbTransfer
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strings of Resources/Messages.resx.
    /// </summary>
    internal static class Messages
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get { return _resourceManager ?? (_resourceManager = new ResourceManager("zalnomex.DbTransfer.Resources.Messages", typeof(Messages).Assembly)); }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string UI_Transfer_LoadDataSource { get { return ResourceManager.GetString("UI_Transfer_LoadDataSource", Culture); } }
        internal static string UI_Transfer_ValidateData { get { return ResourceManager.GetString("UI_Transfer_ValidateData", Culture); } }
        internal static string UI_Progress_ValidatingDataInformation { get { return ResourceManager.GetString("UI_Progress_ValidatingDataInformation", Culture); } }
        internal static string UI_Transfer_WriteDataDestination { get { return ResourceManager.GetString("UI_Transfer_WriteDataDestination", Culture); } }
    }
}
