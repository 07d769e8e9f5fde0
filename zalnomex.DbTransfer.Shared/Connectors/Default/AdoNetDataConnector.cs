using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using zalnomex.DbTransfer.Shared.Connectors;
using zalnomex.DbTransfer.Shared.Exceptions;
using zalnomex.DbTransfer.Shared.Mapping;
using zalnomex.DbTransfer.Shared.Model;
using zalnomex.DbTransfer.Shared.Model.Database;

namespace zalnomex.DbTransfer.Connectors.Default
{
    /// <summary>
    /// A connector to a database through an ADO.NET provider. A database connector gives its
    /// connection, identifier quoting, parameter placeholders, column type names, the queries of
    /// its schema (keys, indexes, defaults, identities), its identity clause and how it
    /// recognises a refused value or a violated constraint; reading and writing are done here.
    /// The tables are those of the connection's default schema (or database).
    /// </summary>
    public abstract class AdoNetDataConnector : DataConnector
    {
        /// <summary>How a database error is reported.</summary>
        protected enum FailureKind
        {
            Write,
            Conversion,
            PrimaryKey,
            Unique,
            ForeignKey,
            Check
        }

        /// <summary>A new, closed connection configured from the parameters.</summary>
        protected abstract DbConnection CreateConnection();

        /// <summary>
        /// The column types of created tables, for: Boolean, Int16 (and Byte, SByte), Int32
        /// (and UInt16), Int64 (and UInt32, UInt64), Decimal, Single, Double, DateTime, Guid,
        /// byte[], and anything else (text); last, the text of a column in a key or index, of the length {0}.
        /// </summary>
        protected abstract string[] TypeNames { get; }

        /// <summary>A query whose first column lists the table names; null to ask the provider's "Tables" schema collection.</summary>
        protected virtual string TablesSql
        {
            get { return null; }
        }

        /// <summary>
        /// A query listing the foreign keys, one row a column pair, ordered by constraint and
        /// position: constraint name, table, column, referenced table, referenced column (and, where
        /// keys have no names, a sixth column telling them apart). Null if none.
        /// </summary>
        protected virtual string ForeignKeysSql
        {
            get { return null; }
        }

        /// <summary>
        /// A query listing the primary keys, unique constraints and other indexes, one row a column,
        /// ordered by table, name and position: table, name, kind ('p' primary key, 'u' unique
        /// constraint, 'x' unique index, 'i' index), column. Null to ask the provider's "Indexes"
        /// schema collection.
        /// </summary>
        protected virtual string KeysSql
        {
            get { return null; }
        }

        /// <summary>
        /// A query listing the columns: table, column, default expression (null if none), whether it
        /// is an identity column. Null to ask the provider's "Columns" schema collection (defaults only).
        /// </summary>
        protected virtual string ColumnsSql
        {
            get { return null; }
        }

        /// <summary>The clause that makes a created column the database's identity column; null where there is none.</summary>
        protected virtual string IdentityClause
        {
            get { return null; }
        }

        /// <summary>False where a DDL statement commits the transaction it runs in (tables are then prepared before it).</summary>
        protected virtual bool TransactionalDdl
        {
            get { return true; }
        }

        /// <summary>False where a created table cannot be given a foreign key afterwards.</summary>
        protected virtual bool CanAddForeignKeys
        {
            get { return true; }
        }

        /// <summary>True where an identity column must begin a key (it gets one of its own where no created key does).</summary>
        protected virtual bool IdentityKeyRequired
        {
            get { return false; }
        }

        /// <summary>The statement that lets the rows of a table bring their identity values (on) and ends that (off); null if none is needed.</summary>
        protected virtual string IdentityInsertSql(string table, bool on)
        {
            return null;
        }

        /// <summary>The statement that turns the connection's foreign key checks off (while the tables are dropped and emptied) and on again; null if none is needed.</summary>
        protected virtual string ForeignKeyChecksSql(bool on)
        {
            return null;
        }

        /// <summary>
        /// Makes the next generated value of the identity column follow the highest one in the table
        /// (an empty table keeps its start); nothing where the database does that itself.
        /// </summary>
        protected virtual void RestartIdentity(DbConnection connection, DbTransaction transaction, string table, string column, int timeout)
        {
        }

