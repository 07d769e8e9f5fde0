/*
 * Gives framework calls on byte arrays, strings, encodings, Base64 and number formatting a static
 * method each, so callers reach them through a class name instead of the framework member. Each
 * method only forwards its arguments, so argument checks, exceptions and culture rules are those
 * of the forwarded member. Several classes offer one call under two or three names that behave the
 * same.
 */
using System;
using System.Globalization;
using System.Text;

namespace App
{
    // One-line forwards to BitConverter, Array, string, Encoding, Convert, number formatting and
    // StringBuilder members. A ref parameter stands for the instance a member of a value type is
    // called on.

    internal static class ByteArrayUInt32Reader
    {
        /// <summary>
        /// Reads four bytes from startIndex as a signed int in the machine's byte order; fewer than
        /// four bytes left after startIndex throws. It reads back what SingletonHolder1002 writes.
        /// </summary>
        internal static int Invoke(byte[] value, int startIndex) { return BitConverter.ToInt32(value, startIndex); }
    }

    internal static class CameraHolder
    {
        /// <summary>
        /// Both names return the same eight bytes in the machine's byte order; on a little-endian
        /// machine 1L gives 01 00 00 00 00 00 00 00, which SingletonHolder024.Invoke reads back.
        /// </summary>
        internal static byte[] Create(long value) { return BitConverter.GetBytes(value); }
        internal static byte[] Invoke(long value) { return BitConverter.GetBytes(value); }
    }

    internal static class SharedHolder46
    {
        /// <summary>
        /// Copies length elements; ranges that overlap within one array copy as if through a
        /// buffer, and a range past either end throws before anything is copied.
        /// </summary>
        internal static void Call(Array source, int sourceIndex, Array destination, int destinationIndex, int length) { Array.Copy(source, sourceIndex, destination, destinationIndex, length); }
    }

    internal static class SingletonHolder024
    {
        internal static long Invoke(byte[] value, int startIndex) { return BitConverter.ToInt64(value, startIndex); }
    }

    internal static class SingletonHolder1002
    {
        internal static byte[] Create(int value) { return BitConverter.GetBytes(value); }
        internal static byte[] Invoke(int value) { return BitConverter.GetBytes(value); }
    }

    internal static class SocketHolder
    {
        internal static void Invoke(Array source, Array destination, int index) { source.CopyTo(destination, index); }
        internal static void CopyTo(Array source, Array destination, int index) { source.CopyTo(destination, index); }
    }

    internal static class StaticHolder0212
    {
        internal static byte[] Create(short value) { return BitConverter.GetBytes(value); }
    }

    internal static class StaticHolder0732
    {
        internal static byte[] Create(ushort value) { return BitConverter.GetBytes(value); }
    }

    internal static class StaticHolder51
    {
        internal static byte[] Create(uint value) { return BitConverter.GetBytes(value); }
    }

    internal static class CheckoutHolder
    {
        /// <summary>
        /// A startIndex equal to the length gives an empty string; one beyond it throws.
        /// </summary>
        internal static string Call(string value, int startIndex) { return value.Substring(startIndex); }
    }

    internal static class Holder002
    {
        /// <summary>
        /// Parses with the current culture; text that is not a whole number throws FormatException,
        /// and a number outside the int range throws OverflowException.
        /// </summary>
        internal static int Invoke(string value) { return int.Parse(value); }
    }

    internal static class Holder045
    {
        internal static string Invoke(string value, int startIndex, int length) { return value.Substring(startIndex, length); }
        internal static string Call(string value, int startIndex, int length) { return value.Substring(startIndex, length); }
    }

    internal static class Holder108
    {
        /// <summary>
        /// Counts UTF-16 code units, so a character outside the Basic Multilingual Plane counts as
        /// two.
        /// </summary>
        internal static int Call(string value) { return value.Length; }
    }

    internal static class Int32Formatter
    {
        /// <summary>
        /// The ref only carries the value to format and nothing is written back; with the invariant
        /// culture, -1234 gives "-1234".
        /// </summary>
        internal static string Invoke(ref int value, IFormatProvider provider) { return value.ToString(provider); }
    }

    internal static class Sentinel040
    {
        internal static int Invoke(string value, char c) { return value.IndexOf(c); }
    }

    internal static class Sentinel101
    {
        internal static string Invoke(ref int value) { return value.ToString(); }
    }

    internal static class Sentinel135
    {
        internal static NumberFormatInfo Call(CultureInfo culture) { return culture.NumberFormat; }
    }

