/*
 * Serializes an object graph as indented XAML into a file through XamlWriter.Save.
 */
using System.Xml;
using System.Windows.Markup;

namespace zalnomex.DbTransfer.Extensions
{
	public static class XamlWriterExtensions
	{
		public static void SaveToFile(string filePath, object value)
		{
			XmlWriter xmlWriter = null;
			try
			{
				XmlWriterSettings settings = new XmlWriterSettings
				{
					Indent = true
				};
				xmlWriter = XmlWriter.Create(filePath, settings);
				global::System.Windows.Markup.XamlWriter.Save(value, xmlWriter);
			}
			finally
			{
				// The writer is closed even if Save throws. It stays null only when
				// XmlWriter.Create itself failed.
				if (xmlWriter != null)
				{
					xmlWriter.Close();
				}
			}
		}
	}
}