        protected virtual string QuoteIdentifier(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>The placeholder of the index-th parameter in SQL.</summary>
        protected virtual string ParameterPlaceholder(int index)
        {
            return "@p" + index;
        }

        protected virtual FailureKind Classify(DbException ex)
        {
            return FailureKind.Write;
        }

        /// <summary>
        /// The name of the violated constraint; by default the first quoted name after the word
        /// "constraint", else the name of SQLite's "CHECK constraint failed: name".
        /// </summary>
        protected virtual string ConstraintName(DbException ex)
        {
            Match match = Regex.Match(ex.Message, "constraint\\s+[`'\"\\[(]([^`'\"\\])]+)", RegexOptions.IgnoreCase);
            if (!match.Success)
                match = Regex.Match(ex.Message, "CHECK constraint failed: (\\w+)");
            return match.Success ? match.Groups[1].Value.Split('.').Last() : null;
        }

        /// <summary>A constraint violation by what the message names (for providers whose code only says "integrity").</summary>
        protected static FailureKind ConstraintKindOf(string message)
        {
            message = message.ToUpperInvariant();
            if (message.Contains("FOREIGN KEY"))
                return FailureKind.ForeignKey;
            if (message.Contains("CHECK"))
                return FailureKind.Check;
            if (message.Contains("PRIMARY KEY"))
                return FailureKind.PrimaryKey;
            if (message.Contains("UNIQUE") || message.Contains("DUPLICATE"))
                return FailureKind.Unique;
            return FailureKind.Write;
        }

        private DbConnection Open()
        {
            DbConnection connection = CreateConnection();
            try
            {
                connection.Open();
            }
            catch
            {
                connection.Dispose();
                throw;
            }
            return connection;
        }

        protected static DbCommand Command(DbConnection connection, DbTransaction transaction, string sql, int timeout)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = transaction;
            if (timeout > 0)
                command.CommandTimeout = timeout;
            return command;
        }

        protected static void Execute(DbConnection connection, DbTransaction transaction, string sql, int timeout)
        {
            if (string.IsNullOrWhiteSpace(sql))
                return;
            using (DbCommand command = Command(connection, transaction, sql, timeout))
                command.ExecuteNonQuery();
        }

        // --------------------------
        // SCHEMA
        // --------------------------

        public override DatabaseInfo GetDatabaseInfo()
        {
            using (DbConnection connection = Open())
                return ReadDatabaseInfo(connection);
        }

        protected virtual IList<string> ReadTableNames(DbConnection connection, DbTransaction transaction)
        {
            var names = new List<string>();
            if (TablesSql == null)
            {
                DataTable tables = connection.GetSchema("Tables");
                DataColumn type = tables.Columns.Cast<DataColumn>().FirstOrDefault(c => string.Equals(c.ColumnName, "TABLE_TYPE", StringComparison.OrdinalIgnoreCase));
                DataColumn name = tables.Columns.Cast<DataColumn>().First(c => string.Equals(c.ColumnName, "TABLE_NAME", StringComparison.OrdinalIgnoreCase));
                foreach (DataRow row in tables.Rows)
                    if (type == null || string.Equals(Convert.ToString(row[type]), "TABLE", StringComparison.OrdinalIgnoreCase))
                        names.Add(Convert.ToString(row[name]));
                return names;
            }
            return ReadNames(connection, transaction, TablesSql);
        }

        /// <summary>The first column of a query's rows, as text.</summary>
        protected static IList<string> ReadNames(DbConnection connection, DbTransaction transaction, string sql)
        {
            return Rows(connection, transaction, sql, null).Select(r => Convert.ToString(r[0])).ToList();
        }

        private DatabaseInfo ReadDatabaseInfo(DbConnection connection)
        {
            var info = new DatabaseInfo();
            foreach (string name in ReadTableNames(connection, null))
                info.Tables.Add(ReadTableInfo(connection, null, name));
            ReadKeys(connection, null, info);
            return info;
        }

