/*
 * Loads one byte array from a manifest resource of the executing assembly, named by a
 * base64-encoded string, through AssemblyKeyHelper.ReadWithFallback. The static constructor runs
 * once, before first use. After that, the static readers pull typed values out of the array at
 * caller-given offsets using BitConverter, which follows the machine's byte order.
 */
using System;
using System.IO;
using System.Reflection;

namespace App
{
	internal sealed class BlobReader
	{
		internal static readonly byte[] Data;

		internal readonly int BaseOffset;

		static BlobReader()
		{
			if (Data == null)
			{
				string text = "RGJUcmFuc2ZlciU=";
				byte[] bytes = Convert.FromBase64String(text);
				text = global::System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
				global::System.IO.Stream manifestResourceStream = global::System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(text);
				Data = AssemblyKeyHelper.ReadWithFallback(97L, manifestResourceStream);
			}
		}

		internal static int ReadInt32(int offset)
		{
			return BitConverter.ToInt32(Data, offset);
		}

		internal static long ReadInt64(int offset)
		{
			return BitConverter.ToInt64(Data, offset);
		}

		internal static float ReadSingle(int offset)
		{
			return BitConverter.ToSingle(Data, offset);
		}

		internal static double ReadDouble(int offset)
		{
			return BitConverter.ToDouble(Data, offset);
		}

		internal static void CopyBlock(global::System.Array destination, int offset)
		{
			// A length prefix comes first. If the top bit is clear, one byte holds 0–127. If the
			// top bits are 10, two bytes hold a 14-bit length. If they are 11, four bytes hold a
			// 30-bit length. For example, bytes 0x81 0x02 give (1 << 8) | 2 = 258, with the data
			// starting two bytes later.
			int length = 0;
			if ((Data[offset] & 128) == 0)
			{
				length = Data[offset];
				offset++;
			}
			else if ((Data[offset] & 64) == 0)
			{
				length = (Data[offset] & -129) << 8;
				length |= Data[offset + 1];
				offset += 2;
			}
			else
			{
				length = (Data[offset] & -193) << 24;
				length |= Data[offset + 1] << 16;
				length |= Data[offset + 2] << 8;
				length |= Data[offset + 3];
				offset += 4;
			}
			// The length counts bytes, as Buffer.BlockCopy does. A zero length copies nothing.
			if (length >= 1)
			{
				global::System.Buffer.BlockCopy(Data, offset, destination, 0, length);
			}
		}
	}
}
