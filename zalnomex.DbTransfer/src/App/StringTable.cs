/*
 * Holds fourteen strings, each fetched once through StringResources.ReadString with its own offset
 * when the class is first touched, in declaration order. The fields are writable statics, so a
 * value assigned to one is what every later reader sees.
 */
namespace App
{
	internal sealed class StringTable
	{
		internal static string StringResource01 = StringResources.ReadString(28155);

		internal static string StringResource02 = StringResources.ReadString(28287);

		internal static string StringResource03 = StringResources.ReadString(28356);

		internal static string StringResource04 = StringResources.ReadString(28638);

		internal static string StringResource05 = StringResources.ReadString(28669);

		internal static string StringResource06 = StringResources.ReadString(28728);

		internal static string StringResource07 = StringResources.ReadString(28799);

		internal static string StringResource08 = StringResources.ReadString(8639);

		internal static string StringResource09 = StringResources.ReadString(28812);

		internal static string StringResource10 = StringResources.ReadString(28823);

		internal static string StringResource11 = StringResources.ReadString(28886);

		internal static string StringResource12 = StringResources.ReadString(28959);

		internal static string StringResource13 = StringResources.ReadString(28968);

		internal static string StringResource14 = StringResources.ReadString(29029);

		/// <summary>
		/// Every member is static, so an instance holds nothing.
		/// </summary>
		public StringTable()
		{
		}
	}
}
