/*
 * Holds the editable mapping for a transfer: a set of table mappings, data format settings and
 * options, and tells a bound view whether any of them changed since the last reset. AddTable
 * subscribes to each table's change events and records its source name. The model relays those
 * events, format-setting changes and collection changes as HasChanges and IncludeAllTables
 * notifications. ResetHasChanges takes the current state as the new baseline, and Clone builds a
 * separate copy that starts with no changes.
 */
namespace zalnomex.DbTransfer.UserInterface.ViewModels
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Linq;

	using JetBrains.Annotations;

	#endregion

	public class TransferMappingModel : INotifyPropertyChanged
	{
		#region Fields

		/// <summary>
		/// Gets each added table's SourceName, not its DestinationName; duplicates are kept.
		/// </summary>
		private readonly List<string> _availableDestinationNames;

		private readonly ObservableCollection<TableMappingModel> _tables;

		private DataFormatSettingsModel _dataFormatSettings;

		private bool _hasChanges;

		/// <summary>
		/// Options raise no events here, so changes to them are found by comparing OptionsText with
		/// this snapshot.
		/// </summary>
		private string _resetOptions;

		#endregion

		#region Public Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region  Constructors and Destructors

		public TransferMappingModel()
		{
			_tables = new ObservableCollection<TableMappingModel>();
			_availableDestinationNames = new List<string>();

			// Goes through the setter so the change handler is attached.
			DataFormatSettings = new DataFormatSettingsModel();
			// The property initializer has already set Options, so this baseline reflects the
			// default options.
			_resetOptions = OptionsText();

			_tables.CollectionChanged += OnTablesCollectionChanged;
		}

		#endregion

		#region Public Properties

		public ReadOnlyCollection<string> AvailableDestinationNames
		{
			get
			{
				return _availableDestinationNames.AsReadOnly();
			}
		}

		public DataFormatSettingsModel DataFormatSettings
		{
			get
			{
				return _dataFormatSettings;
			}
			set
			{
				if (_dataFormatSettings != value)
				{
					if (null != _dataFormatSettings)
					{
						_dataFormatSettings.PropertyChanged -= OnDataFormatSettingsPropertyChanged;
					}
					_dataFormatSettings = value;

					// Listeners are told of the swap before the new settings are subscribed to.
					OnPropertyChanged("DataFormatSettings");

					if (_dataFormatSettings != null)
					{
						_dataFormatSettings.PropertyChanged += OnDataFormatSettingsPropertyChanged;
					}
				}

			}
		}

		public bool HasChanges
		{
			get
			{
				// Checks the object's own flag and the Options against their values at the last reset,
				// then the format settings, then each table. Any one of them set means there are
				// changes. DataFormatSettings must not be null here.
				if (!_hasChanges && OptionsText() == _resetOptions)
				{
					if (!_dataFormatSettings.HasChanges)
					{
						return _tables.Any(m => m.HasChanges);
					}
				}

				return true;
			}
		}

		/// <summary>
		/// Three states: true when every table is included, null when some are, false when none
		/// are. For example, 2 of 3 included gives null; with no tables the counts match at 0,
		/// giving true.
		/// </summary>
		public bool? IncludeAllTables
		{
			get
			{
				var trueCount = _tables.Count(m => m.IncludeInTransfer == true);

				if (trueCount == _tables.Count)
				{
					return true;
				}

				if (trueCount > 0)
				{
					return null;
				}

				return false;
			}
			set
			{
				// The value is cast to bool, so it must be true or false.
				foreach (var table in _tables)
				{
					table.IncludeInTransfer = (bool)value;
				}
			}
		}

		/// <summary>
		/// How the destination writes the mapped tables.
		/// </summary>
		public zalnomex.DbTransfer.Shared.Mapping.TransferMappingOptions Options { get; set; } = new zalnomex.DbTransfer.Shared.Mapping.TransferMappingOptions();

		/// <summary>
		/// Adding to this collection directly raises HasChanges but neither subscribes to the table
		/// nor records its name, as AddTable does.
		/// </summary>
		public ObservableCollection<TableMappingModel> Tables
		{
			get
			{
				return _tables;
			}
		}

		#endregion

		#region Public methods

		public void AddTable([NotNull] TableMappingModel model)
		{
			_tables.Add(model);
			model.PropertyChanged += OnTablePropertyChanged;
			_availableDestinationNames.Add(model.SourceName);
		}

		public TransferMappingModel Clone()
		{
			var returnValue = new TransferMappingModel();
			returnValue.DataFormatSettings = this.DataFormatSettings.Clone();

			foreach (var table in _tables)
			{
				var newTable = new TableMappingModel();
				newTable.DestinationName = table.DestinationName;
				newTable.IncludeInTransfer = table.IncludeInTransfer;
				newTable.SecondaryEncryption = table.SecondaryEncryption;
				newTable.RowLimit = table.RowLimit;
				newTable.SourceName = table.SourceName;
				newTable.SourceFilter = table.SourceFilter;
				newTable.SourceOrderBy = table.SourceOrderBy;
				newTable.TruncateBeforeTransfer = table.TruncateBeforeTransfer;
				newTable.FormatFullRowBeforeHashing = table.FormatFullRowBeforeHashing;

				// The columns are added after the table is added, so the table's change events
				// during the copy reach the clone's handlers; the reset below clears what they
				// mark.
				returnValue.AddTable(newTable);

				foreach (var column in table.Columns)
				{
					var newColumn = new ColumnMappingModel();
					newColumn.ColumnMappingType = column.ColumnMappingType;
					newColumn.ConstantValue = column.ConstantValue;
					newColumn.DestinationName = column.DestinationName;
					newColumn.SourceName = column.SourceName;

					newTable.AddColumn(newColumn);
				}
			}

			// The copied property values and added columns count as changes, so the clone is reset
			// to start clean.
			returnValue.ResetHasChanges();

			return returnValue;

		}

		public void ResetHasChanges()
		{
			foreach (var table in _tables)
			{
				table.ResetHasChanges();
			}
			_dataFormatSettings.ResetHasChanges();
			_hasChanges = false;
			_resetOptions = OptionsText();
		}

		/// <summary>
		/// The values of Options as one text, to tell whether they changed since the last reset.
		/// </summary>
		private string OptionsText()
		{
			// Joins the value of each public property of Options' runtime type with ";"; for
			// example, values true and 5 give "True;5". Options must not be null.
			return String.Join(";", Options.GetType().GetProperties().Select(p => p.GetValue(Options, null)));
		}
		#endregion

		#region Event Handling

		private void OnDataFormatSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged("HasChanges");
		}

		private void OnTablePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only inclusion changes can move the three-state IncludeAllTables value.
			if (String.Equals(e.PropertyName, "IncludeInTransfer"))
			{
				OnPropertyChanged("IncludeAllTables");
			}
			OnPropertyChanged("HasChanges");
		}

		private void OnTablesCollectionChanged(
			object sender,
			NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged("HasChanges");
		}

		/// <summary>
		/// Called when a property has changed.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copying to a local keeps an unsubscribe between the check and the call from leaving
			// a null handler.
			var handler = PropertyChanged;
			if (null != handler)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	}
}
