/*
 * Makes sure a native SQLite.Interop.dll matching the current process's bitness sits in the
 * directory of the executing assembly. Initialize leaves an existing copy alone when its PE header
 * reports the process's bitness; otherwise it deletes the file and has Initialize_ write the
 * matching x64 or x32 copy from the assembly's embedded resources. The bitness check reads the PE
 * header through GetDllMachineType, and GetSQLiteLibrary supplies the resource bytes. Every method
 * logs its local state through Debug and rethrows, so any failure reaches the caller of
 * Initialize.
 */
using System;
using System.IO;
using System.Reflection;

namespace zalnomex.DbTransfer
{
    public static partial class SQLiteHelper
    {
        /// <summary>
        /// Machine codes as stored in the two-byte Machine field of a PE COFF header;
        /// GetDllMachineType casts the raw field to this type, so a code not listed here still
        /// comes back as an unnamed value.
        /// </summary>
        public enum MachineType : ushort
        {
            IMAGE_FILE_MACHINE_UNKNOWN = 0,
            IMAGE_FILE_MACHINE_AM33 = 0x1d3,
            IMAGE_FILE_MACHINE_AMD64 = 0x8664,
            IMAGE_FILE_MACHINE_ARM = 0x1c0,
            IMAGE_FILE_MACHINE_EBC = 0xebc,
            IMAGE_FILE_MACHINE_I386 = 0x14c,
            IMAGE_FILE_MACHINE_IA64 = 0x200,
            IMAGE_FILE_MACHINE_M32R = 0x9041,
            IMAGE_FILE_MACHINE_MIPS16 = 0x266,
            IMAGE_FILE_MACHINE_MIPSFPU = 0x366,
            IMAGE_FILE_MACHINE_MIPSFPU16 = 0x466,
            IMAGE_FILE_MACHINE_POWERPC = 0x1f0,
            IMAGE_FILE_MACHINE_POWERPCFP = 0x1f1,
            IMAGE_FILE_MACHINE_R4000 = 0x166,
            IMAGE_FILE_MACHINE_SH3 = 0x1a2,
            IMAGE_FILE_MACHINE_SH3DSP = 0x1a3,
            IMAGE_FILE_MACHINE_SH4 = 0x1a6,
            IMAGE_FILE_MACHINE_SH5 = 0x1a8,
            IMAGE_FILE_MACHINE_THUMB = 0x1c2,
            IMAGE_FILE_MACHINE_WCEMIPSV2 = 0x169,
        }

