using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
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
    /// connection, identifier quoting, parameter placeholders, column type names and how it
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
        /// byte[], and anything else (text).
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

        private static DbCommand Command(DbConnection connection, DbTransaction transaction, string sql, int timeout)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = transaction;
            if (timeout > 0)
                command.CommandTimeout = timeout;
            return command;
        }

        private static void Execute(DbConnection connection, DbTransaction transaction, string sql, int timeout)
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

        /// <summary>False where a DDL statement commits the transaction it runs in (tables are then prepared before it).</summary>
        protected virtual bool TransactionalDdl
        {
            get { return true; }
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
            var names = new List<string>();
            using (DbCommand command = Command(connection, transaction, sql, 0))
            using (DbDataReader reader = command.ExecuteReader())
                while (reader.Read())
                    names.Add(Convert.ToString(reader.GetValue(0)));
            return names;
        }

        private DatabaseInfo ReadDatabaseInfo(DbConnection connection)
        {
            var info = new DatabaseInfo();
            foreach (string name in ReadTableNames(connection, null))
                info.Tables.Add(ReadTableInfo(connection, null, name));
            if (ForeignKeysSql == null)
                return info;

            using (DbCommand command = Command(connection, null, ForeignKeysSql, 0))
            using (DbDataReader reader = command.ExecuteReader())
            {
                ForeignKeyConstraintInfo key = null;
                object keyId = null;
                while (reader.Read())
                {
                    object id = reader.FieldCount > 5 ? reader.GetValue(5) : null;
                    string name = reader.IsDBNull(0) ? null : Convert.ToString(reader.GetValue(0));
                    TableInfo table = info.Table(reader.GetString(1));
                    TableInfo referenced = info.Table(reader.GetString(3)) ?? new TableInfo(reader.GetString(3));
                    if (table == null)
                        continue;
                    if (key == null || key.Name != name || key.Table != table || !Equals(keyId, id))
                    {
                        keyId = id;
                        key = new ForeignKeyConstraintInfo(name, table, referenced);
                        table.Constraints.Add(key);
                    }
                    key.Columns.Add(table.Column(reader.GetString(2)) ?? new ColumnInfo(reader.GetString(2), null));
                    key.ReferenceColumns.Add(referenced.Column(reader.GetString(4)) ?? new ColumnInfo(reader.GetString(4), null));
                }
            }
            return info;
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
            var result = new TransferTable(table.Name);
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
        /// Drops (DropTables) and creates (CreateTables) the target tables first, then, in one
        /// transaction (UseTransaction) or in one per BatchSize rows, empties them (DeleteData),
        /// runs the pre script, inserts the rows (TransferData) and runs the post script. With
        /// UseTransaction the tables are prepared inside the transaction where the database can
        /// roll DDL back (TransactionalDdl), so a failed write keeps the old tables. With
        /// ContinueOnError and no transaction, a failed table does not stop the others; the first
        /// failure is thrown at the end.
        /// </summary>
        public override void WriteData(TransferSet set)
        {
            TransferMapping mapping = set.Mapping ?? new TransferMapping();
            TransferMappingOptions options = mapping.Options;
            using (DbConnection connection = Open())
            {
                DatabaseInfo info = ReadDatabaseInfo(connection);
                var targets = new Dictionary<TransferTable, TableInfo>();
                DbTransaction transaction = options.UseTransaction && TransactionalDdl ? connection.BeginTransaction() : null;
                ExceptionDispatchInfo failure = null;
                try
                {
                    foreach (TransferTable table in set.Tables)
                        targets[table] = PrepareTable(connection, transaction, table, info.Table(table.Name), options);
                    if (options.UseTransaction && transaction == null)
                        transaction = connection.BeginTransaction();

                    foreach (TransferTable table in set.Tables)
                    {
                        try
                        {
                            WriteTable(connection, transaction, table, targets[table], mapping);
                        }
                        catch (Exception ex) when (transaction == null && options.ContinueOnError
                            && (ex is DataWriteException || ex is DataConversionException || ex is ConstraintConflictException))
                        {
                            if (failure == null)
                                failure = ExceptionDispatchInfo.Capture(ex);
                        }
                    }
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

        /// <summary>Drops and creates the target table as the options say; returns its definition.</summary>
        private TableInfo PrepareTable(DbConnection connection, DbTransaction transaction, TransferTable table, TableInfo target, TransferMappingOptions options)
        {
            try
            {
                if (target != null && options.DropTables)
                {
                    Execute(connection, transaction, "DROP TABLE " + Name(target.Name, options), options.CommandTimeout);
                    target = null;
                }
                if (target != null)
                    return target;
                if (!options.CreateTables)
                    throw new DataWriteException(string.Format("The table {0} does not exist, and tables are not created.", table.Name), table, ConnectorTools.Rows(table), null);

                string columns = string.Join(", ", table.Columns.Select(c => Name(c.Name, options) + " " + SqlType(c.DataType)));
                Execute(connection, transaction, "CREATE TABLE " + Name(table.Name, options) + " (" + columns + ")", options.CommandTimeout);
                return ReadTableInfo(connection, transaction, options.QuoteIdentifiers ? table.Name : ReadTableNames(connection, transaction)
                    .FirstOrDefault(n => string.Equals(n, table.Name, StringComparison.OrdinalIgnoreCase)) ?? table.Name);
            }
            catch (DbException ex)
            {
                throw new DataWriteException(string.Format("The table {0} cannot be prepared: {1}", table.Name, ex.Message), table, ConnectorTools.Rows(table), ex);
            }
        }

        private string Name(string name, TransferMappingOptions options)
        {
            return options.QuoteIdentifiers ? QuoteIdentifier(name) : name;
        }

        private string SqlType(Type type)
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
            return TypeNames[index];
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
                if (options.DeleteData)
                    Execute(connection, batch, "DELETE FROM " + Name(target.Name, options), options.CommandTimeout);
                Execute(connection, batch, mapping.GetPreScript(DisplayName, source), options.CommandTimeout);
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
