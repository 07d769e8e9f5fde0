using System;
using System.Drawing;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace App
{
    // One-line forwards to registry, reflection, AppDomain, environment, screen, threading and
    // exception members. A ref parameter stands for the instance a member of a value type is
    // called on.

    internal static class ProfileHolder
    {
        /// <summary>
        /// With throwOnMissingSubKey false, a missing subkey is ignored. A subkey that still has
        /// children throws either way.
        /// </summary>
        internal static void Invoke(RegistryKey key, string subkey, bool throwOnMissingSubKey) { key.DeleteSubKey(subkey, throwOnMissingSubKey); }
    }

    internal static class RegistryOpener
    {
        /// <summary>
        /// Opens the subkey read-only and returns null when it does not exist.
        /// </summary>
        internal static RegistryKey Invoke(RegistryKey key, string name) { return key.OpenSubKey(name); }
    }

    internal static class SingletonHolder132
    {
        /// <summary>
        /// Opens the subkey for writing if it exists. Otherwise it creates it, along with any
        /// missing intermediate keys.
        /// </summary>
        internal static RegistryKey Invoke(RegistryKey key, string subkey) { return key.CreateSubKey(subkey); }
        internal static RegistryKey Call(RegistryKey key, string subkey) { return key.CreateSubKey(subkey); }
    }

    internal static class StaticHolder075
    {
        /// <summary>
        /// The registry value kind follows the runtime type of value: an int is stored as a DWORD
        /// and a string as REG_SZ.
        /// </summary>
        internal static void Invoke(RegistryKey key, string name, object value) { key.SetValue(name, value); }
    }

    internal static class StaticHolder1052
    {
        /// <summary>
        /// The key must not be used after this call.
        /// </summary>
        internal static void Invoke(RegistryKey key) { key.Close(); }
    }

    internal static class StaticHolder1403
    {
        /// <summary>
        /// Returns null when the named value is absent.
        /// </summary>
        internal static object Invoke(RegistryKey key, string name) { return key.GetValue(name); }
    }

    internal static class StaticHolder83
    {
        /// <summary>
        /// Returns null when the subkey is missing. With writable false, the handle rejects writes.
        /// </summary>
        internal static RegistryKey Call(RegistryKey key, string name, bool writable) { return key.OpenSubKey(name, writable); }
    }

    internal static class AssemblyNameReader
    {
        internal static AssemblyName Call(Assembly assembly) { return assembly.GetName(); }
    }

    internal static class DeckHolder
    {
        internal static string Invoke(AssemblyName name) { return name.Name; }
        internal static string Call(AssemblyName name) { return name.Name; }
    }

    internal static class Holder025
    {
        internal static int Invoke(Version version) { return version.Minor; }
        internal static int Call(Version version) { return version.Minor; }
    }

    internal static class Holder050
    {
        /// <summary>
        /// Each call loads a separate assembly from the bytes, even when identical bytes were
        /// loaded before.
        /// </summary>
        internal static Assembly InvokeStatic(byte[] rawAssembly) { return Assembly.Load(rawAssembly); }
    }

    internal static class Holder107
    {
        /// <summary>
        /// Accepts a full or simple display name and resolves it through normal probing, throwing
        /// when nothing matches.
        /// </summary>
        internal static Assembly InvokeStatic(string assemblyString) { return Assembly.Load(assemblyString); }
    }

    internal static class PinHolder
    {
        internal static AppDomain InvokeStatic() { return AppDomain.CurrentDomain; }
    }

    internal static class ResolveArgsName
    {
        internal static string Invoke(ResolveEventArgs args) { return args.Name; }
    }

    internal static class Sentinel002
    {
        /// <summary>
        /// Returns null when no resource has exactly this case-sensitive name.
        /// </summary>
        internal static System.IO.Stream Invoke(Assembly assembly, string name) { return assembly.GetManifestResourceStream(name); }
    }

    internal static class Sentinel083
    {
        internal static string[] Invoke(Assembly assembly) { return assembly.GetManifestResourceNames(); }
    }

    internal static class SentinelHolderDelta
    {
        internal static int Invoke(Version version) { return version.Build; }
    }

    internal static class SharedHolder31
    {
        internal static string Invoke(Assembly assembly) { return assembly.FullName; }
    }

    internal static class SingletonHolder042
    {
        internal static Version Invoke() { return Environment.Version; }
    }

    internal static class SingletonHolder099
    {
        internal static Version Invoke(AssemblyName name) { return name.Version; }
        internal static Version Call(AssemblyName name) { return name.Version; }
    }

    internal static class SingletonHolder106
    {
        internal static int Invoke(Version version) { return version.Revision; }
    }

    internal static class SingletonHolder35
    {
        internal static Assembly InvokeStatic() { return Assembly.GetExecutingAssembly(); }
    }

    internal static class StaticHolder008
    {
        internal static int Invoke(Version version) { return version.Major; }
        internal static int Call(Version version) { return version.Major; }
    }

    internal static class StaticHolder0082
    {
        /// <summary>
        /// Returns null when the process was not started from a managed executable.
        /// </summary>
        internal static Assembly Invoke() { return Assembly.GetEntryAssembly(); }
    }

    /// <summary>
    /// Returns an empty array for an assembly without a strong name.
    /// </summary>
    internal static class StaticHolder044
    {
        internal static byte[] Invoke(AssemblyName name) { return name.GetPublicKeyToken(); }
    }

    internal static class StaticHolder106
    {
        /// <summary>
        /// Each call adds another subscription, and none are removed here, so repeated calls run
        /// the handler repeatedly.
        /// </summary>
        internal static void Invoke(AppDomain domain, ResolveEventHandler handler) { domain.ResourceResolve += handler; }
    }

    internal static class StaticHolder39
    {
        /// <summary>
        /// The handler runs only after normal loading fails. Returning null from it lets the load
        /// fail as usual.
        /// </summary>
        internal static void Invoke(AppDomain domain, ResolveEventHandler handler) { domain.AssemblyResolve += handler; }
    }

    internal static class CalendarHolder
    {
        internal static int Invoke(ref Rectangle value) { return value.Height; }
    }

    internal static class DashboardHolder
    {
        internal static string Invoke() { return Environment.MachineName; }
    }

    internal static class IntervalMath
    {
        /// <summary>
        /// maxValue is exclusive. For example, Invoke(r, 1, 6) yields 1 through 5, and a minValue
        /// above maxValue throws.
        /// </summary>
        internal static int Invoke(Random random, int minValue, int maxValue) { return random.Next(minValue, maxValue); }
    }

    internal static class SharedHolder98
    {
        internal static string Call(WindowsIdentity identity) { return identity.Name; }
    }

    internal static class SingletonHolder016
    {
        /// <summary>
        /// Bounds cover the whole screen, including any area taken by the taskbar.
        /// </summary>
        internal static Rectangle Call(Screen screen) { return screen.Bounds; }
    }

    internal static class SingletonHolder023
    {
        internal static Screen Invoke() { return Screen.PrimaryScreen; }
    }

    /// <summary>
    /// The returned identity holds an access token, so the caller should dispose it.
    /// </summary>
    internal static class SingletonHolder064
    {
        internal static WindowsIdentity Invoke() { return WindowsIdentity.GetCurrent(); }
    }

    internal static class StaticHolder0242
    {
        internal static int Invoke(ref Rectangle value) { return value.Width; }
    }

    internal static class StaticHolder1152
    {
        /// <summary>
        /// Blocks the calling thread. A value of zero only gives up the rest of the time slice.
        /// </summary>
        internal static void Call(int millisecondsTimeout) { Thread.Sleep(millisecondsTimeout); }
    }

    internal static class SharedHolder28
    {
        internal static Exception Invoke(string message) { return new ArgumentException(message); }
    }

    internal static class StaticHolder1062
    {
        internal static Exception CreateException(string message) { return new Exception(message); }
        internal static Exception Call(string message) { return new Exception(message); }
    }

    internal static class StaticHolder94
    {
        internal static Exception CreateException(string message) { return new InvalidOperationException(message); }
        internal static Exception Invoke(string message) { return new InvalidOperationException(message); }
    }

    internal static class LicenseAccessor
    {
        internal static string Invoke(License license) { return license.ProductName; }
    }

    internal static class StaticHolder064
    {
        internal static string Invoke(License license) { return license.ProductEdition; }
    }

    internal static class StaticHolder1163
    {
        internal static string Invoke(License license) { return license.ProductVersion; }
    }
}
