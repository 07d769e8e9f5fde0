using System;

using App;
using zalnomex.DbTransfer.Connectors;
using zalnomex.DbTransfer.Shared.Exceptions;
using zalnomex.DbTransfer.Shared.Model;
using zalnomex.DbTransfer.Shared.Tools.Tasks;

namespace zalnomex.DbTransfer.Transfer
{
	/// <summary>
	/// Runs one transfer in order: LoadData fills the transfer set that WriteData later maps and
	/// writes. Once cancelled, an instance does no further loading or writing.
	/// </summary>
	public class TransferManager : IDisposable
	{
		readonly TransferSettings _Settings;
		bool _Cancelled = false;
		TransferSet _TransferSet;

		public TransferManager(TransferSettings settings)
		{
			this._Settings = settings;

			// Both connectors are created and configured here, before they are registered for
			// progress below.
			this._Settings.SourceConnector = this._Settings.Source.CreateConnector();
			this._Settings.Source.Configure(this._Settings.SourceConnector, this._Settings.SourceConfig);

			this._Settings.DestinationConnector = this._Settings.Destination.CreateConnector();
			this._Settings.Destination.Configure(this._Settings.DestinationConnector, this._Settings.DestinationConfig);

			MainApplication.MainWindow.RegisterProgress(this, BlobReader.ReadDouble(1120));
			MainApplication.MainWindow.RegisterProgress(this._Settings.SourceConnector, BlobReader.ReadDouble(1128));
			MainApplication.MainWindow.RegisterProgress(this._Settings.DestinationConnector, BlobReader.ReadDouble(1136));

			Telerik.Windows.Controls.ZalnomexWindow.Alert(this._Settings.Mapping.Notice);
		}

		public bool IsCancelled
		{
			get
			{
				return this._Cancelled;
			}
		}

		/// <summary>
		/// The flag is never reset. Only tasks that exist are stopped, so cancelling before any
		/// task starts just sets the flag.
		/// </summary>
		public void Cancel()
		{
			this._Cancelled = true;

			if (this._Settings.Source.Task != null)
				this._Settings.Source.Task.Cancel();

			if (this._Settings.Destination.Task != null)
				this._Settings.Destination.Task.Cancel();
		}

		public void LoadData()
		{
			if (this._Cancelled) return;

			MainApplication.ShowStatusMessage(string.Format(Messages.UI_Transfer_LoadDataSource, this._Settings.Source.ConnectorInfo.Name));
			this._TransferSet = this._Settings.SourceConnector.LoadData(this._Settings.Mapping);
			MainApplication.ShowStatusMessage("");
		}

		public void ValidateTransfer()
		{
			TaskProgress progress = null;
			TransferValidationResult result = null;

			MainApplication.ShowStatusMessage(string.Format(Messages.UI_Transfer_ValidateData));
			MainApplication.ShowStatusMessage("");

			progress = new TaskProgress();
			progress.Info(string.Format(Messages.UI_Progress_ValidatingDataInformation));
			progress.Title = string.Format(Messages.UI_Transfer_ValidateData);
			progress.Step = BlobReader.ReadDouble(1100);
			progress.Owner = this;

			MainApplication.MainWindow.SwitchProgressView(progress);

			// If validation reports any error, it throws and the progress status is not set to Ok.
			result = this._Settings.DestinationConnector.Validate(this._Settings.SourceConnector, this._Settings.Mapping);

			if (result.HasErrors)
			{
				throw new zalnomex.DbTransfer.Shared.Exceptions.TransferValidationResultException(result);
			}

			progress.Status = TaskStatus.Ok;
		}

		public void WriteData()
		{
			if (this._Cancelled) return;

			// The mapping is applied to the loaded set in place before it is written.
			this._Settings.Mapping.Apply(this._TransferSet, this._Settings.SourceOptions, this._Settings.DestinationOptions);

			MainApplication.ShowStatusMessage(string.Format(Messages.UI_Transfer_WriteDataDestination, this._Settings.Destination.ConnectorInfo.Name));
			
			this._Settings.DestinationConnector.WriteData(this._TransferSet);
			
			MainApplication.ShowStatusMessage("");
		}

		/// <summary>
		/// Only the loaded set is released here.
		/// </summary>
		public void Dispose()
		{
			this._TransferSet = null;
		}
	}
}
