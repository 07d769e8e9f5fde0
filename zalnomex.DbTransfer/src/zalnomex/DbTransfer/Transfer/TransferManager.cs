using System;

using App;
using zalnomex.DbTransfer.Connectors;
using zalnomex.DbTransfer.Shared.Connectors;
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

			Telerik.Windows.Controls.RadWindow.Alert(this._Settings.Mapping.Notice);
		}

		public bool IsCancelled
		{
			get
			{
				return this._Cancelled;
			}
		}

		/// <summary>
		/// The flag is never reset. The running task of either connector is cancelled, so it stops
		/// before its next row and rolls back what it has not committed; LoadData and WriteData do
		/// nothing once the flag is set.
		/// </summary>
		public void Cancel()
		{
			this._Cancelled = true;

			if (this._Settings.InConnector.Task != null)
				this._Settings.InConnector.Task.Cancel();

			if (this._Settings.OutConnector.Task != null)
				this._Settings.OutConnector.Task.Cancel();
		}

		public void LoadData()
		{
			if (this._Cancelled) return;

			MainApplication.ShowStatusMessage(string.Format(Messages.UI_Transfer_LoadDataSource, this._Settings.InConnectorDetails.DisplayName));
			this.RunTask(this._Settings.InConnector, string.Format(Messages.UI_Transfer_LoadDataSource, this._Settings.InConnectorDetails.DisplayName),
				() => this._TransferSet = this._Settings.InConnector.LoadData(this._Settings.Mapping));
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
			
			this.RunTask(this._Settings.OutConnector, string.Format(Messages.UI_Transfer_WriteDataDestination, this._Settings.OutConnectorDetails.DisplayName),
				() => this._Settings.OutConnector.WriteData(this._TransferSet));
			
			MainApplication.ShowStatusMessage("");
		}

		/// <summary>
		/// Runs a step as the task of its connector, which ends Success when the step completes. A
		/// cancelled task stops the connector and stays Cancelled; a step that throws leaves its task
		/// Running, for the caller to mark it Failed.
		/// </summary>
		void RunTask(DataConnector connector, string title, Action step)
		{
			TaskProgress progress = new TaskProgress();
			progress.Info(title);
			progress.Title = title;
			progress.Step = 1;
			progress.Owner = connector;
			connector.Task = progress;

			MainApplication.MainWindow.SwitchProgressView(progress);

			try
			{
				step();
			}
			catch (OperationCanceledException) when (progress.Status == TaskStatus.Cancelled)
			{
				return;
			}

			if (progress.Status == TaskStatus.Running)
				progress.Status = TaskStatus.Success;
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
