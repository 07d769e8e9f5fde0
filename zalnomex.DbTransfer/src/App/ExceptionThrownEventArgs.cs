namespace App
{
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
}