        /// <summary>The columns' defaults and identities, the keys, indexes and foreign keys of the tables of info.</summary>
        private void ReadKeys(DbConnection connection, DbTransaction transaction, DatabaseInfo info)
        {
            foreach (object[] row in Rows(connection, transaction, ColumnsSql, "Columns"))
            {
                TableInfo table = info.Table(Convert.ToString(row[0]));
                ColumnInfo column = table == null ? null : table.Column(Convert.ToString(row[1]));
                if (column == null)
                    continue;
                column.DefaultValue = row[2] as string;
                column.IsIdentity = row[3] != null && Convert.ToBoolean(row[3], CultureInfo.InvariantCulture);
            }

            foreach (var group in Rows(connection, transaction, KeysSql, "Indexes")
                .GroupBy(r => new { Table = Convert.ToString(r[0]), Name = r[1] as string, Kind = Convert.ToString(r[2]) }))
            {
                TableInfo table = info.Table(group.Key.Table);
                List<ColumnInfo> columns = group.Select(r => table == null ? null : table.Column(Convert.ToString(r[3]))).ToList();
                if (columns.Contains(null))
                    continue;
                if (group.Key.Kind == "p" || group.Key.Kind == "u")
                {
                    var constraint = new ConstraintInfo(group.Key.Name, group.Key.Kind == "p" ? ConstraintType.PrimaryKey : ConstraintType.Unique, table);
                    constraint.Columns.AddRange(columns);
                    table.Constraints.Add(constraint);
                }
                else
                {
                    var index = new IndexInfo(group.Key.Name, group.Key.Kind == "x");
                    index.Columns.AddRange(columns);
                    table.Indexes.Add(index);
                }
            }

            ForeignKeyConstraintInfo key = null;
            object keyId = null;
            foreach (object[] row in Rows(connection, transaction, ForeignKeysSql, null))
            {
                object id = row.Length > 5 ? row[5] : null;
                string name = row[0] == null ? null : Convert.ToString(row[0]);
                TableInfo table = info.Table(Convert.ToString(row[1]));
                TableInfo referenced = info.Table(Convert.ToString(row[3])) ?? new TableInfo(Convert.ToString(row[3]));
                if (table == null)
                    continue;
                if (key == null || key.Name != name || key.Table != table || !Equals(keyId, id))
                {
                    keyId = id;
                    key = new ForeignKeyConstraintInfo(name, table, referenced);
                    table.Constraints.Add(key);
                }
                key.Columns.Add(table.Column(Convert.ToString(row[2])) ?? new ColumnInfo(Convert.ToString(row[2]), null));
                key.ReferenceColumns.Add(referenced.Column(Convert.ToString(row[4])) ?? new ColumnInfo(Convert.ToString(row[4]), null));
            }
        }

        /// <summary>
        /// The rows of the query (DBNull as null). Without one, those of the provider's schema
        /// collection, as the query would give them: "Columns" (ODBC, OLE DB: table, column, default)
        /// or "Indexes" (table, index, kind, column); none where the provider has no such collection.
        /// </summary>
        private static List<object[]> Rows(DbConnection connection, DbTransaction transaction, string sql, string collection)
        {
            var rows = new List<object[]>();
            if (sql != null)
            {
                using (DbCommand command = Command(connection, transaction, sql, 0))
                using (DbDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        rows.Add(values.Select(v => v is DBNull ? null : v).ToArray());
                    }
                return rows;
            }
            if (collection == null)
                return rows;
            DataTable schema;
            try
            {
                schema = connection.GetSchema(collection);
            }
            catch (Exception)
            {
                return rows; // A provider that cannot give it (Mono's ODBC provider has no schema collections).
            }

            Func<DataRow, string, object> field = (r, name) => schema.Columns.Contains(name) && !(r[name] is DBNull) ? r[name] : null;
            Func<DataRow, string, bool> flag = (r, name) => field(r, name) != null && Convert.ToBoolean(field(r, name), CultureInfo.InvariantCulture);
            IEnumerable<DataRow> all = schema.Rows.Cast<DataRow>();
            if (collection == "Columns")
                return all.Select(r => new[] { field(r, "TABLE_NAME"), field(r, "COLUMN_NAME"), field(r, "COLUMN_DEF") ?? field(r, "COLUMN_DEFAULT"), null }).ToList();
            // OLE DB flags PRIMARY_KEY and UNIQUE, ODBC NON_UNIQUE.
            return all.Where(r => field(r, "INDEX_NAME") != null).OrderBy(r => Convert.ToInt32(field(r, "ORDINAL_POSITION") ?? 0, CultureInfo.InvariantCulture))
                .Select(r => new[] { field(r, "TABLE_NAME"), field(r, "INDEX_NAME"),
                    flag(r, "PRIMARY_KEY") ? "p" : flag(r, "UNIQUE") || field(r, "NON_UNIQUE") != null && !flag(r, "NON_UNIQUE") ? "x" : "i", field(r, "COLUMN_NAME") })
                .ToList();
        }

