/*
 * Holds a table's columns as name-and-type entries in insertion order; the collection finds a
 * column by position, or by name through IndexOf, which both ContainsKey and the name indexer use.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace zalnomex.DbTransfer.Shared.Model
{
    public class TransferColumn
    {
        public TransferColumn(string name, Type dataType)
        {
            Name = name;
            DataType = dataType;
        }

        public string Name { get; set; }

        public Type DataType { get; set; }

        public object Settings { get; set; }
    }

    /// <summary>
    /// The columns of a table in their order, reachable by position and by name (names compare
    /// ordinal, as written).
    /// </summary>
    public class TransferColumnCollection : IEnumerable<TransferColumn>
    {
        private readonly List<TransferColumn> _columns = new List<TransferColumn>();

        public int Count
        {
            get { return _columns.Count; }
        }

        public TransferColumn this[int index]
        {
            get { return _columns[index]; }
        }

        public TransferColumn this[string name]
        {
            // Unlike IndexOf, which answers -1, a missing name throws KeyNotFoundException
            // carrying that name.
            get
            {
                int index = IndexOf(name);
                if (index < 0)
                    throw new KeyNotFoundException(name);
                return _columns[index];
            }
        }

        /// <summary>
        /// Names are not checked for duplicates; a second column with an existing name is kept but
        /// can only be reached by position.
        /// </summary>
        public void Add(TransferColumn column)
        {
            _columns.Add(column);
        }

        public void RemoveAt(int index)
        {
            _columns.RemoveAt(index);
        }

        public bool ContainsKey(string name)
        {
            return IndexOf(name) >= 0;
        }

        public int IndexOf(string name)
        {
            // FindIndex returns the first match or -1, so for columns "Id" and "ID", IndexOf("ID")
            // gives 1.
            return _columns.FindIndex(c => c.Name == name);
        }

        public IEnumerator<TransferColumn> GetEnumerator()
        {
            return _columns.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
