/*
 * Tests a value against a mask by ANDing both as unsigned 32-bit integers and comparing against
 * constants read from BlobReader.
 */
using System;
using App;

namespace zalnomex.DbTransfer.Extensions
{
    public static class EnumExtensions
    {
        public static bool IsSet<T>(this T input, T matchTo)
        {
            try
            {
                return ((int)(Convert.ToUInt32(input) & Convert.ToUInt32(matchTo)) == BlobReader.ReadInt32(560) ? 1 : 0) == BlobReader.ReadInt32(564);
            }
            catch (Exception e)
            {
                // Conversion failures, such as a negative input that UInt32 cannot hold, are
                // logged with both arguments and rethrown unchanged.
                ExceptionLogger.Log(e, input, matchTo);
                throw;
            }
      }
    }
}