        /// <summary>
        /// Call this before the SQLite interop library is loaded, because a library that is already
        /// loaded can't be replaced on disk; a missing file and a mismatched file both lead to
        /// Initialize_.
        /// </summary>
        public static void Initialize()
        {
            var libraryPath = "";
            var fileName = "";
            try
            {
                libraryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                fileName = Path.Combine(libraryPath, "SQLite.Interop.dll");

                // A file that exists but isn't a readable PE image makes IsDll64Bit throw, and
                // that exception is rethrown here rather than causing the file to be rewritten.
                if (File.Exists(fileName))
                {
                    // Only rewrite the native library dll if the x64/x32 setting
                    // does not match.
                    if (IsDll64Bit(fileName) != Is64BitProcess)
                    {
                        File.Delete(fileName);
                        Initialize_();
                    }
                }
                else
                {
                    Initialize_();
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage("");
                Debug.DebugMessage("==================================================");
                Debug.DebugMessage("ERROR in SQLiteHelper.Initialize_()");
                Debug.DebugMessage("libraryPath = {0}", libraryPath);
                Debug.DebugMessage("fileName = {0}", fileName);
                Debug.DebugException(ex);
                throw;
            }
        }

        /// <summary>
        /// Use our own "SQLite.Interop.dll" file
        /// </summary>
        private static void Initialize_()
        {
            // The target path is worked out the same way as in Initialize, so both methods point
            // at the same file.
            var libraryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var fileName = Path.Combine(libraryPath, "SQLite.Interop.dll");

            var libraryBytes = new byte[] { };
            try
            {
                libraryBytes = GetSQLiteLibrary(Is64BitProcess);
                // WriteAllBytes creates the file or overwrites an existing one, so this step also
                // works when the delete was skipped.
                File.WriteAllBytes(fileName, libraryBytes);
            }
            catch (Exception ex)
            {
                Debug.DebugMessage("");
                Debug.DebugMessage("==================================================");
                Debug.DebugMessage("ERROR in SQLiteHelper.Initialize_()");
                Debug.DebugMessage("libraryPath = {0}", libraryPath);
                Debug.DebugMessage("fileName = {0}", fileName);
                Debug.DebugMessage("Environment.Is64BitProcess = {0}", Environment.Is64BitProcess);
                Debug.DebugException(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the whole embedded resource as one array, choosing the x64 or x32 resource by
        /// the flag.
        /// </summary>
        public static byte[] GetSQLiteLibrary(bool use64BitDll)
        {
            var libraryName = "";
            Stream streamResource = null;
            byte[] result = new byte[] { };

            try
            {
                libraryName = use64BitDll ? "SQLite.Interop_x64.dll" : "SQLite.Interop_x32.dll";
                // The names must match the manifest resource names exactly; if no resource
                // matches, the null stream makes the Length access below throw, which is logged
                // and rethrown.
                streamResource = Assembly.GetExecutingAssembly().GetManifestResourceStream(libraryName);

                // The buffer is sized from the resource stream's length and filled with a single
                // Read call.
                result = new byte[streamResource.Length];
                streamResource.Read(result, 0, result.Length);

                return result;
            }
            catch (Exception ex)
            {
                Debug.DebugMessage("");
                Debug.DebugMessage("==================================================");
                Debug.DebugMessage("ERROR in SQLiteHelper.GetSQLiteLibrary()");
                Debug.DebugMessage("use64BitDll = {0}", use64BitDll);
                Debug.DebugMessage("libraryName = {0}", libraryName);
                Debug.DebugMessage("streamResource = {0}", streamResource);
                Debug.DebugMessage("result = {0}", result);
                Debug.DebugException(ex);
                throw;
            }
            finally
            {
                // Runs on both the return path and the rethrow path, so the resource stream is
                // disposed in either case.
                if (streamResource != null)
                {
                    streamResource.Dispose();
                }
            }
        }

        private static bool Is64BitProcess
        {
            // A pointer is 8 bytes in a 64-bit process and 4 bytes in a 32-bit one.
            get { return IntPtr.Size == 8; }
        }

        /// <summary>
        /// Maps the DLL's machine code to a bitness: AMD64 gives true, I386 and IA64 give false.
        /// </summary>
        public static bool IsDll64Bit(string assemblyFilePath)
        {
            MachineType machineType = MachineType.IMAGE_FILE_MACHINE_UNKNOWN;

            try
            {
                machineType = GetDllMachineType(assemblyFilePath);
                switch (machineType)
                {
                    case MachineType.IMAGE_FILE_MACHINE_AMD64:
                        return true;
                    case MachineType.IMAGE_FILE_MACHINE_I386:
                    case MachineType.IMAGE_FILE_MACHINE_IA64:
                        return false;
                    // Any other code, such as ARM (0x1c0), becomes an exception instead of a
                    // guess.
                    default:
                        throw new Exception(
                            String.Format("Unknow dll machine type = '{0}'", machineType));
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage("Error in SQLiteHelper.IsDll64Bit()");
                Debug.DebugMessage("assemblyFilePath = {0}", assemblyFilePath);
                Debug.DebugMessage("machineType = {0}", machineType);
                Debug.DebugException(ex);
                throw;
            }
        }

        /// <summary>
        /// Reads only the PE signature and the Machine field, so the file must be at least a DOS
        /// header followed by a PE header.
        /// </summary>
        public static MachineType GetDllMachineType(string dllFilePath)
        {
            FileStream fsSource = null;
            BinaryReader binaryReader = null;
            int peOffset = 0;
            uint peHead = 0;
            MachineType machineType = MachineType.IMAGE_FILE_MACHINE_UNKNOWN;

            try
            {
                using (fsSource = new FileStream(dllFilePath, FileMode.Open, FileAccess.Read))
                using (binaryReader = new BinaryReader(fsSource))
                {
                    // Offset 0x3C of the DOS header holds the 32-bit file offset of the PE
                    // signature.
                    binaryReader.BaseStream.Seek(0x3C, SeekOrigin.Begin);
                    peOffset = binaryReader.ReadInt32();
                    binaryReader.BaseStream.Seek(peOffset, SeekOrigin.Begin);

                    // Verify PE\0\0
                    peHead = binaryReader.ReadUInt32();
                    if (peHead != 0x00004550) // "PE\0\0"
                    {
                        throw new Exception("Can't find PE header");
                    }

                    // In the COFF header, the Machine field comes straight after the four
                    // signature bytes.
                    machineType = (MachineType)binaryReader.ReadUInt16();
                    return machineType;
                }
            }
            catch (Exception ex)
            {
                // The logged locals show how far parsing got; for example, peHead stays 0 if the
                // failure came before the signature was read.
                Debug.DebugMessage("Error in SQLiteHelper.GetDllMachineType()");
                Debug.DebugMessage("dllFilePath = {0}", dllFilePath);
                Debug.DebugMessage("fsSource = {0}", fsSource);
                Debug.DebugMessage("binaryReader = {0}", binaryReader);
                Debug.DebugMessage("peOffset = {0}", peOffset);
                Debug.DebugMessage("peHead = {0}", peHead);
                Debug.DebugMessage("machineType = {0}", machineType);
                Debug.DebugException(ex);
                throw;
            }
        }
    }
}
