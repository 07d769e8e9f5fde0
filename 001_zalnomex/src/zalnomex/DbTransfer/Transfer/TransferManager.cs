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
			this._Settings.InConnector = this._Settings.InConnectorDetails.DataConnector;
			this._Settings.InConnectorDetails.ApplyParameters(this._Settings.InConnector, this._Settings.InConnectorArguments);

			this._Settings.OutConnector = this._Settings.OutConnectorDetails.DataConnector;
			this._Settings.OutConnectorDetails.ApplyParameters(this._Settings.OutConnector, this._Settings.OutConnectorArguments);

			MainApplication.MainWindow.RegisterProgress(this, BlobReader.ReadDouble(1120));
			MainApplication.MainWindow.RegisterProgress(this._Settings.InConnector, BlobReader.ReadDouble(1128));
			MainApplication.MainWindow.RegisterProgress(this._Settings.OutConnector, BlobReader.ReadDouble(1136));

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
		/// The flag is never reset. A step that is running finishes; LoadData and WriteData do
		/// nothing once the flag is set.
		/// </summary>
		public void Cancel()
		{
			this._Cancelled = true;
		}

		public void LoadData()
		{
			if (this._Cancelled) return;

			MainApplication.ShowStatusMessage(string.Format(Messages.UI_Transfer_LoadDataSource, this._Settings.InConnectorDetails.DisplayName));
			this._TransferSet = this._Settings.InConnector.LoadData(this._Settings.Mapping);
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

			// If validation reports any error, it throws and the progress status is not set to Success.
			result = this._Settings.OutConnector.Validate(this._Settings.InConnector, this._Settings.Mapping);

			if (result.HasErrors)
			{
				throw new zalnomex.DbTransfer.Shared.Exceptions.TransferValidationException(result);
			}

			progress.Status = TaskStatus.Success;
		}

		public void WriteData()
		{
			if (this._Cancelled) return;

			// The mapping is applied to the loaded set in place before it is written.
			this._Settings.Mapping.Apply(this._TransferSet, this._Settings.InConnector.DisplayName, this._Settings.OutConnector.DisplayName);

			MainApplication.ShowStatusMessage(string.Format(Messages.UI_Transfer_WriteDataDestination, this._Settings.OutConnectorDetails.DisplayName));
			
			this._Settings.OutConnector.WriteData(this._TransferSet);
			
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
