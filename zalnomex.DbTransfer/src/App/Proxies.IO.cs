using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;

namespace App
{
    // One-line forwards to stream, file, path, XML, IDisposable and collection members. A ref
    // parameter stands for the instance a member of a value type is called on.

    internal static class CacheHolder
    {
        /// <summary>
        /// Directory.Exists returns false instead of throwing for a null, empty or unreachable
        /// path.
        /// </summary>
        internal static bool Invoke(string path) { return Directory.Exists(path); }
    }

    internal static class FileOpener
    {
        /// <summary>
        /// The caller owns the returned stream, and the file stays open for reading until it is
        /// disposed.
        /// </summary>
        internal static FileStream Invoke(string path) { return File.OpenRead(path); }
    }

    internal static class Holder065
    {
        /// <summary>
        /// ToArray copies only the bytes up to Length, not the whole internal buffer, and still
        /// works after the stream is closed.
        /// </summary>
        internal static byte[] Invoke(MemoryStream stream) { return stream.ToArray(); }
        internal static byte[] Call(MemoryStream stream) { return stream.ToArray(); }
    }

    internal static class Holder109
    {
        /// <summary>
        /// No exception is thrown when the file is absent, but a missing directory does throw.
        /// </summary>
        internal static void Invoke(string path) { File.Delete(path); }
    }

    internal static class Holder114
    {
        /// <summary>
        /// If path2 is rooted, Path.Combine returns path2 alone and path1 is dropped.
        /// </summary>
        internal static string Invoke(string path1, string path2) { return Path.Combine(path1, path2); }
    }

    internal static class JobHolder
    {
        /// <summary>
        /// The pattern is matched against file names only, and a null pattern throws.
        /// </summary>
        internal static string[] Invoke(string path, string searchPattern) { return Directory.GetFiles(path, searchPattern); }
    }

    internal static class ReleaseHolder
    {
        /// <summary>
        /// Closing the writer also closes the stream it wraps.
        /// </summary>
        internal static void Invoke(BinaryWriter writer) { writer.Close(); }
    }

    internal static class Sentinel014
    {
        internal static void Invoke(BinaryWriter writer, byte[] buffer) { writer.Write(buffer); }
    }

    internal static class Sentinel017
    {
        internal static void Call(XmlWriter writer, string localName, string value) { writer.WriteAttributeString(localName, value); }
    }

    internal static class Sentinel080
    {
        /// <summary>
        /// The writer wraps output and closes it when the writer is closed. Strings are written
        /// length-prefixed in the given encoding.
        /// </summary>
        internal static BinaryWriter Create(Stream output, Encoding encoding) { return new BinaryWriter(output, encoding); }
    }

    internal static class Sentinel086
    {
        internal static string Invoke() { return System.Windows.Forms.Application.ExecutablePath; }
    }

    internal static class Sentinel142
    {
        internal static MemoryStream Create() { return new MemoryStream(); }
        internal static MemoryStream Invoke() { return new MemoryStream(); }
    }

    internal static class SharedHolder104
    {
        /// <summary>
        /// Writes four bytes, least significant first.
        /// </summary>
        internal static void Invoke(BinaryWriter writer, int value) { writer.Write(value); }
    }

    internal static class SharedHolder65
    {
        internal static void Call(XmlWriter writer) { writer.WriteEndElement(); }
    }

    internal static class SharedHolder66
    {
        /// <summary>
        /// Closing the returned writer leaves output open unless settings.CloseOutput is true.
        /// </summary>
        internal static XmlWriter Invoke(Stream output, XmlWriterSettings settings) { return XmlWriter.Create(output, settings); }
    }

    internal static class SharedHolder71
    {
        internal static void Invoke(IDisposable value) { value.Dispose(); }
        internal static void Call(IDisposable value) { value.Dispose(); }
    }

    internal static class SingletonHolder101
    {
        /// <summary>
        /// Throws NotSupportedException for a stream that cannot seek.
        /// </summary>
        internal static long Call(Stream stream) { return stream.Length; }
    }

