/*
 * Turns exceptions reported by ExceptionLogger into an error dialog. Initialize subscribes
 * ExceptionHandlerOnExceptionThrown to ExceptionLogger.ExceptionThrown; the handler sets the
 * event's ShouldLog and ShouldDisplay flags from BlobReader values and passes the exception to
 * HandleException, which builds the details text with GetExceptionDetails and hands message and
 * details to ShowExceptionDialog for display on the UI thread. Every method catches any failure,
 * passes it with its local values to an ExceptionLogger report call and rethrows it unchanged.
 */
using System;
using App;
using zalnomex.DbTransfer.UserInterface.Mvvm;
using zalnomex.DbTransfer.UserInterface.Views;

namespace zalnomex.DbTransfer.Tools
{
	public static class ExceptionHelper
	{
		/// <summary>
		/// Carries message and details so the dialog call fits a parameterless Action that can be
		/// sent to the UI thread.
		/// </summary>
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
					exceptionDialog = new ExceptionDialog(this.Message, this.Details);
					exceptionDialog.ShowDialog();
				}
				catch (System.Exception e)
				{
					// exceptionDialog is still null here when the constructor failed; throw; keeps
					// the original stack trace.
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
				sb = new System.Text.StringBuilder();
				sb.Append(ExceptionHelper.GetExceptionDetails(exception));
				sb.AppendLine();
				sb.AppendLine();
				// This resource text stays the message when the reported object is null or not an
				// Exception.
				text = StringResources.ReadString(2012);
				if (exception is System.Exception)
				{
					text = ((System.Exception)exception).Message;
				}
				ExceptionHelper.ShowExceptionDialog(text, sb.ToString());
			}
			catch (System.Exception e)
			{
				ExceptionLogger.ReportWith3(e, exception, sb, text);
				throw;
			}
		}

		private static void ShowExceptionDialog(string errorMessage, string details)
		{
			try
			{
				ExceptionHelper.ExceptionDialogState state = new ExceptionHelper.ExceptionDialogState();
				state.Message = errorMessage;
				state.Details = details;
				UITools.InvokeOnUiThread(new System.Action(state.ShowDialog));
			}
			catch (System.Exception e)
			{
				ExceptionLogger.ReportWith2(e, errorMessage, details);
				throw;
			}
		}

		public static void Initialize()
		{
			try
			{
				// Each call adds another subscription, so calling Initialize twice shows every
				// reported exception twice.
				ExceptionLogger.ExceptionThrown += new ExceptionThrownEventHandler(ExceptionHelper.ExceptionHandlerOnExceptionThrown);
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
				// Both flags are set on the event arguments before the dialog is shown.
				args.ShouldLog = (BlobReader.ReadInt32(256) != 0);
				args.ShouldDisplay = (BlobReader.ReadInt32(260) != 0);
				ExceptionHelper.HandleException(args.Exception);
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
				stringBuilder = new System.Text.StringBuilder();
				assemblyBuildInfo = AssemblyBuildInfo.GetBuildInfo(typeof(Program));
				stringBuilder.AppendFormat(StringResources.ReadString(2041), System.DateTime.Now, assemblyBuildInfo.ToString());
				stringBuilder.AppendLine();
				stringBuilder.AppendLine();
				if (exceptionObject == null)
				{
					stringBuilder.Append(StringResources.ReadString(2132));
				}
				else if (exceptionObject is System.Exception)
				{
					exception = (exceptionObject as System.Exception);
					level = BlobReader.ReadInt32(264);
					// Walks the InnerException chain outermost first, one block per exception;
					// level starts at one BlobReader value and grows by another each step, so an
					// exception with one inner exception gives two numbered blocks.
					while (exception != null)
					{
						stringBuilder.Append(string.Format(StringResources.ReadString(2185), level));
						stringBuilder.Append(StringResources.ReadString(2240));
						stringBuilder.Append(exception.ToString());
						stringBuilder.Append(StringResources.ReadString(2240));
						exception = exception.InnerException;
						level += BlobReader.ReadInt32(268);
					}
				}
				else
				{
					// Any other object is written with its own ToString.
					stringBuilder.Append(exceptionObject.ToString());
				}
				result = stringBuilder.ToString();
			}
			catch (System.Exception e)
			{
				ExceptionLogger.ReportWith5(e, exceptionObject, stringBuilder, assemblyBuildInfo, exception, level);
				throw;
			}
			return result;
		}
	}
}
