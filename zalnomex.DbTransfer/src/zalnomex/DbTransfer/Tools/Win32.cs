/*
 * Exposes Win32 console and window functions from kernel32 and user32 as static P/Invoke methods
 * with no state of their own, each call going straight to the native API. The console calls
 * create, attach to or release a console, and the window calls find, inspect, restore and activate
 * top-level windows.
 */
using System;
using System.Runtime.InteropServices;

namespace zalnomex.DbTransfer.Tools
{
    public static class Win32
    {
        /// <summary>
        /// Passed to AttachConsole to use the console of the parent process, such as the command
        /// prompt that started the program.
        /// </summary>
        public const Int32 ATTACH_PARENT_PROCESS = (-1);

        [DllImport("kernel32.dll", EntryPoint = "AllocConsole", SetLastError = false, CharSet = CharSet.None, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool AllocConsole();

        [DllImport("kernel32.dll", EntryPoint = "AttachConsole", ExactSpelling = true)]
        public static extern Boolean AttachConsole(Int32 dwProcessId);

        /// <summary>
        /// No CharSet is given, so strings marshal as ANSI and the runtime binds FindWindowA.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(String lpClassName, String lpWindowName);
        
        [DllImport("kernel32.dll", EntryPoint = "FreeConsole", ExactSpelling = true)]
        public static extern Boolean FreeConsole();

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow", SetLastError = false, CharSet = CharSet.None, ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// SetLastError is true, so after a zero return Marshal.GetLastWin32Error gives the cause.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern UInt32 GetWindowThreadProcessId(IntPtr hWnd, out Int32 lpdwProcessId);

        [DllImport("User32.dll", EntryPoint = "IsIconic", SetLastError = false, CharSet = CharSet.None, ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        public static extern Boolean IsIconic(IntPtr handle);

        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow", SetLastError = false, CharSet = CharSet.None, ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        public static extern Boolean SetForegroundWindow(IntPtr handle);

        [DllImport("user32.dll", EntryPoint = "ShowWindow", SetLastError = false, CharSet = CharSet.None, ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        public static extern Boolean ShowWindow(IntPtr hWnd, Int32 nCmdShow);
    }
}
