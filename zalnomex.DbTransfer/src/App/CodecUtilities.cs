/*
 * Gathers static helpers for byte arrays and strings: a six-bit text encoding driven by
 * Base64Alphabet, URL-style escaping of encoded text, hex conversion, splitting on several string
 * delimiters, and small array operations. Escaping runs EscapeText, then EscapeToBytes, then
 * EncodeBytes, which uses IsUnreservedChar and ToHexDigit to build the output bytes. Splitting
 * runs SplitByDelimiters, which records match offsets with FindDelimiterPositions and cuts the
 * text with BuildSplitParts. The only shared state is the static strings for the alphabet, the
 * filter set and the substitution pair. Base64Alphabet and the substitution strings are writable,
 * so changing one changes the result of every later call.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace App
{
    internal sealed class CodecUtilities
    {
        internal const char BacktickChar = '`';
        internal const char TildeChar = '~';
        internal const string BangString = "!";
        internal const string TildeBangString = "~!";
        /// <summary>
        /// Set of characters that StripIgnoredCharacters keeps; it drops every character not in
        /// this string.
        /// </summary>
        private static readonly string FilterCharacters = "吗";
        /// <summary>
        /// A character's index in this string is the six-bit value it stands for. EncodeBase64
        /// looks up values 0 to 63, and DecodeBase64 rejects any character not found here.
        /// </summary>
        internal static string Base64Alphabet = "?";
        /// <summary>
        /// ApplySubstitutions replaces each occurrence of this string with SubstitutionTo, and
        /// RevertSubstitutions maps it back. The round trip only restores text that did not already
        /// contain SubstitutionTo.
        /// </summary>
        internal static string SubstitutionFrom = "ᜌࠁ";
        internal static string SubstitutionTo = "࠵ᜏ࠶ᜋ࠴";

        /// <summary>
        /// Loads a resource embedded in the executing assembly by its manifest name. The finally
        /// block disposes the stream even when Bitmap construction throws. Its null check covers a
        /// missing name, for which GetManifestResourceStream returns null.
        /// </summary>
        internal static Bitmap LoadBitmap(string name)
        {
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
            Bitmap bitmap = null;
            try
            {
                bitmap = new Bitmap(stream);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
            return bitmap;
        }

        internal static string NormalizePathSeparators(string path)
        {
            // Only forward slashes are rewritten. Existing backslashes and other characters pass
            // through unchanged.
            return path.Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Skips text[0], treating it as a marker, and wraps the rest in double quotes. Every plain
        /// 't' becomes a tab and every 'n' a newline, while a backtick makes the next character
        /// literal. Example: "~a`tb" gives "a", then the literal "t", then "b", returning "atb" in
        /// quotes. A trailing backtick is dropped, and an empty string returns just the two quotes.
        /// </summary>
        internal static string UnescapeTildeString(string text)
        {
            StringBuilder stringBuilder = new StringBuilder(text.Length + 5);
            stringBuilder.Append("\"");
            int i = 1;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == 't')
                {
                    stringBuilder.Append("\t");
                }
                else if (c == 'n')
                {
                    stringBuilder.Append("\n");
                }
                else if (c == '`')
                {
                    // The bounds check stops a final backtick from reading past the end. The
                    // shared i += 1 below then moves past the escaped character.
                    if (i < text.Length - 1)
                    {
                        c = text[++i];
                        stringBuilder.Append(c.ToString());
                    }
                }
                else
                {
                    c = text[i];
                    stringBuilder.Append(c.ToString());
                }
                i += 1;
            }
            stringBuilder.Append("\"");
            return stringBuilder.ToString();
        }

        /// <summary>
        /// A null reference counts as empty.
        /// </summary>
        internal static bool IsNullOrEmpty(string text)
        {
            if (text != null)
            {
                return text.Length == 0;
            }
            return true;
        }

        /// <summary>
        /// Makes a new array of the same length so the caller can change it without touching the
        /// source; null stays null.
        /// </summary>
        internal static byte[] CloneBytes(byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            byte[] array = new byte[data.Length];
            Array.Copy(data, array, data.Length);
            return array;
        }

        /// <summary>
        /// Null is reported as true, like an array holding data. Only an empty array or one made
        /// entirely of zeros gives false.
        /// </summary>
        internal static bool HasNonZeroByte(byte[] data)
        {
            if (data == null)
            {
                return true;
            }
            for (int j = 0; j < data.Length; j += 1)
            {
                if (data[j] != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Scans back to the last nonzero byte and copies everything up to it. Example: {1,0,2,0,0}
        /// gives {1,0,2}. An empty or all-zero array gives null, not an empty array.
        /// </summary>
        internal static byte[] TrimTrailingZeros(byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            int i = data.Length - 1;
            for (; i >= 0; i -= 1)
            {
                if (data[i] != 0)
                {
                    break;
                }
            }
            if (i == -1)
            {
                return null;
            }
            byte[] array = new byte[i + 1];
            for (i = 0; i < array.Length; i += 1)
            {
                array[i] = data[i];
            }
            return array;
        }

        /// <summary>
        /// Combines up to the first four bytes little-endian by ORing them onto a starting value of
        /// 256. It then keeps the low 27 bits (134217727 is 2^27 - 1). Example: {0x01, 0x02} gives
        /// 0x100 | 0x01 | 0x200 = 0x301 = 769.
        /// </summary>
        internal static Options ReadLittleEndianValue(byte[] data)
        {
            uint num = 256U;
            int num2 = 0;
            while (num2 < 4 && num2 < data.Length)
            {
                num |= (uint)data[num2] << (8 * num2);
                num2 += 1;
            }
            num &= 134217727U;
            return (Options)(int)num;
        }

        /// <summary>
        /// UseShellExecute lets the shell open the target with its associated program. The working
        /// directory is the application base, and no arguments are passed.
        /// </summary>
        internal static void StartProcess(string fileName)
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo(fileName, string.Empty);
            processStartInfo.UseShellExecute = true;
            processStartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            processStartInfo.WindowStyle = ProcessWindowStyle.Maximized;
            Process.Start(processStartInfo);
        }

        internal static bool IsNullOrEmpty(Array array)
        {
            if (array != null)
            {
                return array.Length == 0;
            }
            return true;
        }

        /// <summary>
        /// Defaults reverse to true, so the bytes are reversed before the Guid is built.
        /// </summary>
        internal static string ComputeHashString(string text)
        {
            return ComputeHashString(text, true);
        }

        /// <summary>
        /// Builds a Guid from the 16 bytes returned by ByteJoiner.GetBytes, formats it as 32 hex
        /// digits with no hyphens, then inserts array[0] % 6 before each "G" in the result. Null
        /// text and any exception give an empty string, but an empty byte array gives null. The
        /// Guid(byte[]) constructor throws for any length other than 16, and that lands in the
        /// catch.
        /// </summary>
        internal static string ComputeHashString(string text, bool reverse)
        {
            try
            {
                if (text == null)
                {
                    return string.Empty;
                }
                byte[] array = ByteJoiner.GetBytes(text, 16U);
                if (IsNullOrEmpty(array))
                {
                    return null;
                }
                if (reverse)
                {
                    Array.Reverse(array);
                }
                Guid guid = new Guid(array);
                string result = guid.ToString("N");
                string marker = "G";
                // Uses the first byte after the optional reversal. A first byte of 200, for
                // example, gives the digit 2.
                int i = array[0] % 6;
                result = result.Replace(marker, i.ToString() + marker);
                return result;
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Emits "name, escapedValue" pairs joined by ";" and skips entries whose name is null or
        /// empty. Example: names {"a","","b"} with values {"x y","q","z"} give "a, x+y;b, z". A
        /// values array shorter than names throws inside the try, and the whole result becomes
        /// empty.
        /// </summary>
        internal static string BuildEncodedList(string[] names, string[] values)
        {
            string text = string.Empty;
            StringBuilder stringBuilder = new StringBuilder();
            try
            {
                for (int i = 0; i < names.Length; i += 1)
                {
                    if (!IsNullOrEmpty(names[i]))
                    {
                        if (stringBuilder.Length > 0)
                        {
                            stringBuilder.Append(";");
                        }
                        stringBuilder.Append(names[i]);
                        stringBuilder.Append(", ");
                        stringBuilder.Append(EscapeText(values[i]));
                    }
                }
                text = stringBuilder.ToString();
            }
            catch
            {
                text = string.Empty;
            }
            return text;
        }

        /// <summary>
        /// Appends suffix after a "HEX:" marker, adding the marker only when text does not already
        /// end with it. Example: both "abc" and "abcHEX:" with suffix "01" give "abcHEX:01".
        /// </summary>
        internal static string ReplaceSeparator(string text, string suffix)
        {
            string result = text;
            if (result.EndsWith("HEX:"))
            {
                result = result + suffix;
            }
            else
            {
                result = result + "HEX:" + suffix;
            }
            return result;
        }

        /// <summary>
        /// Keeps only the characters found in FilterCharacters, in their original order, and
        /// discards the rest.
        /// </summary>
        internal static string StripIgnoredCharacters(string text)
        {
            StringBuilder stringBuilder = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (FilterCharacters.IndexOf(c) != -1)
                {
                    stringBuilder.Append(c);
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Reverses EncodeBase64: each character adds six bits above the bits already pending.
        /// Whenever eight or more bits are pending, the low byte is emitted. The output size is
        /// length * 6 / 8 rounded down. Four characters give 24 bits and 3 bytes; three characters
        /// give 2 bytes and discard 2 leftover bits. Null, empty, or any character outside the
        /// alphabet gives null.
        /// </summary>
        internal static byte[] DecodeBase64(string text)
        {
            if (text == null || text.Length == 0)
            {
                return null;
            }
            try
            {
                // Removes the two-character sequence backtick plus 'r' as written, not a carriage
                // return, before the length is used to size the output.
                text = text.Replace("`r", string.Empty);
                uint num = 0U;
                int num2 = 0;
                byte[] array = new byte[text.Length * 6 / 8];
                int j = 0;
                foreach (char c in text)
                {
                    int num3 = Base64Alphabet.IndexOf(c);
                    if (num3 == -1)
                    {
                        throw new ArgumentException("00277");
                    }
                    num |= (uint)(num3 << num2);
                    num2 += 6;
                    if (num2 >= 8)
                    {
                        num2 -= 8;
                        array[j++] = (byte)(num & 255U);
                        num >>= 8;
                    }
                }
                return array;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Flips every bit in place. Applying it twice restores the original, and it behaves
        /// exactly like ComplementBytes.
        /// </summary>
        internal static void InvertBytes(byte[] data)
        {
            for (int i = 0; i < data.Length; i += 1)
            {
                data[i] = (byte)~data[i];
            }
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        internal static string[] SplitByDelimiters(string text, string[] delimiters)
        {
            if (delimiters == null || delimiters.Length == 0)
            {
                return text.Split((char[])null);
            }
            int[] positions = new int[text.Length];
            int[] lengths = new int[text.Length];
            int num = FindDelimiterPositions(text, delimiters, ref positions, ref lengths);
            if (num == 0)
            {
                string[] array = new string[1];
                array[0] = text;
                return array;
            }
            return BuildSplitParts(text, positions, lengths, num, int.MaxValue);
        }

        /// <summary>
        /// At each position it tries the delimiters in list order and records the first match. It
        /// then jumps past that match, so matches never overlap; with {"a","ab"}, the text "ab"
        /// matches "a". Null or empty delimiters are ignored. Single-character delimiters need only
        /// the first-character test. Scanning stops once positions is full, and the return value is
        /// how many entries were filled.
        /// </summary>
        internal static int FindDelimiterPositions(string text, string[] delimiters, ref int[] positions, ref int[] lengths)
        {
            int num = 0;
            int num2 = positions.Length;
            int i = 0;
            while (i < text.Length && num < num2)
            {
                for (int j = 0; j < delimiters.Length; j += 1)
                {
                    string delimiter = delimiters[j];
                    if (!IsNullOrEmpty(delimiter))
                    {
                        int num3 = delimiter.Length;
                        if (text[i] == delimiter[0] && num3 <= text.Length - i)
                        {
                            // On a mismatch of a longer delimiter, continue moves on to the next
                            // delimiter at the same position instead of giving up.
                            if (num3 != 1 && string.CompareOrdinal(text, i, delimiter, 0, num3) != 0)
                            {
                                continue;
                            }
                            positions[num] = i;
                            lengths[num] = num3;
                            num += 1;
                            i += num3 - 1;
                            break;
                        }
                    }
                }
                i += 1;
            }
            return num;
        }

        /// <summary>
        /// Cuts text at up to limit - 1 recorded offsets, and any text left after the last cut
        /// becomes the final element. A null lengths array treats every delimiter as one character.
        /// Example: "a," with one cut at 1 gives "a"; no text is left, so the last slot gets an
        /// empty string.
        /// </summary>
        internal static string[] BuildSplitParts(string text, int[] positions, int[] lengths, int count, int limit)
        {
            int num = 0;
            int num2 = 0;
            limit -= 1;
            int num3 = count >= limit ? limit : count;
            string[] array = new string[num3 + 1];
            int i = 0;
            while (i < num3 && num < text.Length)
            {
                array[num2++] = text.Substring(num, positions[i] - num);
                num = positions[i] + (lengths == null ? 1 : lengths[i]);
                i += 1;
            }
            if (num < text.Length && num3 >= 0)
            {
                array[num2] = text.Substring(num);
                return array;
            }
            if (num2 == num3)
            {
                array[num2] = string.Empty;
            }
            return array;
        }

        /// <summary>
        /// Emits six bits at a time, starting with the lowest bits of each byte. num4 is the bit
        /// offset within the current byte. When that offset is 4 or 6, the missing high bits come
        /// from the low bits of the next byte, or zeros after the last byte. One byte gives 2
        /// characters and three bytes give 4. Empty input gives an empty string, while DecodeBase64
        /// returns null for empty text.
        /// </summary>
        internal static string EncodeBase64(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return string.Empty;
            }
            string str = string.Empty;
            int num4 = 0;
            int num5 = 0;
            while (num5 < data.Length)
            {
                uint num = data[num5];
                num >>= num4;
                num &= 63U;
                uint num2 = 0U;
                if (num4 - 2 > 0)
                {
                    num2 = (uint)(num5 == data.Length - 1 ? 0 : data[num5 + 1]);
                    num2 &= (uint)((1 << (num4 - 2)) - 1);
                    num2 <<= 8 - num4;
                }
                uint num3 = num + num2;
                str += Base64Alphabet[(int)num3];
                num4 += 6;
                if (num4 >= 8)
                {
                    num5 += 1;
                    num4 -= 8;
                }
            }
            return str;
        }

        /// <summary>
        /// Encoding.Default depends on the runtime and system, so the same text can escape to
        /// different output on different machines.
        /// </summary>
        internal static string EscapeText(string text)
        {
            if (text == null)
            {
                return null;
            }
            return EscapeText(text, Encoding.Default);
        }

        /// <summary>
        /// EncodeBytes only produces ASCII bytes, so decoding them as ASCII loses nothing.
        /// </summary>
        internal static string EscapeText(string text, Encoding encoding)
        {
            if (text == null)
            {
                return null;
            }
            byte[] array = EscapeToBytes(text, encoding);
            return Encoding.ASCII.GetString(array, 0, array.Length);
        }

        internal static byte[] EscapeToBytes(string text, Encoding encoding)
        {
            if (text == null)
            {
                return null;
            }
            byte[] array = encoding.GetBytes(text);
            return EncodeBytes(array, 0, array.Length, true);
        }

        /// <summary>
        /// Copies unreserved bytes as they are, turns a space into '+' (43), and writes any other
        /// byte as '%' (37) plus two lowercase hex digits. Example: "a b/" becomes "a+b%2f". The
        /// first pass counts escapes so the output is sized exactly; a space stays one byte. With
        /// alwaysCreate false and nothing to change, the input array itself is returned.
        /// </summary>
        private static byte[] EncodeBytes(byte[] bytes, int offset, int count, bool alwaysCreate)
        {
            int num = 0;
            int num2 = 0;
            for (int i = 0; i < count; i += 1)
            {
                char c = (char)bytes[offset + i];
                if (c == ' ')
                {
                    num += 1;
                }
                else if (!IsUnreservedChar(c))
                {
                    num2 += 1;
                }
            }
            if (!alwaysCreate && num == 0 && num2 == 0)
            {
                return bytes;
            }
            byte[] array = new byte[count + num2 * 2];
            int num3 = 0;
            for (int j = 0; j < count; j += 1)
            {
                byte b = bytes[offset + j];
                char c2 = (char)b;
                if (IsUnreservedChar(c2))
                {
                    array[num3++] = b;
                }
                else if (c2 == ' ')
                {
                    array[num3++] = 43;
                }
                else
                {
                    array[num3++] = 37;
                    array[num3++] = (byte)ToHexDigit(b >> 4 & 15);
                    array[num3++] = (byte)ToHexDigit(b & 15);
                }
            }
            return array;
        }

        /// <summary>
        /// Maps 0 to 9 onto '0' to '9' and 10 to 15 onto lowercase 'a' to 'f'. The range is not
        /// checked, so callers mask the value to four bits first.
        /// </summary>
        internal static char ToHexDigit(int value)
        {
            if (value <= 9)
            {
                return (char)(value + 48);
            }
            return (char)(value - 10 + 97);
        }

        /// <summary>
        /// Accepts ASCII letters, digits and -_.*!'(). A byte above 127 cast to char is never
        /// accepted, so EncodeBytes always escapes it.
        /// </summary>
        internal static bool IsUnreservedChar(char c)
        {
            if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*')
            {
                return true;
            }
            return c == '!' || c == '\'' || c == '(' || c == ')';
        }

        /// <summary>
        /// Formats each byte with the format string read from StringResources and concatenates the
        /// results; null gives an empty string.
        /// </summary>
        internal static string BytesToHexString(byte[] data)
        {
            if (data != null)
            {
                StringBuilder stringBuilder = new StringBuilder();
                for (int i = 0; i < data.Length; i += 1)
                {
                    stringBuilder.Append(data[i].ToString(StringResources.ReadString(20550)));
                }
                return stringBuilder.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Parses each pair of characters as one hex byte. Example: "0aff" gives {0x0a, 0xff}. An
        /// odd final character is ignored, and a non-hex pair throws a FormatException.
        /// </summary>
        internal static byte[] HexStringToBytes(string text)
        {
            byte[] array = new byte[text.Length / 2];
            for (int i = 0; i < array.Length; i += 1)
            {
                array[i] = byte.Parse(text.Substring(i * 2, 2), NumberStyles.HexNumber);
            }
            return array;
        }

        /// <summary>
        /// An index outside either array, or a null array, is caught and reported as unequal. A
        /// count of zero returns true.
        /// </summary>
        internal static bool SegmentsEqual(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
        {
            try
            {
                for (int i = 0; i < count; i += 1)
                {
                    if (first[firstOffset + i] != second[secondOffset + i])
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// The first pass totals the lengths so the output is allocated once. A null element
        /// throws, since nothing here catches it.
        /// </summary>
        internal static byte[] ConcatenateArrays(byte[][] arrays)
        {
            int length = 0;
            foreach (byte[] array in arrays)
            {
                length += array.Length;
            }
            byte[] array2 = new byte[length];
            int j = 0;
            foreach (byte[] array3 in arrays)
            {
                Array.Copy(array3, 0, array2, j, array3.Length);
                j += array3.Length;
            }
            return array2;
        }

        /// <summary>
        /// Copies the bytes at indices 0, 2, 4 and so on. Example: {1,2,3,4,5} gives {1,3}, so a
        /// final odd byte is dropped.
        /// </summary>
        internal static byte[] TakeEvenIndexedBytes(byte[] data)
        {
            byte[] array = new byte[data.Length / 2];
            for (int i = 0; i < array.Length; i += 1)
            {
                array[i] = data[i * 2];
            }
            return array;
        }

        /// <summary>
        /// Appends a separator after every chunk, then trims the last one. Example: ("abcdefg",
        /// "-", 3) builds "abc-def-g-" and returns "abc-def-g". Empty text gives an empty string.
        /// </summary>
        internal static string ChunkWithSeparator(string text, string separator, int chunkSize)
        {
            int i = 0;
            string result = string.Empty;
            while (i < text.Length)
            {
                result += text.Substring(i, Math.Min(chunkSize, text.Length - i)) + separator;
                i += chunkSize;
            }
            if (result.EndsWith(separator))
            {
                result = result.Substring(0, result.Length - separator.Length);
            }
            return result;
        }

        /// <summary>
        /// head receives the first index bytes and tail the rest. An index of 0 gives an empty
        /// head, and an index beyond data.Length makes Array.Copy throw.
        /// </summary>
        internal static void SplitBytesAt(byte[] data, out byte[] head, out byte[] tail, int index)
        {
            head = new byte[index];
            Array.Copy(data, 0, head, 0, index);
            tail = new byte[data.Length - index];
            Array.Copy(data, index, tail, 0, tail.Length);
        }

        /// <summary>
        /// Returns the text unchanged when SubstitutionFrom does not occur; otherwise it replaces
        /// every occurrence.
        /// </summary>
        internal static string ApplySubstitutions(string text)
        {
            if (text.IndexOf(SubstitutionFrom) != -1)
            {
                return text.Replace(SubstitutionFrom, SubstitutionTo);
            }
            return text;
        }

        /// <summary>
        /// Turns every SubstitutionTo back into SubstitutionFrom, including any that were in the
        /// text before ApplySubstitutions ran.
        /// </summary>
        internal static string RevertSubstitutions(string text)
        {
            return text.Replace(SubstitutionTo, SubstitutionFrom);
        }

        /// <summary>
        /// Bitwise NOT of each byte in place, the same operation as InvertBytes.
        /// </summary>
        internal static void ComplementBytes(byte[] data)
        {
            for (int i = 0; i < data.Length; i += 1)
            {
                data[i] = (byte)~data[i];
            }
        }
    }
}