        private TableInfo ReadTableInfo(DbConnection connection, DbTransaction transaction, string name)
        {
            var table = new TableInfo(name);
            using (DbCommand command = Command(connection, transaction, "SELECT * FROM " + QuoteIdentifier(name) + " WHERE 1=0", 0))
            using (DbDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
            {
                DataTable schema = reader.GetSchemaTable();
                for (int i = 0; i < schema.Rows.Count; i++)
                {
                    DataRow row = schema.Rows[i];
                    if (schema.Columns.Contains("IsHidden") && row["IsHidden"] is bool && (bool)row["IsHidden"])
                        continue;
                    var column = new ColumnInfo((string)row["ColumnName"], row["DataType"] as Type ?? reader.GetFieldType(i));
                    column.TypeName = reader.GetDataTypeName(i);
                    if (schema.Columns.Contains("ColumnSize") && row["ColumnSize"] is int && (int)row["ColumnSize"] > 0)
                        column.Length = (int)row["ColumnSize"];
                    table.Columns.Add(column);
                }
            }
            return table;
        }

        // --------------------------
        // READING
        // --------------------------

        protected override TransferTable ReadTable(TableInfo table, TransferMapping mapping)
        {
            var result = new TransferTable(table.Name) { Settings = table };
            int timeout = mapping.Options.CommandTimeout;
            string filter = mapping.GetFilter(DisplayName, table.Name);
            string sql = "SELECT " + (table.Columns.Count == 0 ? "*" : string.Join(", ", table.Columns.Select(c => QuoteIdentifier(c.Name))))
                + " FROM " + QuoteIdentifier(table.Name) + (string.IsNullOrWhiteSpace(filter) ? "" : " WHERE " + filter);

            using (DbConnection connection = Open())
            {
                Execute(connection, null, mapping.GetPreScript(DisplayName, table.Name), timeout);
                using (DbCommand command = Command(connection, null, sql, timeout))
                using (DbDataReader reader = command.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                        result.Columns.Add(new TransferColumn(reader.GetName(i), reader.GetFieldType(i)) { Settings = table.Column(reader.GetName(i)) });
                    while (reader.Read())
                    {
                        ThrowIfCancelled();
                        var values = new object[reader.FieldCount];
                        for (int i = 0; i < values.Length; i++)
                            values[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        result.Rows.Add(new TransferRow(values));
                    }
                }
                Execute(connection, null, mapping.GetPostScript(DisplayName, table.Name), timeout);
            }
            return result;
        }

        // --------------------------
        // WRITING
        // --------------------------

        /// <summary>
        /// Drops (DropTables) and creates (CreateTables) the target tables first (a created table gets
        /// the source's primary key, unique constraints and indexes, constant defaults and identity
        /// columns as the Transfer* options say, and after the rows the foreign keys between the
        /// transferred tables), and empties them all (DeleteData); then, in one
        /// transaction (UseTransaction) or in one per BatchSize rows, runs each table's pre script,
        /// inserts the rows (TransferData) and runs the post script; then the identity columns go on
        /// after the written values. Tables are dropped and emptied referencing tables first and
        /// written referenced tables first, by the source's foreign keys (dropped and emptied with the
        /// connection's foreign key checks off where ForeignKeyChecksSql says). With
        /// UseTransaction the tables are prepared inside the transaction where the database can
        /// roll DDL back (TransactionalDdl), so a failed write keeps the old tables. With
        /// ContinueOnError and no transaction, a failed table does not stop the others; the first
        /// failure is thrown at the end.
        /// </summary>
        public override void WriteData(TransferSet set)
        {
            TransferMapping mapping = set.Mapping ?? new TransferMapping();
            TransferMappingOptions options = mapping.Options;
            List<TransferTable> tables = ByForeignKeys(set);
            using (DbConnection connection = Open())
            {
                DatabaseInfo info = ReadDatabaseInfo(connection);
                var targets = new Dictionary<TransferTable, TableInfo>();
                var indexNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                DbTransaction transaction = options.UseTransaction && TransactionalDdl ? connection.BeginTransaction() : null;
                ExceptionDispatchInfo failure = null;
                var failed = new HashSet<TransferTable>();
                Action<TransferTable, Action> step = (table, action) =>
                {
                    if (failed.Contains(table))
                        return;
                    try
                    {
                        action();
                    }
                    catch (Exception ex) when (transaction == null && options.ContinueOnError
                        && (ex is DataWriteException || ex is DataConversionException || ex is ConstraintConflictException))
                    {
                        failed.Add(table);
                        if (failure == null)
                            failure = ExceptionDispatchInfo.Capture(ex);
                    }
                };
                try
                {
                    Execute(connection, transaction, ForeignKeyChecksSql(false), options.CommandTimeout);
                    foreach (TransferTable table in Enumerable.Reverse(tables).Where(t => options.DropTables && info.Table(t.Name) != null))
                        DropTable(connection, transaction, table, info.Table(table.Name), options);
                    foreach (TransferTable table in tables)
                        targets[table] = PrepareTable(connection, transaction, table, options.DropTables ? null : info.Table(table.Name), options, indexNames);
                    if (options.UseTransaction && transaction == null)
                        transaction = connection.BeginTransaction();

                    if (options.DeleteData)
                        foreach (TransferTable table in Enumerable.Reverse(tables))
                            step(table, () => Run(table, targets[table], () => Execute(connection, transaction, "DELETE FROM " + Name(targets[table].Name, options), options.CommandTimeout)));
                    Execute(connection, transaction, ForeignKeyChecksSql(true), options.CommandTimeout);
                    foreach (TransferTable table in tables)
                        step(table, () => WriteTable(connection, transaction, table, targets[table], mapping));
                    if (options.TransferIdentity && options.TransferData)
                        foreach (TransferTable table in tables.Where(t => t.Rows.Count > 0))
                            foreach (ColumnInfo column in targets[table].Columns.Where(c => c.IsIdentity))
                                step(table, () => Run(table, targets[table], () => RestartIdentity(connection, transaction, targets[table].Name, column.Name, options.CommandTimeout)));
                    if (options.TransferForeignKeys && CanAddForeignKeys)
                        foreach (TransferTable table in set.Tables.Where(t => info.Table(t.Name) == null || options.DropTables))
                            AddForeignKeys(connection, transaction, set, table, options);
                    if (transaction != null)
                        transaction.Commit();
                }
                catch
                {
                    Rollback(transaction);
                    throw;
                }
                if (failure != null)
                    failure.Throw();
            }
        }

        private static void Rollback(DbTransaction transaction)
        {
            try
            {
                if (transaction != null && transaction.Connection != null)
                    transaction.Rollback();
            }
            catch (Exception)
            {
                // The original failure is what is reported.
            }
        }

        /// <summary>The tables of the set, each after the ones it references by the source's foreign keys; the tables of a cycle keep their order.</summary>
        private static List<TransferTable> ByForeignKeys(TransferSet set)
        {
            Dictionary<TransferTable, List<TransferTable>> references = set.Tables.ToDictionary(t => t, t => set.Tables.Where(r => t.Settings is TableInfo
                && ((TableInfo)t.Settings).Constraints.OfType<ForeignKeyConstraintInfo>().Any(k => k.ReferenceTable == r.Settings)).ToList());
            // The tables each one references, directly or through others (itself too, in a cycle).
            var reached = new Dictionary<TransferTable, HashSet<TransferTable>>();
            foreach (TransferTable table in set.Tables)
            {
                var found = new HashSet<TransferTable>();
                for (var next = new Stack<TransferTable>(references[table]); next.Count > 0; )
                {
                    TransferTable referenced = next.Pop();
                    if (found.Add(referenced))
                        references[referenced].ForEach(next.Push);
                }
                reached[table] = found;
            }
            var left = set.Tables.ToList();
            var ordered = new List<TransferTable>();
            while (left.Count > 0)
            {
                // The first table whose references left all lead back to it (it references none left, or only its own cycle), with its cycle.
                TransferTable first = left.First(t => left.All(r => !reached[t].Contains(r) || reached[r].Contains(t)));
                List<TransferTable> group = left.Where(t => t == first || reached[first].Contains(t)).ToList();
                ordered.AddRange(group);
                left.RemoveAll(group.Contains);
            }
            return ordered;
        }

        /// <summary>Runs a statement on the target table, its database error reported as a failed write of the table.</summary>
        private void Run(TransferTable table, TableInfo target, Action statement)
        {
            try
            {
                statement();
            }
            catch (DbException ex)
            {
                throw Failure(ex, table, target, null);
            }
        }

        private void DropTable(DbConnection connection, DbTransaction transaction, TransferTable table, TableInfo target, TransferMappingOptions options)
        {
            try
            {
                Execute(connection, transaction, "DROP TABLE " + Name(target.Name, options), options.CommandTimeout);
            }
            catch (DbException ex)
            {
                throw new DataWriteException(string.Format("The table {0} cannot be prepared: {1}", table.Name, ex.Message), table, ConnectorTools.Rows(table), ex);
            }
        }

        /// <summary>
        /// Creates the missing target table as the options say (an index name the write took already is
        /// joined to the table's name); returns its definition.
        /// </summary>
        private TableInfo PrepareTable(DbConnection connection, DbTransaction transaction, TransferTable table, TableInfo target, TransferMappingOptions options, ISet<string> indexNames)
        {
            try
            {
                if (target != null)
                    return target;
                if (!options.CreateTables)
                    throw new DataWriteException(string.Format("The table {0} does not exist, and tables are not created.", table.Name), table, ConnectorTools.Rows(table), null);

                var source = table.Settings as TableInfo;
                bool transferIndexes = options.TransferIndexes && source != null;
                List<ConstraintInfo> keys = (transferIndexes ? source.Constraints : new List<ConstraintInfo>())
                    .Where(k => (k.ConstraintType == ConstraintType.PrimaryKey || k.ConstraintType == ConstraintType.Unique) && TargetColumns(table, k.Columns, options) != null).ToList();
                List<IndexInfo> indexes = (transferIndexes ? source.Indexes : new List<IndexInfo>()).Where(i => TargetColumns(table, i.Columns, options) != null).ToList();
                List<ColumnInfo> keyed = keys.SelectMany(k => k.Columns).Concat(indexes.SelectMany(i => i.Columns)).ToList();
                string columns = string.Join(", ", table.Columns.Select(c => Name(c.Name, options) + " "
                    + SqlType(c.DataType, keyed.Contains(c.Settings as ColumnInfo) ? ((ColumnInfo)c.Settings).Length ?? 255 : (int?)null) + ColumnClauses(c.Settings as ColumnInfo, options)));
                foreach (ConstraintInfo key in keys)
                    columns += ", " + (key.ConstraintType == ConstraintType.PrimaryKey ? "PRIMARY KEY (" : "UNIQUE (") + TargetColumns(table, key.Columns, options) + ")";
                TransferColumn identity = options.TransferIdentity && IdentityKeyRequired ? table.Columns.FirstOrDefault(c => c.Settings is ColumnInfo && ((ColumnInfo)c.Settings).IsIdentity) : null;
                if (identity != null && !keys.Any(k => Equals(k.Columns[0], identity.Settings)))
                    columns += ", KEY (" + Name(identity.Name, options) + ")";
                Execute(connection, transaction, "CREATE TABLE " + Name(table.Name, options) + " (" + columns + ")", options.CommandTimeout);
                foreach (IndexInfo index in indexes)
                    Execute(connection, transaction, "CREATE " + (index.IsUnique ? "UNIQUE " : "") + "INDEX " + Name(indexNames.Add(index.Name) ? index.Name : table.Name + "_" + index.Name, options)
                        + " ON " + Name(table.Name, options) + " (" + TargetColumns(table, index.Columns, options) + ")", options.CommandTimeout);

                var created = new DatabaseInfo();
                created.Tables.Add(ReadTableInfo(connection, transaction, options.QuoteIdentifiers ? table.Name : ReadTableNames(connection, transaction)
                    .FirstOrDefault(n => string.Equals(n, table.Name, StringComparison.OrdinalIgnoreCase)) ?? table.Name));
                ReadKeys(connection, transaction, created);
                return created.Tables[0];
            }
            catch (DbException ex)
            {
                throw new DataWriteException(string.Format("The table {0} cannot be prepared: {1}", table.Name, ex.Message), table, ConnectorTools.Rows(table), ex);
            }
        }

        /// <summary>The DEFAULT (a constant only) and identity clauses of a created column, as the options say.</summary>
        private string ColumnClauses(ColumnInfo source, TransferMappingOptions options)
        {
            if (source == null)
                return "";
            string constant = options.TransferDefaults ? ConstantDefault(source.DefaultValue) : null;
            return (constant == null ? "" : " DEFAULT " + constant) + (options.TransferIdentity && source.IsIdentity && IdentityClause != null ? " " + IdentityClause : "");
        }

        /// <summary>A default that is a number or a quoted text (without enclosing parentheses or a PostgreSQL cast); null for any other expression.</summary>
        private static string ConstantDefault(string expression)
        {
            string value = (expression ?? "").Trim();
            while (value.StartsWith("(") && value.EndsWith(")"))
                value = value.Substring(1, value.Length - 2).Trim();
            value = Regex.Replace(value, "::[\\w\\s]+$", "");
            return Regex.IsMatch(value, "^(-?\\d+(\\.\\d+)?|N?'([^']|'')*')$") ? value : null;
        }

        /// <summary>The target names of the source's columns in the table, joined; null when one of them is not transferred.</summary>
        private string TargetColumns(TransferTable table, IEnumerable<ColumnInfo> columns, TransferMappingOptions options)
        {
            List<TransferColumn> found = columns.Select(c => table.Columns.FirstOrDefault(t => t.Settings == c)).ToList();
            return found.Count == 0 || found.Contains(null) ? null : string.Join(", ", found.Select(c => Name(c.Name, options)));
        }

        /// <summary>Adds the source's foreign keys of a created table that reference a transferred table.</summary>
        private void AddForeignKeys(DbConnection connection, DbTransaction transaction, TransferSet set, TransferTable table, TransferMappingOptions options)
        {
            var source = table.Settings as TableInfo;
            foreach (ForeignKeyConstraintInfo key in source == null ? new ForeignKeyConstraintInfo[0] : source.Constraints.OfType<ForeignKeyConstraintInfo>())
            {
                TransferTable referenced = set.Tables.FirstOrDefault(t => t.Settings == key.ReferenceTable);
                string columns = TargetColumns(table, key.Columns, options);
                string referencedColumns = referenced == null ? null : TargetColumns(referenced, key.ReferenceColumns, options);
                if (columns == null || referencedColumns == null)
                    continue;
                try
                {
                    Execute(connection, transaction, "ALTER TABLE " + Name(table.Name, options) + " ADD " + (key.Name == null ? "" : "CONSTRAINT " + Name(key.Name, options) + " ")
                        + "FOREIGN KEY (" + columns + ") REFERENCES " + Name(referenced.Name, options) + " (" + referencedColumns + ")", options.CommandTimeout);
                }
                catch (DbException ex)
                {
                    throw new DataWriteException(string.Format("The foreign key {0} of table {1} cannot be added: {2}", key.Name, table.Name, ex.Message), table, ConnectorTools.Rows(table), ex);
                }
            }
        }

        private string Name(string name, TransferMappingOptions options)
        {
            return options.QuoteIdentifiers ? QuoteIdentifier(name) : name;
        }

        /// <summary>The type of a created column; text in a key or index of the length given, bounded.</summary>
        private string SqlType(Type type, int? keyLength)
        {
            type = type == null ? typeof(string) : Nullable.GetUnderlyingType(type) ?? type;
            int index;
            if (type == typeof(bool))
                index = 0;
            else if (type == typeof(short) || type == typeof(byte) || type == typeof(sbyte))
                index = 1;
            else if (type == typeof(int) || type == typeof(ushort))
                index = 2;
            else if (type == typeof(long) || type == typeof(uint) || type == typeof(ulong))
                index = 3;
            else if (type == typeof(decimal))
                index = 4;
            else if (type == typeof(float))
                index = 5;
            else if (type == typeof(double))
                index = 6;
            else if (type == typeof(DateTime))
                index = 7;
            else if (type == typeof(Guid))
                index = 8;
            else if (type == typeof(byte[]))
                index = 9;
            else
                index = 10;
            return index == 10 && keyLength.HasValue ? string.Format(CultureInfo.InvariantCulture, TypeNames[11], keyLength) : TypeNames[index];
        }

        private static DbType? DbTypeOf(Type type)
        {
            type = type == null ? null : Nullable.GetUnderlyingType(type) ?? type;
            if (type == null || type == typeof(object))
                return null;
            if (type == typeof(byte[]))
                return DbType.Binary;
            if (type == typeof(Guid))
                return DbType.Guid;
            if (type == typeof(DateTimeOffset))
                return DbType.DateTimeOffset;
            if (type == typeof(TimeSpan))
                return DbType.Time;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return DbType.Boolean;
                case TypeCode.Byte: return DbType.Byte;
                case TypeCode.Int16: return DbType.Int16;
                case TypeCode.Int32: return DbType.Int32;
                case TypeCode.Int64: return DbType.Int64;
                case TypeCode.Decimal: return DbType.Decimal;
                case TypeCode.Single: return DbType.Single;
                case TypeCode.Double: return DbType.Double;
                case TypeCode.DateTime: return DbType.DateTime;
                case TypeCode.String: return DbType.String;
                default: return null;
            }
        }

        /// <summary>The parameter for the index-th value (null: a typed NULL for the column).</summary>
        protected virtual DbParameter CreateParameter(DbCommand command, int index, object value, ColumnInfo column)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = "p" + index;
            DbType? type = value == null ? DbTypeOf(column.DataType) : null;
            if (type.HasValue)
                parameter.DbType = type.Value;
            parameter.Value = value ?? DBNull.Value;
            return parameter;
        }