    internal static class SharedHolder03
    {
        internal static string Call(object value) { return value.ToString(); }
    }

    internal static class SharedHolder14
    {
        /// <summary>
        /// Accepts "True" or "False" in any letter case, with surrounding white space; anything
        /// else throws FormatException.
        /// </summary>
        internal static bool Call(string value) { return bool.Parse(value); }
    }

    internal static class SharedHolder20
    {
        internal static byte[] Invoke(Encoding encoding, string s) { return encoding.GetBytes(s); }
        internal static byte[] Call(Encoding encoding, string s) { return encoding.GetBytes(s); }
    }

    internal static class SingletonHolder009
    {
        internal static string Call(Encoding encoding, byte[] bytes, int index, int count) { return encoding.GetString(bytes, index, count); }
    }

    internal static class SingletonHolder012
    {
        internal static int Call(string value, char c) { return value.LastIndexOf(c); }
    }

    internal static class SingletonHolder067
    {
        internal static string Call(string value) { return value.Trim(); }
    }

    internal static class SingletonHolder083
    {
        /// <summary>
        /// String == compares contents ordinally, and two nulls count as equal.
        /// </summary>
        internal static bool Invoke(string a, string b) { return a == b; }
        internal static bool Call(string a, string b) { return a == b; }
        internal static bool InvokeStatic(string a, string b) { return a == b; }
    }

    internal static class SingletonHolder94
    {
        internal static long Call(string value) { return long.Parse(value); }
    }

    internal static class StaticHolder004
    {
        /// <summary>
        /// Encoding.UTF8 has a byte-order-mark preamble while the UTF8Encoding made by
        /// StaticHolder1393 has none; GetBytes emits no mark with either.
        /// </summary>
        internal static Encoding Invoke() { return Encoding.UTF8; }
    }

    internal static class StaticHolder047
    {
        internal static string Invoke(ref long value, IFormatProvider provider) { return value.ToString(provider); }
    }

    internal static class StaticHolder062
    {
        /// <summary>
        /// The provider picks the decimal separator: 1.5f gives "1.5" under the invariant culture
        /// and "1,5" under a culture that uses a comma.
        /// </summary>
        internal static string Invoke(ref float value, IFormatProvider provider) { return value.ToString(provider); }
    }

    internal static class StaticHolder1113
    {
        /// <summary>
        /// Text that is not valid Base64 throws FormatException; this reverses StaticHolder140.
        /// </summary>
        internal static byte[] Invoke(string value) { return Convert.FromBase64String(value); }
    }

    internal static class StaticHolder1203
    {
        /// <summary>
        /// A null argument adds nothing, as string.Concat treats it as empty.
        /// </summary>
        internal static string InvokeStatic(object arg0, object arg1) { return string.Concat(arg0, arg1); }
    }

    internal static class StaticHolder1393
    {
        internal static Encoding Create() { return new UTF8Encoding(); }
    }

    internal static class StaticHolder140
    {
        /// <summary>
        /// Each three bytes become four characters, with = padding at the end: three bytes give
        /// four characters, four bytes give eight.
        /// </summary>
        internal static string Invoke(byte[] value) { return Convert.ToBase64String(value); }
        internal static string Call(byte[] value) { return Convert.ToBase64String(value); }
    }

    internal static class StaticHolder85
    {
        /// <summary>
        /// Ordinal and null-safe: two nulls are equal, and a null against any text is not.
        /// </summary>
        internal static bool Call(string a, string b) { return string.Equals(a, b); }
    }

    internal static class StaticHolder97
    {
        internal static string Invoke(ref long value) { return value.ToString(); }
    }

    internal static class StoreHandleK
    {
        internal static string Invoke(string str0, string str1) { return string.Concat(str0, str1); }
        internal static string Call(string str0, string str1) { return string.Concat(str0, str1); }
    }

    internal static class StringEquality
    {
        /// <summary>
        /// StartsWith(string) compares under the current culture, not ordinally; an empty prefix
        /// always matches.
        /// </summary>
        internal static bool Invoke(string value, string prefix) { return value.StartsWith(prefix); }
        internal static bool Call(string value, string prefix) { return value.StartsWith(prefix); }
    }

    internal static class TabHolder
    {
        internal static CultureInfo Invoke() { return CultureInfo.InvariantCulture; }
    }

    internal static class ZoneHolder
    {
        internal static string Invoke(string str0, string str1, string str2) { return string.Concat(str0, str1, str2); }
    }

    internal static class SingletonHolder58
    {
        internal static StringBuilder Invoke() { return new StringBuilder(); }
    }
}
