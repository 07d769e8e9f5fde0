/*
 * View model for editing table mappings between a source and a destination database. It holds the
 * two connectors, the schema information for both databases and the transfer mapping, and builds
 * the sorted name lists offered for selection from both schemas. Selecting a table raises change
 * notifications so that lists tied to it can refresh. The plain setters notify nothing, so callers
 * assign them first and then call Reset.
 */
using System.Collections.Generic;
using System.Linq;
using zalnomex.DbTransfer.Shared.Connectors;
using zalnomex.DbTransfer.Shared.Model.Database;
using zalnomex.Wpf.Components.Mvvm;

namespace zalnomex.DbTransfer.UserInterface.ViewModels
{
    public class EditMappingsWindowViewModel : ViewModelBase
    {
        private TableMappingModel _selectedTable;
        private DataConnector _inConnector;
        private DataConnector _outConnector;
        private zalnomex.DbTransfer.Shared.Model.Database.DatabaseInfo _destinationDatabaseInfo;
        private TransferMappingModel _mapping;
        private zalnomex.DbTransfer.Shared.Model.Database.DatabaseInfo _sourceDatabaseInfo;

        /// <summary>
        /// All state starts null, so both name lists are empty until schema information and a table
        /// are assigned.
        /// </summary>
        public EditMappingsWindowViewModel()
        {
        }
        
        /// <summary>
        /// Merges the columns of the table found under the selected mapping's destination name in
        /// the destination schema with those found under its source name in the source schema. For
        /// example, destination columns Id and Name plus source columns Id and Email give Email,
        /// Id, Name.
        /// </summary>
        public List<string> AvailableDestinationColumnNames
        {
            get
            {
                List<string> names = new List<string>();
                TableInfo destinationTable = null;
                TableInfo sourceTable = null;

                if (_selectedTable != null)
                {
                    if (DestinationDatabaseInfo != null)
                    {
                        // A null lookup is skipped, so one schema on its own can still fill the
                        // list.
                        destinationTable = DestinationDatabaseInfo.Table(_selectedTable.DestinationName);
                        if (destinationTable != null) names.AddRange(destinationTable.Columns.Select(e => e.Name));
                    }
                    if (SourceDatabaseInfo != null)
                    {
                        sourceTable = SourceDatabaseInfo.Table(_selectedTable.SourceName);
                        if (sourceTable != null) names.AddRange(sourceTable.Columns.Select(e => e.Name));
                    }
                }
                // Distinct keeps a name found in both schemas only once, and the result is then
                // sorted.
                return names.Distinct().OrderBy(e => e).ToList();
            }
        }

        /// <summary>
        /// Union of the table names from both schemas, with duplicates removed and the result
        /// sorted. Either schema may be null, and the list is empty when both are.
        /// </summary>
        public List<string> AvailableDestinationTableNames
        {
            get
            {
                List<string> names = new List<string>();

                if (DestinationDatabaseInfo != null)
                {
                    names.AddRange(DestinationDatabaseInfo.Tables.Select(e => e.Name));
                }
                if (SourceDatabaseInfo != null)
                {
                    names.AddRange(SourceDatabaseInfo.Tables.Select(e => e.Name));
                }
                return names.Distinct().OrderBy(e => e).ToList();
            }
        }

        public DataConnector InConnector
        { get { return _inConnector; } set { _inConnector = value; } }
        
        public DataConnector OutConnector
        { get { return _outConnector; } set { _outConnector = value; } }
        
        public DatabaseInfo DestinationDatabaseInfo
        { get { return _destinationDatabaseInfo; } set { _destinationDatabaseInfo = value; } }
        
        public TransferMappingModel Mapping
        { get { return _mapping; } set { _mapping = value; } }
        
        public TableMappingModel SelectedTable
        {
            get { return _selectedTable; }
            set
            {
                // Notifications are raised only when a different instance is assigned, so
                // assigning the same mapping again raises nothing.
                if (value != _selectedTable)
                {
                    _selectedTable = value;
                    RaisePropertyChanged("16301146103`142");
                    RaisePropertyChanged("16301146103`23310");
                }
            }
        }
        
        public DatabaseInfo SourceDatabaseInfo
        { get { return _sourceDatabaseInfo; } set { _sourceDatabaseInfo = value; } }

        /// <summary>
        /// The setters above raise no change notification, so a view reads them again through
        /// this once they are all set.
        /// </summary>
        public void Reset()
        {
            NotifyChanges();
        }
    }
}