        private void WriteTable(DbConnection connection, DbTransaction transaction, TransferTable table, TableInfo target, TransferMapping mapping)
        {
            TransferMappingOptions options = mapping.Options;
            string source = ConnectorTools.SourceTableName(mapping, table.Name);
            var columns = new ColumnInfo[table.Columns.Count];
            for (int i = 0; i < columns.Length; i++)
            {
                columns[i] = target.Column(table.Columns[i].Name);
                if (columns[i] == null)
                    throw new DataWriteException(string.Format("The table {0} has no column {1}.", table.Name, table.Columns[i].Name), table, ConnectorTools.Rows(table), null);
            }
            table.TargetInsertSql = "INSERT INTO " + Name(target.Name, options)
                + " (" + string.Join(", ", columns.Select(c => Name(c.Name, options))) + ")"
                + " VALUES (" + string.Join(", ", columns.Select((c, i) => ParameterPlaceholder(i))) + ")";

            DbTransaction batch = transaction ?? connection.BeginTransaction();
            int batchRows = 0;
            TransferRow current = null;
            try
            {
                Execute(connection, batch, mapping.GetPreScript(DisplayName, source), options.CommandTimeout);
                bool identity = options.TransferIdentity && columns.Any(c => c.IsIdentity);
                if (identity)
                    Execute(connection, batch, IdentityInsertSql(Name(target.Name, options), true), options.CommandTimeout);
                if (options.TransferData)
                {
                    using (DbCommand command = Command(connection, batch, table.TargetInsertSql, options.CommandTimeout))
                    {
                        foreach (TransferRow row in table.Rows)
                        {
                            ThrowIfCancelled();
                            current = row;
                            command.Parameters.Clear();
                            for (int i = 0; i < columns.Length; i++)
                            {
                                object value = ConnectorTools.ConvertCell(table, row, i, columns[i].DataType, columns[i]);
                                command.Parameters.Add(CreateParameter(command, i, value, columns[i]));
                            }
                            command.ExecuteNonQuery();

                            if (transaction == null && options.BatchSize > 0 && ++batchRows >= options.BatchSize)
                            {
                                batch.Commit();
                                batch.Dispose();
                                batch = connection.BeginTransaction();
                                command.Transaction = batch;
                                batchRows = 0;
                            }
                        }
                    }
                }
                current = null;
                if (identity)
                    Execute(connection, batch, IdentityInsertSql(Name(target.Name, options), false), options.CommandTimeout);
                Execute(connection, batch, mapping.GetPostScript(DisplayName, source), options.CommandTimeout);
                if (transaction == null)
                    batch.Commit();
            }
            catch (Exception ex) when (ex is DbException || (current != null && ConnectorTools.IsConversionError(ex)))
            {
                // A provider that cannot bind a value throws a cast, format or argument error.
                if (transaction == null)
                    Rollback(batch);
                var dbException = ex as DbException;
                throw dbException != null ? Failure(dbException, table, target, current) : ConnectorTools.ConversionFailure(table, current, -1, null, ex);
            }
            catch
            {
                if (transaction == null)
                    Rollback(batch);
                throw;
            }
            finally
            {
                if (transaction == null)
                    batch.Dispose();
            }
        }

