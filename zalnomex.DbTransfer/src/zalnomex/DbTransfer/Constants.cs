using App;

namespace zalnomex.DbTransfer
{
	public static class Constants
	{
		public static readonly System.Uri Url_Purchase = new System.Uri(StringResources.ReadString(1457));

		public static readonly System.Uri Url_Company = new System.Uri(StringResources.ReadString(1546));

		public static readonly System.Uri Url_CompanyEmail = new System.Uri(StringResources.ReadString(1613));

		public static readonly System.Uri Url_SupportCenter = new System.Uri(StringResources.ReadString(1676));

		public static readonly System.Uri Url_UpdateCheck = new System.Uri(StringResources.ReadString(1751));

		public static readonly System.Uri Url_Update = new System.Uri(StringResources.ReadString(1842));

		public static readonly System.Uri Url_Contact = new System.Uri(StringResources.ReadString(1937));

		/// <summary>
		/// A const is copied into every assembly that reads it, so changing it needs those callers
		/// rebuilt.
		/// </summary>
		public const string ApplicationIdentifier = "zalnomex.DbTransfer";

		/// <summary>
		/// The application name that UpdateManager looks for in the update-check records.
		/// </summary>
		public const string ApplicationTypeName = ApplicationIdentifier;

		/// <summary>
		/// Separates the versions in the stored list of ignored updates.
		/// </summary>
		public const string ValueSeparator = ";";

		/// <summary>
		/// Separate the records of the update-check file and the name, version and date in each.
		/// </summary>
		public const string RecordSeparator = "\n";

		public const string ItemSeparator = "|";

		public static System.IFormatProvider CurrentCulture
		{
			get { return System.Globalization.CultureInfo.CurrentCulture; }
		}

#if DEBUG
		public const bool DEBUG = true;
#else
		public const bool DEBUG = false;
#endif
	}
}
