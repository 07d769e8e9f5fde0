using System.Collections;
using System.Collections.Generic;

namespace zalnomex.DbTransfer.Shared.Model
{
    /// <summary>
    /// One table of a transfer: its columns and its rows. Enumerating the table yields its rows,
    /// so it can serve as a grid's ItemsSource.
    /// </summary>
    public class TransferTable : IEnumerable<TransferRow>
    {
        private string _fullName;

        public TransferTable(string name)
        {
            Name = name;
            Columns = new TransferColumnCollection();
            Rows = new List<TransferRow>();
        }

        public string Name { get; set; }

        /// <summary>The qualified name (e.g. with schema); the Name when none was set.</summary>
        public string FullName
        {
            get { return _fullName ?? Name; }
            set { _fullName = value; }
        }

        public TransferColumnCollection Columns { get; }

        public List<TransferRow> Rows { get; }

        /// <summary>The INSERT statement the destination used for this table, if it is a database.</summary>
        public string TargetInsertSql { get; set; }

        public object Settings { get; set; }

        public IEnumerator<TransferRow> GetEnumerator()
        {
            return Rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            return FullName;
        }
    }
}