        /// <summary>The engine's exception for a database error while writing the row (null: a script or statement without a row).</summary>
        private Exception Failure(DbException ex, TransferTable table, TableInfo target, TransferRow row)
        {
            FailureKind kind = row == null ? FailureKind.Write : Classify(ex);
            if (kind == FailureKind.Conversion)
                return ConnectorTools.ConversionFailure(table, row, -1, null, ex);
            if (kind == FailureKind.Write)
                return new DataWriteException(string.Format("Writing table {0} failed: {1}", table.Name, ex.Message), table,
                    row == null ? ConnectorTools.Rows(table) : ConnectorTools.Rows(table, row), ex);

            string name = ConstraintName(ex);
            ConstraintInfo constraint = target.Constraints.FirstOrDefault(c => name != null && string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
            if (constraint == null && kind == FailureKind.ForeignKey)
            {
                // A provider that names no constraint (SQLite): the table's only foreign key is the one.
                List<ConstraintInfo> keys = target.Constraints.Where(c => c.ConstraintType == ConstraintType.ForeignKey).ToList();
                constraint = name == null && keys.Count == 1 ? keys[0] : new ForeignKeyConstraintInfo(name, target, new TableInfo(string.Empty));
            }
            if (constraint == null)
                constraint = kind == FailureKind.Check ? new CheckConstraintInfo(name, target, null)
                    : new ConstraintInfo(name, kind == FailureKind.PrimaryKey ? ConstraintType.PrimaryKey : ConstraintType.Unique, target);
            return new ConstraintConflictException(new[] { new ConstraintConflict(constraint, ex.Message, ConnectorTools.Rows(table, row)) }, ex);
        }
    }
}
