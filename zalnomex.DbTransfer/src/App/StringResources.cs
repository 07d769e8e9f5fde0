/*
 * Loads a second resource byte array in the same way as BlobReader. ReadString decodes a
 * length-prefixed string from it, using the same one-, two- or four-byte prefix as
 * BlobReader.CopyBlock.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace App
{
	internal sealed class StringResources
	{
		internal static readonly byte[] Data;

		static StringResources()
		{
			if (Data == null)
			{
				string text = "RGJUcmFuc2ZlciQ=";
				byte[] bytes = Convert.FromBase64String(text);
				text = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
				Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(text);
				Data = AssemblyKeyHelper.ReadWithFallback(97L, manifestResourceStream);
			}
		}

		internal static string ReadString(int offset)
		{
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
			if (length < 1)
			{
				return string.Empty;
			}
			// The prefix gives a byte count, decoded as UTF-16 little-endian. The result is
			// interned, so repeated reads of one offset return the same instance.
			string value = Encoding.Unicode.GetString(Data, offset, length);
			return string.Intern(value);
		}
	}
}
