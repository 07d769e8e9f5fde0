using System;
using App;
using zalnomex.DbTransfer.Shared;
using zalnomex.DbTransfer.Tools;
using zalnomex.DbTransfer.UserInterface;
using zalnomex.DbTransfer.UserInterface.Views;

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

		public StringTable()
		{
		}
	}

	internal class AssemblyInfoAttribute : System.Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}

	public sealed class ExceptionThrownEventArgs : System.EventArgs
	{
		internal bool IsSuppressedValue;

		internal bool ShouldDisplayValue;

		internal bool ShouldLogValue;

		internal System.Exception ExceptionValue;

		internal static bool LoggingEnabledValue;

		internal static bool DialogEnabledValue;

		public string SourceName;

		public string DisplayText;

		public string ReportText;

		public bool IsSuppressed
		{
			get
			{
				return this.IsSuppressedValue;
			}
		}

		/// <summary>
		/// Per-event flags; the handler in ExceptionHelper overwrites both on every raised event.
		/// </summary>
		public bool ShouldDisplay
		{
			get
			{
				return this.ShouldDisplayValue;
			}
			set
			{
				this.ShouldDisplayValue = value;
			}
		}

		public bool ShouldLog
		{
			get
			{
				return this.ShouldLogValue;
			}
			set
			{
				this.ShouldLogValue = value;
			}
		}

		public System.Exception Exception
		{
			get
			{
				return this.ExceptionValue;
			}
		}

		public bool LoggingEnabled
		{
			get
			{
				return ExceptionThrownEventArgs.LoggingEnabledValue;
			}
			set
			{
				ExceptionThrownEventArgs.LoggingEnabledValue = value;
			}
		}

		public bool DialogEnabled
		{
			get
			{
				return ExceptionThrownEventArgs.DialogEnabledValue;
			}
			set
			{
				ExceptionThrownEventArgs.DialogEnabledValue = value;
			}
		}

		/// <summary>
		/// These two flags are static, so the setters below change them for every event, not only
		/// this one.
		/// </summary>
		static ExceptionThrownEventArgs()
		{
			ExceptionThrownEventArgs.LoggingEnabledValue = (BlobReader.ReadInt32(19572) != 0);
			ExceptionThrownEventArgs.DialogEnabledValue = (BlobReader.ReadInt32(19576) != 0);
		}

		public ExceptionThrownEventArgs()
		{
		}
	}

	internal sealed class AssemblyResolver
	{
		private static readonly System.Reflection.Assembly loadedAssembly;

		/// <summary>
		/// Both handlers are hooked before loadedAssembly is assigned, so a resolve request raised
		/// while it is still being loaded reaches ResolveKnownAssembly while the field is null.
		/// </summary>
		static AssemblyResolver()
		{
			StaticHolder106.Invoke(PinHolder.InvokeStatic(), new System.ResolveEventHandler(AssemblyResolver.ResolveKnownAssembly));
			StaticHolder39.Invoke(PinHolder.InvokeStatic(), new System.ResolveEventHandler(AssemblyResolver.ResolveEmbeddedAssembly));
			System.Reflection.Assembly assembly = SingletonHolder35.InvokeStatic();
			string name = AssemblyResolver.GetBaseName(assembly);
			AssemblyResolver.loadedAssembly = Holder107.InvokeStatic(name);
		}

		public AssemblyResolver()
		{
		}

		/// <summary>
		/// The body is empty on purpose: calling this static method forces the static constructor
		/// to run, so both resolve handlers are hooked before any bundled library is needed. An
		/// exception from that constructor is reported here and rethrown.
		/// </summary>
		internal static void EnsureInitialized()
		{
			try
			{
			}
			catch (System.Exception e)
			{
				ExceptionLogger.Report(e);
				throw;
			}
		}

		private static System.Reflection.Assembly ResolveEmbeddedAssembly(object sender, System.ResolveEventArgs args)
		{
			System.Reflection.Assembly assembly = null;
			string text = null;
			System.IO.Stream stream = null;
			byte[] array = null;
			System.Reflection.Assembly result;
			try
			{
				assembly = SingletonHolder35.InvokeStatic();
				text = AssemblyResolver.GetBaseName(assembly);
				// Only a request naming this assembly's own base name is served from its stream;
				// every other name gets null so other resolvers can try.
				if (StringEquality.Invoke(ResolveArgsName.Invoke(args), text))
				{
					stream = Sentinel002.Invoke(assembly, text);
					array = AssemblyKeyHelper.ReadWithFallback(97L, stream);
					result = Holder050.InvokeStatic(array);
				}
				else
				{
					result = null;
				}
			}
			catch (System.Exception ex)
			{
				// Each catch in these files hands the exception and every local to
				// ExceptionLogger, then uses a bare throw so the original stack trace is kept.
				ExceptionLogger.ReportWith6(ex, sender, args, assembly, text, stream, array);
				throw;
			}
			return result;
		}

		private static string GetBaseName(System.Reflection.Assembly assembly)
		{
			string text = null;
			int index = 0;
			string result;
			try
			{
				text = SharedHolder31.Invoke(assembly);
				index = Sentinel040.Invoke(text, ',');
				// A negative index leaves the name whole; otherwise it is cut at that position.
				if (index >= 0)
				{
					text = Holder045.Invoke(text, 0, index);
				}
				result = StaticHolder1203.InvokeStatic(text, '&');
			}
			catch (System.Exception ex)
			{
				ExceptionLogger.ReportWith3(ex, assembly, text, index);
				throw;
			}
			return result;
		}

		private static System.Reflection.Assembly ResolveKnownAssembly(object sender, System.ResolveEventArgs args)
		{
			string text = null;
			System.Reflection.Assembly result = null;
			string[] array = null;
			int i = 0;
			try
			{
				if (AssemblyResolver.loadedAssembly != null)
				{
					array = Sentinel083.Invoke(AssemblyResolver.loadedAssembly);
					// Returns loadedAssembly for the first listed name that matches the request;
					// an empty list or no match gives null.
					for (i = 0; i < array.Length; i++)
					{
						text = array[i];
						if (SingletonHolder083.InvokeStatic(text, ResolveArgsName.Invoke(args)))
						{
							result = AssemblyResolver.loadedAssembly;
							return result;
						}
					}
					return null;
				}
				// Reached only when loadedAssembly is null, so this always returns null and the
				// request falls through to other handlers.
				return AssemblyResolver.loadedAssembly;
			}
			catch (System.Exception ex)
			{
				ExceptionLogger.ReportWith6(ex, sender, args, text, result, array, i);
				throw;
			}
		}
	}
}
namespace zalnomex.DbTransfer
{
	public static class Constants
	{
		public static readonly System.Uri Url_Purchase = SharedHolder138.InvokeStatic(StringResources.ReadString(1457));

