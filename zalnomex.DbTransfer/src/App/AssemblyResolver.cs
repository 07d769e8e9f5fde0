namespace App
{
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