    internal static class SingletonHolder102
    {
        /// <summary>
        /// Writes a 7-bit encoded length prefix before the encoded characters, so a reader must use
        /// the matching string read.
        /// </summary>
        internal static void Invoke(BinaryWriter writer, string value) { writer.Write(value); }
    }

    internal static class SingletonHolder11
    {
        /// <summary>
        /// May return fewer bytes than count, and zero means end of stream, so callers must loop
        /// until they have what they need.
        /// </summary>
        internal static int Call(Stream stream, byte[] buffer, int offset, int count) { return stream.Read(buffer, offset, count); }
    }

    internal static class SingletonHolder74
    {
        internal static void Call(XmlWriter writer) { writer.Close(); }
    }

    internal static class StartElementHolder
    {
        internal static void Call(XmlWriter writer, string localName) { writer.WriteStartElement(localName); }
    }

    internal static class StaticHolder0502
    {
        internal static void Invoke(BinaryWriter writer, byte value) { writer.Write(value); }
    }

    internal static class StaticHolder072
    {
        /// <summary>
        /// Pushes buffered output to the stream without closing any open element or the writer.
        /// </summary>
        internal static void Call(XmlWriter writer) { writer.Flush(); }
    }

    internal static class StaticHolder085
    {
        internal static XmlReader Invoke(Stream input) { return XmlReader.Create(input); }
    }

    internal static class StaticHolder1303
    {
        internal static string Invoke(string path) { return Path.GetDirectoryName(path); }
    }

    internal static class StaticHolder1373
    {
        internal static string Invoke(string path) { return Path.GetFileNameWithoutExtension(path); }
    }

    internal static class Holder020
    {
        /// <summary>
        /// Indexer assignment adds or replaces, so a duplicate key overwrites the old value instead
        /// of throwing as Add would.
        /// </summary>
        internal static void Call(IDictionary dictionary, object key, object value) { dictionary[key] = value; }
    }

    internal static class Holder075
    {
        /// <summary>
        /// Same overwrite rule as the IDictionary form: a duplicate key replaces the value.
        /// </summary>
        internal static void Invoke(Hashtable table, object key, object value) { table[key] = value; }
        internal static void Call(Hashtable table, object key, object value) { table[key] = value; }
    }

    internal static class Holder105
    {
        internal static object Invoke(ref DictionaryEntry entry) { return entry.Value; }
    }

    internal static class ReaderHolder
    {
        internal static object Invoke(ref DictionaryEntry entry) { return entry.Key; }
    }

    internal static class Sentinel087
    {
        internal static int Call(ArrayList list) { return list.Count; }
    }

    internal static class SentinelHolderBravo
    {
        internal static IDictionaryEnumerator Call(Hashtable table) { return table.GetEnumerator(); }
    }

    internal static class SharedHolder07
    {
        internal static ArrayList Invoke() { return new ArrayList(); }
    }

    internal static class SharedHolder130
    {
        internal static IDictionaryEnumerator Call(IDictionary dictionary) { return dictionary.GetEnumerator(); }
    }

    internal static class SingletonHolder066
    {
        internal static Hashtable Invoke() { return new Hashtable(); }
    }

    internal static class SingletonHolder87
    {
        /// <summary>
        /// An index outside 0 to Count - 1 throws ArgumentOutOfRangeException.
        /// </summary>
        internal static object Call(ArrayList list, int index) { return list[index]; }
    }

    internal static class StaticHolder012
    {
        /// <summary>
        /// Valid only after MoveNext has returned true.
        /// </summary>
        internal static object Call(IEnumerator enumerator) { return enumerator.Current; }
    }

    internal static class StaticHolder0392
    {
        internal static bool Call(IEnumerator enumerator) { return enumerator.MoveNext(); }
    }

    internal static class StaticHolder054
    {
        /// <summary>
        /// Returns the index at which the value was placed. For example, the first Add on an empty
        /// list returns 0.
        /// </summary>
        internal static int Call(ArrayList list, object value) { return list.Add(value); }
    }

    internal static class StaticHolder0682
    {
        internal static IEnumerator Call(IEnumerable items) { return items.GetEnumerator(); }
    }
}