		public static readonly System.Uri Url_Company = SharedHolder138.InvokeStatic(StringResources.ReadString(1546));

		public static readonly System.Uri Url_CompanyEmail = SharedHolder138.InvokeStatic(StringResources.ReadString(1613));

		public static readonly System.Uri Url_SupportCenter = SharedHolder138.InvokeStatic(StringResources.ReadString(1676));

		public static readonly System.Uri Url_UpdateCheck = SharedHolder138.InvokeStatic(StringResources.ReadString(1751));

		public static readonly System.Uri Url_Update = SharedHolder138.InvokeStatic(StringResources.ReadString(1842));

		public static readonly System.Uri Url_Contact = SharedHolder138.InvokeStatic(StringResources.ReadString(1937));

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
namespace zalnomex.DbTransfer.Tools
{
	public static class ExceptionHelper
	{
		private sealed class ExceptionDialogState
		{
			public string Message;

			public string Details;

			public ExceptionDialogState()
			{
			}

			public void ShowDialog()
			{
				ExceptionDialog exceptionDialog = null;
				try
				{
					exceptionDialog = ChartHolder.InvokeStatic(this.Message, this.Details);
					bool? dialogResult = DialogResultGetter.Invoke(exceptionDialog);
				}
				catch (System.Exception e)
				{
					ExceptionLogger.ReportWith2(e, this, exceptionDialog);
					throw;
				}
			}
		}

