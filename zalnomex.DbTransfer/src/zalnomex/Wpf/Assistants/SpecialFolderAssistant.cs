namespace zalnomex.Wpf.Assistants
{
    using System;

    public static class SpecialFolderAssistant
    {
        /// <summary>
        /// The folder the application was started from (where its executables are).
        /// </summary>
        public static string StartupPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }
    }
}
