/*
 * Represents a named entry with a creation and an expiry time, and a table of results that is
 * created only on first read. The public properties give read-only access to the internal fields,
 * and ResultsHaveBeenCached reports whether any result has been stored.
 */
using System;
using System.Collections;

namespace App
{
    internal sealed class CacheEntry
    {
        internal DateTime Created;
        internal DateTime Expires;
        internal string Key;
        internal Hashtable Values;

        internal CacheEntry(string name, DateTime start, DateTime finish)
        {
            Key = name;
            Created = start;
            Expires = finish;
        }

        public DateTime StartDate
        {
            get
            {
                return Created;
            }
        }

        public DateTime FinishDate
        {
            get
            {
                return Expires;
            }
        }

        public string PropertyName
        {
            get
            {
                return Key;
            }
        }

        public IDictionary Results
        {
            get
            {
                // The table is created on the first read of Results, so an entry that is never
                // queried holds no table at all.
                if (Values == null)
                {
                    Values = new Hashtable();
                }
                return Values;
            }
        }

        internal bool ResultsHaveBeenCached
        {
            get
            {
                // Null is checked directly so that this check never creates the table the way
                // Results does, and an empty table counts as not cached.
                if (Values != null)
                {
                    return Values.Count > 0;
                }
                return false;
            }
        }
    }
}
