using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace zalnomex.DbTransfer.UserInterface.Controls
{
	/// <summary>
	/// Interaction logic for MessageWindow.xaml
	/// </summary>
	public partial class MessageWindow
	{
		#region Fields

		/// <summary>
		/// Stays null if never set and is returned to the caller as null.
		/// </summary>
		private bool? dontShowAgain;

		/// <summary>
		/// Null until a result is recorded; ShowWindow then reports OK.
		/// </summary>
		private MessageBoxResult? result;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MessageWindow"/> class.
		/// </summary>
		public MessageWindow()
		{
			InitializeComponent();
		}

		#endregion

		#region Properties

		public static DependencyProperty ConfirmationProperty = DependencyProperty.Register("Confirmation", typeof(string), typeof(MessageWindow), new PropertyMetadata(string.Empty));

		public static DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(MessageWindow), new PropertyMetadata(string.Empty));

		public static DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(MessageWindow), new PropertyMetadata(string.Empty));

		public static DependencyProperty MesssageBoxButtonProperty = DependencyProperty.Register("MesssageBoxButton", typeof(MessageBoxButton), typeof(MessageWindow), new PropertyMetadata(MessageBoxButton.OK));

		/// <summary>
		/// The don't-show-again box is shown unless a caller turns it off.
		/// </summary>
		public static DependencyProperty ShowDontShowAgainCheckBoxProperty = DependencyProperty.Register("ShowDontShowAgainCheckBox", typeof(bool), typeof(MessageWindow), new PropertyMetadata(true));

		public string Confirmation
		{
			get { return (string)GetValue(ConfirmationProperty); }
			set { SetValue(ConfirmationProperty, value); }
		}

		public string Header
		{
			get { return (string)GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}

		public string Message
		{
			get { return (string)GetValue(MessageProperty); }
			set { SetValue(MessageProperty, value); }
		}

		public MessageBoxButton MesssageBoxButton
		{
			get { return (MessageBoxButton)GetValue(MesssageBoxButtonProperty); }
			set { SetValue(MesssageBoxButtonProperty, value); }
		}

		public bool ShowDontShowAgainCheckBox
		{
			get { return (bool)GetValue(ShowDontShowAgainCheckBoxProperty); }
			set { SetValue(ShowDontShowAgainCheckBoxProperty, value); }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// The show window.
		/// </summary>
		/// <param name="message">
		/// The message.
		/// </param>
		/// <param name="header">
		/// The header.
		/// </param>
		/// <param name="button">
		/// The button.
		/// </param>
		/// <param name="confirmation">
		/// The confirmation.
		/// </param>
		/// <param name="showDontShowAgainCheckBox">
		/// The show Don't Show Again Check Box.
		/// </param>
		/// <returns>
		/// The show window result.
		/// </returns>
		public static MessageWindowResult ShowWindow(string message, string header, MessageBoxButton button, string confirmation, bool showDontShowAgainCheckBox)
		{
			// Callers on other threads block here until the dialog closes on the UI thread; the
			// recursive call then takes the direct path below. Requires Application.Current to
			// exist.
			if (!Application.Current.Dispatcher.CheckAccess())
			{
				return (MessageWindowResult)Application.Current.Dispatcher.Invoke(new Func<MessageWindowResult>(() => ShowWindow(message, header, button, confirmation, showDontShowAgainCheckBox)));
			}

			var window = new MessageWindow();
			window.Header = header;
			window.Message = message;
			window.MesssageBoxButton = button;
			window.Confirmation = confirmation;
			window.ShowDontShowAgainCheckBox = showDontShowAgainCheckBox;
			// All properties must be set before this call, since OnLoaded copies them into the
			// controls once and later changes are not shown.
			window.ShowDialog();

			// If no button result was recorded, the caller sees OK; dontShowAgain is passed on as
			// it stands, null included.
			return new MessageWindowResult(window.result ?? MessageBoxResult.OK, window.dontShowAgain);
		}

		#endregion

		#region Methods

		/// <summary>
		/// The confirmation check box_ on checked.
		/// </summary>
		/// <param name="sender">
		/// The sender.
		/// </param>
		/// <param name="e">
		/// The e.
		/// </param>
		private void ConfirmationCheckBox_OnChecked(object sender, RoutedEventArgs e)
		{
			this.UpdateButtonStates();
		}

		/// <summary>
		/// The confirmation check box_ on unchecked.
		/// </summary>
		/// <param name="sender">
		/// The sender.
		/// </param>
		/// <param name="e">
		/// The e.
		/// </param>
		private void ConfirmationCheckBox_OnUnchecked(object sender, RoutedEventArgs e)
		{
			this.UpdateButtonStates();
		}

		/// <summary>
		/// The on loaded.
		/// </summary>
		/// <param name="sender">
		/// The sender.
		/// </param>
		/// <param name="e">
		/// The e.
		/// </param>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			this.HeaderIcon.Content = this.Header;
			this.MessageTextBlock.Text = this.Message;

			this.ConfirmationCheckBox.Content = this.Confirmation;
			// Whitespace-only text counts as no confirmation. Hidden rather than Collapsed keeps
			// the row's space, so the layout does not shift.
			this.ConfirmationCheckBox.Visibility = !string.IsNullOrWhiteSpace(this.Confirmation) ? Visibility.Visible : Visibility.Hidden;
			this.DontShowAgainCheckBox.Visibility = this.ShowDontShowAgainCheckBox ? Visibility.Visible : Visibility.Hidden;

			switch (this.MesssageBoxButton)
			{
				case MessageBoxButton.OK:
					this.OkButton.Visibility = Visibility.Visible;
					this.CancelButton.Visibility = Visibility.Hidden;
					this.YesButton.Visibility = Visibility.Hidden;
					this.NoButton.Visibility = Visibility.Hidden;
					break;

				case MessageBoxButton.OKCancel:
					this.OkButton.Visibility = Visibility.Visible;
					this.CancelButton.Visibility = Visibility.Visible;
					this.YesButton.Visibility = Visibility.Hidden;
					this.NoButton.Visibility = Visibility.Hidden;
					break;

				case MessageBoxButton.YesNoCancel:
					this.OkButton.Visibility = Visibility.Hidden;
					this.CancelButton.Visibility = Visibility.Visible;
					this.YesButton.Visibility = Visibility.Visible;
					this.NoButton.Visibility = Visibility.Visible;
					break;

				case MessageBoxButton.YesNo:
					this.OkButton.Visibility = Visibility.Hidden;
					this.CancelButton.Visibility = Visibility.Hidden;
					this.YesButton.Visibility = Visibility.Visible;
					this.NoButton.Visibility = Visibility.Visible;
					break;

				default:
					// Only the four MessageBoxButton values are handled; any other value throws
					// while the window loads.
					throw new InvalidOperationException();
			}

			// Runs after the button visibilities are set, and again on every confirmation toggle,
			// so button states follow the checkbox.
			this.UpdateButtonStates();
		}

		/// <summary>
		/// Keeps the don't-show-again choice, however the window is closed; without the box it
		/// stays null.
		/// </summary>
		private void OnClosing(object sender, CancelEventArgs e)
		{
			if (this.ShowDontShowAgainCheckBox)
				this.dontShowAgain = this.DontShowAgainCheckBox.IsChecked;
		}

		private void CancelButton_OnClick(object sender, RoutedEventArgs e)
		{
			this.CloseWith(MessageBoxResult.Cancel);
		}

		private void OkayButton_OnClick(object sender, RoutedEventArgs e)
		{
			this.CloseWith(MessageBoxResult.OK);
		}

		private void NoButton_OnClick(object sender, RoutedEventArgs e)
		{
			this.CloseWith(MessageBoxResult.No);
		}

		private void YesButton_OnClick(object sender, RoutedEventArgs e)
		{
			this.CloseWith(MessageBoxResult.Yes);
		}

		private void CloseWith(MessageBoxResult buttonResult)
		{
			this.result = buttonResult;
			this.Close();
		}

		/// <summary>
		/// With a confirmation text, OK and Yes stay disabled until its box is checked.
		/// </summary>
		private void UpdateButtonStates()
		{
			bool confirmed = string.IsNullOrWhiteSpace(this.Confirmation) || this.ConfirmationCheckBox.IsChecked == true;
			this.OkButton.IsEnabled = confirmed;
			this.YesButton.IsEnabled = confirmed;
		}

		#endregion
	}
}
