/*
 * Decides which source tables and columns a transfer writes and under which names, and rewrites a
 * loaded TransferSet to match. Each lookup finds the table entry by source name through
 * NamesEqual, then the column entry inside it; a missing entry means selected, same name, no
 * default and no scripts. Apply runs those lookups on a set whose tables still carry source names,
 * so it must run only once per set. Serialize and Deserialize turn the mapping, its options and
 * its per-connector scripts into a TransferMapping XML element and back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using zalnomex.DbTransfer.Connectors.Default;
using zalnomex.DbTransfer.Shared.Model;

namespace zalnomex.DbTransfer.Shared.Mapping
{
    /// <summary>
    /// Which tables and columns transfer, under which target names, with which scripts, and the
    /// options the destination writes with. A table or column the mapping does not list
    /// transfers under its own name; the pattern (see PatternMode) further limits the tables.
    /// Selection and names do not depend on the connector, so the connector name arguments of
    /// the lookups only choose the scripts and filters. Names compare ignoring case unless
    /// Options.CaseSensitive.
    /// </summary>
    public class TransferMapping
    {
        public TransferMapping()
        {
            // Options must stay non-null: every name comparison reads Options.CaseSensitive.
            Options = new TransferMappingOptions();
            Tables = new List<TableMapping>();
        }

        public TransferMappingOptions Options { get; set; }

        public List<TableMapping> Tables { get; }

        public string Pattern { get; private set; }

        /// <summary>
        /// A pattern filters only when Pattern is non-empty and PatternMode is not None; setting
        /// one without the other lets every table pass.
        /// </summary>
        public PatternMode PatternMode { get; private set; }

        /// <summary>A text to show the user before the transfer runs; null for none.</summary>
        public string Notice { get; set; }

        public void ApplyPattern(string pattern)
        {
            Pattern = pattern;
        }

        public void ApplyPatternMode(PatternMode patternMode)
        {
            PatternMode = patternMode;
        }

        /// <summary>Whether the table passes the pattern (always without a pattern or mode).</summary>
        public bool MatchesPattern(string table)
        {
            if (PatternMode == PatternMode.None || string.IsNullOrEmpty(Pattern))
                return true;
            // RawSqlMode is not anchored: pattern "ord" also matches "MyOrders", so ^ and $ must
            // be written in the pattern; an invalid expression makes IsMatch throw
            // ArgumentException.
            if (PatternMode == PatternMode.RawSqlMode)
                return Regex.IsMatch(table, Pattern, RegexOptions.IgnoreCase);

            // Escape turns * and ? into \* and \?, which become .* and . while other characters
            // stay literal; e.g. "Ord*" gives ^Ord.*$, matching "orders" but not "MyOrders", since
            // the anchors cover the whole name.
            string wildcard = "^" + Regex.Escape(Pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            bool match = Regex.IsMatch(table, wildcard, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return PatternMode == PatternMode.Include ? match : !match;
        }

        /// <summary>The entry of a source table, or null.</summary>
        public TableMapping Table(string table)
        {
            // The first entry wins when two source names are equal under the current comparison,
            // e.g. "Orders" and "ORDERS" when case is ignored.
            return Tables.FirstOrDefault(t => NamesEqual(t.SourceName, table));
        }

        private ColumnMapping Column(string table, string column)
        {
            TableMapping tableMapping = Table(table);
            return tableMapping == null ? null : tableMapping.Columns.FirstOrDefault(c => NamesEqual(c.SourceName, column));
        }

        private TableScripts Scripts(string connectorName, string table)
        {
            TableMapping tableMapping = Table(table);
            TableScripts scripts;
            // Connector names are keys of a Dictionary with the default comparer, so they must
            // match exactly, case included, unlike table names; a null connector name yields no
            // scripts instead of making TryGetValue throw.
            return tableMapping != null && connectorName != null && tableMapping.Scripts.TryGetValue(connectorName, out scripts) ? scripts : null;
        }

        private bool NamesEqual(string a, string b)
        {
            return string.Equals(a, b, Options.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }

        public bool IsTableSelected(string connectorName, string table)
        {
            TableMapping tableMapping = Table(table);
            // connectorName is not used: a listed table needs IsSelected and a pattern match, and
            // an unlisted table needs only the pattern match.
            return (tableMapping == null || tableMapping.IsSelected) && MatchesPattern(table);
        }

        public string GetTargetTableName(string sourceConnectorName, string targetConnectorName, string table)
        {
            TableMapping tableMapping = Table(table);
            // A null or empty TargetName falls back to the source name, so a file entry with
            // Target="" keeps the table's own name.
            return tableMapping == null || string.IsNullOrEmpty(tableMapping.TargetName) ? table : tableMapping.TargetName;
        }

        public string GetPreScript(string connectorName, string table)
        {
            TableScripts scripts = Scripts(connectorName, table);
            return scripts == null ? null : scripts.PreScript;
        }

        public string GetPostScript(string connectorName, string table)
        {
            TableScripts scripts = Scripts(connectorName, table);
            return scripts == null ? null : scripts.PostScript;
        }

        public string GetFilter(string connectorName, string table)
        {
            TableScripts scripts = Scripts(connectorName, table);
            return scripts == null ? null : scripts.Filter;
        }

        public bool IsColumnSelected(string connectorName, string table, string column)
        {
            ColumnMapping columnMapping = Column(table, column);
            // Columns not listed, including every column of an unlisted table, are selected.
            return columnMapping == null || columnMapping.IsSelected;
        }

        public string GetDefaultValue(string connectorName, string table, string column)
        {
            ColumnMapping columnMapping = Column(table, column);
            return columnMapping == null ? null : columnMapping.DefaultValue;
        }

        public string GetTargetColumnName(string sourceConnectorName, string targetConnectorName, string table, string column)
        {
            ColumnMapping columnMapping = Column(table, column);
            return columnMapping == null || string.IsNullOrEmpty(columnMapping.TargetName) ? column : columnMapping.TargetName;
        }

        /// <summary>
        /// Changes a loaded set (tables under their source names) in place to what the
        /// destination writes: drops the tables and columns that are not selected, puts each
        /// column's default value where a value is null, renames tables and columns to their
        /// target names, and makes this the set's Mapping.
        /// </summary>
        public void Apply(TransferSet set, string sourceConnectorName, string destinationConnectorName)
        {
            // Selection, defaults and target names are looked up by the names the set holds, which
            // must still be source names; running Apply a second time on the rewritten set would
            // look up target names instead.
            set.Tables.RemoveAll(t => !IsTableSelected(sourceConnectorName, t.Name));
            foreach (TransferTable table in set.Tables)
            {
                string sourceTable = table.Name;
                // Goes from the last column down so that RemoveAt(i) does not shift the columns
                // still to visit; each row drops its value at the same index to stay aligned with
                // Columns, and ToArray runs the filter at once, while i still holds that index.
                for (int i = table.Columns.Count - 1; i >= 0; i--)
                {
                    TransferColumn column = table.Columns[i];
                    if (!IsColumnSelected(sourceConnectorName, sourceTable, column.Name))
                    {
                        table.Columns.RemoveAt(i);
                        foreach (TransferRow row in table.Rows)
                            row.ItemArray = row.ItemArray.Where((v, index) => index != i).ToArray();
                        continue;
                    }

                    // Looked up before the column is renamed below, since entries are keyed by
                    // source column name.
                    string defaultValue = GetDefaultValue(sourceConnectorName, sourceTable, column.Name);
                    if (defaultValue != null)
                    {
                        // Converted once per column, so every null of the column gets the same
                        // value; text the column type does not accept is stored as the string
                        // itself.
                        object value = ConvertDefault(defaultValue, column.DataType);
                        foreach (TransferRow row in table.Rows)
                            if (row.ItemArray[i] == null || row.ItemArray[i] is DBNull)
                                row.ItemArray[i] = value;
                    }
                    column.Name = GetTargetColumnName(sourceConnectorName, destinationConnectorName, sourceTable, column.Name);
                }
                table.Name = GetTargetTableName(sourceConnectorName, destinationConnectorName, sourceTable);
                table.FullName = null;
            }
            // Assigned only after the whole rewrite; if a step throws, the set is left partly
            // rewritten and its Mapping is not set to this.
            set.Mapping = this;
        }

        /// <summary>The default value as the column's type; as text when it does not fit.</summary>
        private static object ConvertDefault(string text, Type type)
        {
            try
            {
                // Only exceptions that IsConversionError accepts fall back to the text; any other
                // exception propagates out of Apply.
                return ConnectorTools.ConvertValue(text, type);
            }
            catch (Exception ex) when (ConnectorTools.IsConversionError(ex))
            {
                return text;
            }
        }

        // --------------------------
        // MAPPING FILE
        // --------------------------

        private static IEnumerable<PropertyInfo> OptionProperties
        {
            // Each public property with a setter is written and read back by name, so a new
            // settable option needs no change here as long as Convert.ChangeType can build its
            // type from text.
            get { return typeof(TransferMappingOptions).GetProperties().Where(p => p.CanWrite); }
        }

        /// <summary>The mapping as the element of a mapping file; Deserialize reads it back.</summary>
        public XElement Serialize()
        {
            // PatternMode is written by enum name, e.g. "Include", and parsed back ignoring case.
            var root = new XElement("TransferMapping", new XAttribute("PatternMode", PatternMode));
            AddText(root, "Pattern", Pattern);
            AddText(root, "Notice", Notice);
            // Written with the invariant culture, which Deserialize also uses, so a number such as
            // 1.5 stays "1.5" whatever the machine's culture.
            root.Add(new XElement("Options", OptionProperties.Select(p =>
                new XAttribute(p.Name, Convert.ToString(p.GetValue(Options, null), CultureInfo.InvariantCulture)))));

            foreach (TableMapping table in Tables)
            {
                // A null TargetName is written as "", which reads back as an empty name that the
                // lookups treat the same as null.
                var element = new XElement("Table",
                    new XAttribute("Source", table.SourceName),
                    new XAttribute("Target", table.TargetName ?? ""),
                    new XAttribute("Selected", table.IsSelected));
                foreach (KeyValuePair<string, TableScripts> scripts in table.Scripts)
                {
                    var scriptElement = new XElement("Scripts", new XAttribute("Connector", scripts.Key));
                    AddText(scriptElement, "PreScript", scripts.Value.PreScript);
                    AddText(scriptElement, "PostScript", scripts.Value.PostScript);
                    AddText(scriptElement, "Filter", scripts.Value.Filter);
                    element.Add(scriptElement);
                }
                foreach (ColumnMapping column in table.Columns)
                {
                    var columnElement = new XElement("Column",
                        new XAttribute("Source", column.SourceName),
                        new XAttribute("Target", column.TargetName ?? ""),
                        new XAttribute("Selected", column.IsSelected));
                    AddText(columnElement, "DefaultValue", column.DefaultValue);
                    element.Add(columnElement);
                }
                root.Add(element);
            }
            return root;
        }

        public static TransferMapping Deserialize(XElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Name.LocalName != "TransferMapping")
                throw new FormatException("Not a transfer mapping: " + element.Name);

            var mapping = new TransferMapping();
            var mode = (string)element.Attribute("PatternMode");
            // Without the attribute the mode stays None; an unknown name makes Enum.Parse throw
            // ArgumentException.
            if (mode != null)
                mapping.PatternMode = (PatternMode)Enum.Parse(typeof(PatternMode), mode, true);
            mapping.Pattern = ReadText(element, "Pattern");
            mapping.Notice = ReadText(element, "Notice");

            XElement options = element.Element("Options");
            if (options != null)
            {
                foreach (PropertyInfo property in OptionProperties)
                {
                    var value = (string)options.Attribute(property.Name);
                    if (value != null)
                        property.SetValue(mapping.Options, Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture), null);
                }
            }

            foreach (XElement tableElement in element.Elements("Table"))
            {
                // The bool cast reads XML booleans ("true", "false", "1", "0"); a missing Selected
                // attribute means selected, and other text throws FormatException.
                var table = new TableMapping((string)tableElement.Attribute("Source"))
                {
                    TargetName = (string)tableElement.Attribute("Target"),
                    IsSelected = (bool?)tableElement.Attribute("Selected") ?? true
                };
                // SetScripts overwrites by connector name, so when a table has two Scripts
                // elements for one connector the last one wins.
                foreach (XElement scripts in tableElement.Elements("Scripts"))
                    table.SetScripts((string)scripts.Attribute("Connector"), ReadText(scripts, "PreScript"), ReadText(scripts, "PostScript"), ReadText(scripts, "Filter"));
                foreach (XElement columnElement in tableElement.Elements("Column"))
                {
                    table.Columns.Add(new ColumnMapping((string)columnElement.Attribute("Source"))
                    {
                        TargetName = (string)columnElement.Attribute("Target"),
                        IsSelected = (bool?)columnElement.Attribute("Selected") ?? true,
                        DefaultValue = ReadText(columnElement, "DefaultValue")
                    });
                }
                mapping.Tables.Add(table);
            }
            return mapping;
        }

        // Texts are attributes: their line breaks are written as character references and so
        // come back unchanged (element text would have \r\n turned into \n). Absent means null.
        private static void AddText(XElement parent, string name, string text)
        {
            if (text != null)
                parent.Add(new XAttribute(name, text));
        }

        private static string ReadText(XElement parent, string name)
        {
            return (string)parent.Attribute(name);
        }
    }
}
