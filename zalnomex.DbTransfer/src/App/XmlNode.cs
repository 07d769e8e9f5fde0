/*
 * Builds a lightweight tree of element names and attribute strings from an XmlReader, then offers
 * typed lookups on it. ReadNode keeps a stack of open nodes: each start element is attached as a
 * child of the node on top of the stack, and each end element pops that stack. Child lists and
 * attribute tables are created only when first needed, so null means none was ever added. The
 * GetAttribute overloads read a stored string and fall back to the caller's default if it is
 * missing or cannot be converted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace App
{
    internal sealed class XmlNode
    {
        public override string ToString()
        {
            // Yields null for the nameless root that ReadNode returns.
            return this.Text;
        }

        internal XmlNode()
        {
        }

        /// <summary>
        /// Holds the element's local name without prefix, and is null for the synthetic root.
        /// </summary>
        internal string Text;
        /// <summary>
        /// Holds the child nodes in document order.
        /// </summary>
        internal ArrayList ChildList;
        /// <summary>
        /// Maps each attribute's local name to its raw string value.
        /// </summary>
        internal Hashtable AttributeTable;

        internal bool HasChildren
        {
            get
            {
                return ChildList == null ? false : ChildList.Count > 0;
            }
        }

        /// <summary>
        /// Unlike HasChildren, reading this property allocates the list on first access.
        /// </summary>
        internal ArrayList EnsureChildren
        {
            get
            {
                if (ChildList == null)
                    ChildList = new ArrayList();
                return ChildList;
            }
        }

        /// <summary>
        /// Returns the first child whatever its Text is, or null when there are no children.
        /// </summary>
        internal XmlNode ChildByName
        {
            get
            {
                if (ChildList == null || ChildList.Count < 1) return null;
                return ChildList[0] as XmlNode;
            }
        }

        /// <summary>
        /// Returns the last child whatever its Text is, or null when there are no children.
        /// </summary>
        internal XmlNode ChildByNameReverse
        {
            get
            {
                if (ChildList == null || ChildList.Count < 1) return null;
                return ChildList[ChildList.Count - 1] as XmlNode;
            }
        }

        internal Hashtable EnsureAttributes
        {
            get
            {
                if (AttributeTable == null)
                    AttributeTable = new Hashtable();
                return AttributeTable;
            }
        }

        /// <summary>
        /// Reads the reader to its end and returns a nameless root whose children are the top-level
        /// elements.
        /// </summary>
        internal static XmlNode ReadNode(XmlReader reader)
        {
            ArrayList queue;
            bool isEmpty;
            XmlNode newNode;
            XmlNode topNode;
            XmlNodeType nodeType;
            queue = new ArrayList();
            // This sentinel stays at the bottom of the stack, so top-level elements always have a
            // parent to attach to.
            queue.Add(new XmlNode());
            while (reader.Read())
            {
                nodeType = reader.NodeType;
                switch (nodeType)
                {
                    case XmlNodeType.Element:
                        // Read before moving onto the attributes, since the flag belongs to the
                        // element node.
                        isEmpty = reader.IsEmptyElement;
                        newNode = new XmlNode();
                        newNode.Text = reader.LocalName;
                        if (reader.HasAttributes)
                        {
                            bool readNext = reader.MoveToFirstAttribute();
                            // Hashtable.Add throws on a duplicate key, so two attributes with the
                            // same local name in different namespaces make ReadNode throw.
                            newNode.EnsureAttributes.Add(reader.LocalName, reader.Value);
                            while (reader.MoveToNextAttribute())
                                newNode.EnsureAttributes.Add(reader.LocalName, reader.Value);
                        }
                        topNode = queue[queue.Count - 1] as XmlNode;
                        int dummy = topNode.EnsureChildren.Add(newNode);
                        // A self-closing element produces no EndElement, so pushing it would leave
                        // the stack one level too deep.
                        if (isEmpty)
                            continue;
                        queue.Add(newNode);
                        continue;
                    case XmlNodeType.EndElement:
                        // After the pop, the parent is back on top and receives any following
                        // siblings.
                        queue.RemoveAt(queue.Count - 1);
                        continue;
                    // Text, comments and whitespace are skipped, so element content is not stored.
                    default:
                        continue;
                }
            }
            return queue[0] as XmlNode;
        }

        /// <summary>
        /// Matches Text by ordinal, case-sensitive comparison and returns a new list, which is
        /// empty if nothing matches.
        /// </summary>
        internal ArrayList GetChildrenNamed(string name)
        {
            ArrayList arrayList;
            arrayList = new ArrayList();
            if (ChildList == null)
            {
                return arrayList;
            }
            IEnumerator enumerator = ((IEnumerable)ChildList).GetEnumerator();
            while (enumerator.MoveNext())
            {
                XmlNode current = (XmlNode)enumerator.Current;
                if (string.Equals(current.Text, name))
                {
                    int dummy = arrayList.Add((object)current);
                }
            }
            return arrayList;
        }

        /// <summary>
        /// Parses with invariant culture, so "12" gives 12, while "abc" or a value past int range
        /// is caught and yields defaultValue.
        /// </summary>
        internal int GetAttribute(string name, int defaultValue)
        {
            int num = defaultValue;
            try
            {
                if (AttributeTable != null)
                {
                    object obj = ((Hashtable)AttributeTable)[(object)name];
                    if (obj != null)
                        num = int.Parse((string)obj, System.Globalization.NumberFormatInfo.InvariantInfo);
                }
            }
            catch
            {
            }
            return num;
        }

        internal long GetAttribute(string name, long defaultValue)
        {
            long num = defaultValue;
            try
            {
                if (AttributeTable != null)
                {
                    object obj = ((Hashtable)AttributeTable)[(object)name];
                    if (obj != null)
                        num = long.Parse((string)obj, (System.Globalization.NumberStyles)BlobReader.ReadInt32(17696), System.Globalization.NumberFormatInfo.InvariantInfo);
                }
            }
            catch
            {
            }
            return num;
        }

        /// <summary>
        /// Invariant culture means "1.5" parses as 1.5 whatever the current culture is.
        /// </summary>
        internal float GetAttribute(string name, float defaultValue)
        {
            float num = defaultValue;
            try
            {
                if (AttributeTable != null)
                {
                    object obj = ((Hashtable)AttributeTable)[(object)name];
                    if (obj != null)
                        num = float.Parse((string)obj, System.Globalization.NumberFormatInfo.InvariantInfo);
                }
            }
            catch
            {
            }
            return num;
        }

        /// <summary>
        /// The attribute holds a tick count, so "0" gives DateTime.MinValue, and a count outside
        /// the DateTime range throws in the constructor and falls back to defaultValue.
        /// </summary>
        internal DateTime GetAttribute(string name, DateTime defaultValue)
        {
            DateTime time = defaultValue;
            object obj;
            try
            {
                if (AttributeTable != null)
                {
                    obj = ((Hashtable)AttributeTable)[(object)name];
                    if (obj != null)
                    {
                        long ticks = long.Parse((string)obj, (System.Globalization.NumberStyles)BlobReader.ReadInt32(17700), System.Globalization.NumberFormatInfo.InvariantInfo);
                        time = new DateTime(ticks);
                    }
                }
            }
            catch
            {
            }
            return time;
        }

        /// <summary>
        /// bool.Parse accepts "true" or "False" in any case, but "1" fails and defaultValue is
        /// returned.
        /// </summary>
        internal bool GetAttribute(string name, bool defaultValue)
        {
            bool flag = defaultValue;
            object obj;
            try
            {
                if (AttributeTable != null)
                {
                    obj = ((Hashtable)AttributeTable)[(object)name];
                    if (obj != null)
                        flag = bool.Parse((string)obj);
                }
            }
            catch
            {
            }
            return flag;
        }

        /// <summary>
        /// Returns the stored string as it is, with no trimming or conversion.
        /// </summary>
        internal string GetAttribute(string name, string defaultValue)
        {
            string str = defaultValue;
            object obj;
            try
            {
                if (AttributeTable != null)
                {
                    obj = ((Hashtable)AttributeTable)[(object)name];
                    if (obj != null)
                        str = (string)obj;
                }
            }
            catch
            {
            }
            return str;
        }
    }
}
