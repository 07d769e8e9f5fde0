namespace zalnomex.DbTransfer.UserInterface.ViewModels
{
    /// <summary>
    /// Facts about the running build. Declared in this namespace so that it is found before
    /// System.AppContext.
    /// </summary>
    public static class AppContext
    {
        /// <summary>
        /// True for a build made with the DEBUG symbol (the Debug configuration).
        /// </summary>
        public static bool IsDebugVersion
        {
            get
            {
#if DEBUG
                return true;
#else
                return false;
#endif
            }
        }
    }
}
