/*
 * Adds items to an observable collection one at a time, so observers get one change notice per
 * item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace zalnomex.DbTransfer.Shared.Extensions
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
                collection.Add(item);
        }
    }
}