		public static void HandleException(object exception)
		{
			System.Text.StringBuilder sb = null;
			string text = null;
			try
			{
				sb = SingletonHolder58.InvokeStatic();
				SingletonHolder100.Invoke(sb, StaticHolder47.InvokeStatic(exception));
				LabelHolder.Invoke(sb);
				LabelHolder.Invoke(sb);
				// This default text is kept when the argument is not an Exception, for example
				// null or a plain object.
				text = StringResources.ReadString(2012);
				if (exception is System.Exception)
				{
					text = StaticHolder0882.Invoke((System.Exception)exception);
				}
				ExceptionHelper.ShowExceptionDialog(text, SharedHolder03.Invoke(sb));
			}
			catch (System.Exception e)
			{
				ExceptionLogger.ReportWith3(e, exception, sb, text);
				throw;
			}
		}

		private static void ShowExceptionDialog(string errorMessage, string record)
		{
			try
			{
				// Message and details travel in this object because the action marshalled to the
				// user-interface thread takes no arguments.
				ExceptionHelper.ExceptionDialogState state = new ExceptionHelper.ExceptionDialogState();
				state.Message = errorMessage;
				state.Details = record;
				UiDispatcher.InvokeStatic(new System.Action(state.ShowDialog));
			}
			catch (System.Exception e)
			{
				ExceptionLogger.ReportWith2(e, errorMessage, record);
				throw;
			}
		}

		public static void Initialize()
		{
			try
			{
				ExceptionLogger.ExceptionThrown += new StatusChangedHandler(ExceptionHelper.ExceptionHandlerOnExceptionThrown);
			}
			catch (System.Exception e)
			{
				ExceptionLogger.Report(e);
				throw;
			}
		}

		public static void ExceptionHandlerOnExceptionThrown(object sender, ExceptionThrownEventArgs args)
		{
			try
			{
				// Set before the exception is passed on, so whatever runs next already sees the
				// per-event log and display choice.
				args.ShouldLog = (BlobReader.ReadInt32(256) != 0);
				args.ShouldDisplay = (BlobReader.ReadInt32(260) != 0);
				SharedHolder73.InvokeStatic(args.Exception);
			}
			catch (System.Exception e)
			{
				ExceptionLogger.ReportWith2(e, sender, args);
				throw;
			}
		}

		public static string GetExceptionDetails(object exceptionObject)
		{
			System.Text.StringBuilder stringBuilder = null;
			AssemblyBuildInfo assemblyBuildInfo = null;
			System.Exception exception = null;
			int level = 0;
			string result;
			try
			{
				stringBuilder = SingletonHolder58.InvokeStatic();
				assemblyBuildInfo = TranslatorHolder.InvokeStatic(TypeResolver.InvokeStatic(typeof(Program).TypeHandle));
				// The build version heads the report, ahead of any error text.
				SingletonHolder76.Invoke(stringBuilder, StringResources.ReadString(2041), SingletonHolder048.InvokeStatic(), SharedHolder03.Invoke(assemblyBuildInfo));
				LabelHolder.Invoke(stringBuilder);
				LabelHolder.Invoke(stringBuilder);
				// Three cases: null gives a fixed text, an Exception gives its whole chain,
				// anything else gives its string form.
				if (exceptionObject == null)
				{
					SingletonHolder100.Invoke(stringBuilder, StringResources.ReadString(2132));
				}
				else if (exceptionObject is System.Exception)
				{
					exception = (exceptionObject as System.Exception);
					// The level starts from a stored value and grows by a stored step per nested
					// error, so the outermost error is listed first and each inner one follows
					// with the next number.
					level = BlobReader.ReadInt32(264);
					while (exception != null)
					{
						SingletonHolder100.Invoke(stringBuilder, MessageFormatter.InvokeStatic(StringResources.ReadString(2185), level));
						SingletonHolder100.Invoke(stringBuilder, StringResources.ReadString(2240));
						SingletonHolder100.Invoke(stringBuilder, SharedHolder03.Invoke(exception));
						SingletonHolder100.Invoke(stringBuilder, StringResources.ReadString(2240));
						// The loop ends when this returns null, so one pass is made per nested
						// error.
						exception = SingletonHolder014.Invoke(exception);
						level += BlobReader.ReadInt32(268);
					}
				}
				else
				{
					SingletonHolder100.Invoke(stringBuilder, SharedHolder03.Invoke(exceptionObject));
				}
				result = SharedHolder03.Invoke(stringBuilder);
			}
			catch (System.Exception exception2)
			{
				ExceptionLogger.ReportWith5(exception2, exceptionObject, stringBuilder, assemblyBuildInfo, exception, level);
				throw;
			}
			return result;
		}
	}
}
