using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using zalnomex.DbTransfer.Connectors.Default.MsSql;
using zalnomex.DbTransfer.Connectors.Default.PostgreSQL;
using zalnomex.DbTransfer.Shared.Connectors;
using zalnomex.DbTransfer.Shared.Exceptions;
using zalnomex.DbTransfer.Shared.Mapping;
using zalnomex.DbTransfer.Shared.Model;
using zalnomex.DbTransfer.Shared.Model.Database;

namespace zalnomex.DbTransfer.Tests
{
    [Collection("stores")]
    public class ConnectorTests
    {
        public static IEnumerable<object[]> Runnable
        {
            get { return new[] { "CSV", "XML", "XLS", "PostgreSQL", "MySQL", "ODBC" }.Select(k => new object[] { k }); }
        }

        // What WriteData writes, LoadData reads back: names, values, types and nulls.
        [Theory]
        [MemberData(nameof(Runnable))]
        public void WrittenRowsReadBack(string kind)
        {
            using (var store = new Store(kind))
            {
                string name = store.NewTable();
                var set = new TransferSet { Mapping = Store.Only(name) };
                TransferTable sample = Store.Sample(name);
                // The first DateTime: before Excel's first day, and Npgsql's -infinity.
                sample.Rows.Add(new TransferRow(new object[] { 3, "x", 0m, DateTime.MinValue, false }));
                set.Tables.Add(sample);

                store.Connector().WriteData(set);
                TransferMapping mapping = Store.Only(name);
                var finite = new TableMapping(name);
                finite.SetScripts("PostgreSQL", null, null, "day IS NULL OR isfinite(day)"); // -infinity reads back as the first DateTime too
                mapping.Tables.Add(finite);
                TransferSet loaded = store.Connector().LoadData(mapping);

                Store.AssertRows(sample, Assert.Single(loaded.Tables));
            }
        }

        // The mapping's options decide what happens to an existing target table: rows are
        // appended, deleted first, or the table is dropped; TransferData off writes no rows; a
        // missing table is refused when tables are not created.
        [Theory]
        [MemberData(nameof(Runnable))]
        public void WriteDataFollowsTheTableOptions(string kind)
        {
            using (var store = new Store(kind))
            {
                string name = store.NewTable();
                int Write(Action<TransferMappingOptions> options)
                {
                    var set = new TransferSet { Mapping = Store.Only(name) };
                    options(set.Mapping.Options);
                    set.Tables.Add(Store.Sample(name));
                    store.Connector().WriteData(set);
                    return Assert.Single(store.Connector().LoadData(Store.Only(name)).Tables).Rows.Count;
                }

                Assert.Equal(2, Write(o => { }));
                Assert.Equal(4, Write(o => { }));
                Assert.Equal(2, Write(o => o.DeleteData = true));
                Assert.Equal(2, Write(o => o.DropTables = true));
                Assert.Equal(0, Write(o => { o.DeleteData = true; o.TransferData = false; }));
                name = store.NewTable();
                Assert.IsType<DataWriteException>(Record.Exception(() => Write(o => o.CreateTables = false)));
            }
        }

        // A database source reads the rows the mapping's filter lets through; each side runs its
        // pre script before and its post script after the table, found by its connector's name.
        [Fact]
        public void FilterAndScriptsRunOnTheirSide()
        {
            using (var source = new Store("MySQL"))
            using (var target = new Store("PostgreSQL"))
            {
                string table = source.NewTable(), copy = target.NewTable();
                source.Execute("CREATE TABLE " + table + " (id int, name varchar(10))", "INSERT INTO " + table + " VALUES (1, 'a'), (2, 'b'), (3, 'c')");
                TransferMapping mapping = Store.Only(table);
                var tableMapping = new TableMapping(table) { TargetName = copy };
                tableMapping.SetScripts("MySQL", "UPDATE " + table + " SET name = 'x' WHERE id = 3", "DELETE FROM " + table + " WHERE id = 1", "id > 1");
                tableMapping.SetScripts("PostgreSQL", "INSERT INTO " + copy + " VALUES (9, 'pre')", "UPDATE " + copy + " SET name = upper(name)", "id < 0");
                mapping.Tables.Add(tableMapping);

                DataConnector reader = source.Connector(), writer = target.Connector();
                TransferSet set = reader.LoadData(mapping);
                mapping.Apply(set, reader.DisplayName, writer.DisplayName);
                writer.WriteData(set);

                Assert.Equal(new[] { "2|B", "3|X", "9|PRE" }, target.Connector().LoadData(Store.Only(copy)).Tables[0].Rows
                    .Select(r => string.Join("|", r.ItemArray)).OrderBy(r => r));
                Assert.Equal(2, source.Connector().LoadData(Store.Only(table)).Tables[0].Rows.Count);
            }
        }

        // The executors catch these and print the failing rows: a value the destination's column
        // cannot take, a row a NOT NULL column refuses, and a violated constraint.
        [Theory]
        [InlineData("v integer", "abc", typeof(DataConversionException))]
        [InlineData("v varchar(2)", "abcd", typeof(DataConversionException))]
        [InlineData("v integer NOT NULL", null, typeof(DataWriteException))]
        [InlineData("v integer PRIMARY KEY", "1", null)]
        [InlineData("v integer CHECK (v > 0)", "-1", null)]
        [InlineData("v integer REFERENCES {0} (id)", "7", null)]
        [InlineData("v integer PRIMARY KEY", "2", typeof(DataWriteException), "SELECT 1/0")]
        public void RefusedRowsRaiseTheEngineExceptions(string column, string value, Type expected, string failingPostScript = null)
        {
            using (var store = new Store("PostgreSQL"))
            {
                string parent = store.NewTable(), name = store.NewTable();
                store.Execute("CREATE TABLE " + parent + " (id integer PRIMARY KEY)", "INSERT INTO " + parent + " VALUES (1)",
                    "CREATE TABLE " + name + " (" + string.Format(column, parent) + ")",
                    "INSERT INTO " + name + " VALUES (1)");
                var table = new TransferTable(name);
                table.Columns.Add(new TransferColumn("v", typeof(string)));
                table.Rows.Add(new TransferRow(new object[] { value }));
                var set = new TransferSet { Mapping = Store.Only(name) };
                set.Tables.Add(table);
                if (failingPostScript != null)
                {
                    // The dropped and created table is rolled back too: the old one stays.
                    set.Mapping.Options.DropTables = true;
                    var scripts = new TableMapping(name);
                    scripts.SetScripts("PostgreSQL", null, failingPostScript, null);
                    set.Mapping.Tables.Add(scripts);
                }

                Exception ex = Record.Exception(() => store.Connector().WriteData(set));

                Assert.IsType(expected ?? typeof(ConstraintConflictException), ex);
                var conversion = ex as DataConversionException;
                if (conversion != null)
                    Assert.Equal(new object[] { value }, Assert.Single(conversion.RowsInError.Rows).ItemArray);
                var write = ex as DataWriteException;
                if (write != null && failingPostScript == null)
                    Assert.Equal(new object[] { value }, Assert.Single(write.FailingData.Rows).ItemArray);
                var conflict = ex as ConstraintConflictException;
                if (conflict != null)
                {
                    ConstraintConflict c = Assert.Single(conflict.Conflicts);
                    Assert.Equal(new object[] { value }, Assert.Single(c.FailingSqlQuery.Rows).ItemArray);
                    Assert.Equal(name, c.Constraint.Table.Name);
                    if (column.Contains("CHECK"))
                        Assert.IsType<CheckConstraintInfo>(c.Constraint);
                    if (column.Contains("PRIMARY"))
                        Assert.Equal(ConstraintType.PrimaryKey, c.Constraint.ConstraintType);
                    if (column.Contains("REFERENCES"))
                        Assert.Equal(parent, ((ForeignKeyConstraintInfo)c.Constraint).ReferenceTable.Name);
                }
                // The transaction is rolled back: only the row inserted before remains.
                Assert.Single(store.Connector().LoadData(Store.Only(name)).Tables[0].Rows);
            }
        }

        // A created table gets the source's primary key, unique and plain indexes (a text column in
        // one bounded, an index name another table took joined to its table's), foreign keys, constant
        // default and identity column (going on after the copied values), in both directions; with
        // the options off, none, but an identity column (MySQL gives it a key of its own). The chain
        // of tables, one referencing itself, is copied again, emptied and then dropped, referencing tables first.
        [Theory]
        [InlineData("PostgreSQL", "MySQL")]
        [InlineData("MySQL", "PostgreSQL")]
        public void CreatedTablesKeepKeysDefaultsAndIdentity(string from, string to)
        {
            using (var source = new Store(from))
            using (var target = new Store(to))
            {
                // In name order a referencing table comes first and a referenced one before its referencing one.
                string prefix = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
                string parent = source.NewTable(prefix + "_b"), child = source.NewTable(prefix + "_c"), grandchild = source.NewTable(prefix + "_a");
                if (from == "PostgreSQL")
                    source.Execute("CREATE TABLE " + parent + " (id int GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, code varchar(10) NOT NULL, qty int DEFAULT 5, label text)",
                        "CREATE UNIQUE INDEX " + parent + "_code ON " + parent + " (code)", "CREATE INDEX " + parent + "_label ON " + parent + " (label)",
                        "CREATE TABLE " + child + " (id int PRIMARY KEY, parent_id int REFERENCES " + parent + " (id), boss_id int REFERENCES " + child + " (id))",
                        "CREATE INDEX " + child + "_parent ON " + child + " (parent_id)",
                        "CREATE TABLE " + grandchild + " (code varchar(10) PRIMARY KEY, parent_id int REFERENCES " + parent + " (id), child_id int REFERENCES " + child + " (id))",
                        "CREATE INDEX " + grandchild + "_parent ON " + grandchild + " (parent_id)");
                else
                    source.Execute("CREATE TABLE " + parent + " (id int AUTO_INCREMENT PRIMARY KEY, code varchar(10) NOT NULL, qty int DEFAULT 5, label varchar(30),"
                        + " UNIQUE INDEX " + parent + "_code (code), INDEX " + parent + "_label (label))",
                        "CREATE TABLE " + child + " (id int PRIMARY KEY, parent_id int, boss_id int,"
                        + " FOREIGN KEY (parent_id) REFERENCES " + parent + " (id), FOREIGN KEY (boss_id) REFERENCES " + child + " (id))",
                        "CREATE TABLE " + grandchild + " (code varchar(10) PRIMARY KEY, parent_id int, child_id int,"
                        + " FOREIGN KEY (parent_id) REFERENCES " + parent + " (id), FOREIGN KEY (child_id) REFERENCES " + child + " (id))");
                source.Execute("INSERT INTO " + parent + " (code, label) VALUES ('a', 'x'), ('b', 'y')", "INSERT INTO " + child + " VALUES (1, 2, NULL), (2, 2, 1)",
                    "INSERT INTO " + grandchild + " VALUES ('g', 2, 1)");

                foreach (bool on in new[] { true, false })
                {
                    string newParent = target.NewTable(), newChild = target.NewTable(), newGrandchild = target.NewTable();
                    var mapping = new TransferMapping();
                    mapping.ApplyPatternMode(PatternMode.RawSqlMode);
                    mapping.ApplyPattern("^(" + parent + "|" + child + "|" + grandchild + ")$");
                    mapping.Tables.Add(new TableMapping(parent) { TargetName = newParent });
                    mapping.Tables.Add(new TableMapping(child) { TargetName = newChild });
                    mapping.Tables.Add(new TableMapping(grandchild) { TargetName = newGrandchild });
                    bool identity = on || to == "MySQL";
                    mapping.Options.TransferIndexes = mapping.Options.TransferForeignKeys = mapping.Options.TransferDefaults = on;
                    mapping.Options.TransferIdentity = identity;
                    Action copy = () =>
                    {
                        DataConnector reader = source.Connector(), writer = target.Connector();
                        TransferSet set = reader.LoadData(mapping);
                        mapping.Apply(set, reader.DisplayName, writer.DisplayName);
                        writer.WriteData(set);
                    };
                    Func<int[]> ids = () => target.Connector().LoadData(Store.Only(newParent)).Tables[0].Rows.Select(r => Convert.ToInt32(r.ItemArray[0])).OrderBy(i => i).ToArray();
                    Func<DatabaseInfo, int> foreignKeys = i => new[] { newChild, newGrandchild }.Sum(t => i.Table(t).Constraints.OfType<ForeignKeyConstraintInfo>().Count());
                    copy();

                    DatabaseInfo info = target.Connector().GetDatabaseInfo();
                    TableInfo created = info.Table(newParent);
                    Assert.Equal(on, created.Constraints.Any(k => k.ConstraintType == ConstraintType.PrimaryKey && k.Columns.Single().Name == "id"));
                    Assert.Equal(on, created.Constraints.Any(k => k.ConstraintType == ConstraintType.Unique && k.Columns.Single().Name == "code"));
                    Assert.Equal(on, created.Indexes.Any(i => i.Columns.Single().Name == "label"));
                    Assert.Equal(on, new[] { newChild, newGrandchild }.All(t => info.Table(t).Indexes.Any(i => i.Columns.Single().Name == "parent_id")));
                    Assert.Equal(on, created.Column("qty").DefaultValue == "5");
                    Assert.Equal(identity, created.Column("id").IsIdentity);
                    Assert.Equal(on, info.Table(newChild).Constraints.OfType<ForeignKeyConstraintInfo>()
                        .Any(k => k.ReferenceTable.Name == newParent && k.Columns.Single().Name == "parent_id" && k.ReferenceColumns.Single().Name == "id"));
                    Assert.Equal(on ? 4 : 0, foreignKeys(info));
                    if (identity)
                        target.Execute("INSERT INTO " + newParent + " (code) VALUES ('c')");
                    Assert.Equal(identity ? new[] { 1, 2, 3 } : new[] { 1, 2 }, ids());
                    if (!on)
                        continue;

                    foreach (Action<TransferMappingOptions> again in new Action<TransferMappingOptions>[] { o => o.DeleteData = true, o => o.DropTables = true })
                    {
                        again(mapping.Options);
                        copy();
                        Assert.Equal(4, foreignKeys(target.Connector().GetDatabaseInfo()));
                        Assert.Equal(new[] { 1, 2 }, ids());
                    }
                }
            }
        }

        // Command-line and wizard values are text, converted to each parameter's type.
        [Theory]
        [InlineData(typeof(MsSqlDataConnector), "IntegratedSecurity", "", true)]
        [InlineData(typeof(MsSqlDataConnector), "IntegratedSecurity", " FALSE", false)]
        [InlineData(typeof(PostgreSQLDataConnector), "Host", "db", null)]
        public void ApplyParametersConvertsText(Type type, string parameter, string text, object expected)
        {
            DataConnectorRegistry.Instance.RegisterConnector(type, null);
            DataConnectorDetails details = DataConnectorRegistry.Instance.GetDetails(type);
            DataConnector connector = details.DataConnector;
            var arguments = new Dictionary<string, string> { { parameter, text } };

            if (expected == null)
                Assert.Throws<ArgumentException>(() => details.ApplyParameters(connector, arguments));
            else
            {
                details.ApplyParameters(connector, arguments);
                Assert.Equal(expected, type.GetProperty(parameter).GetValue(connector, null));
            }
        }

        // A missing required parameter is reported under its property for that usage; the
        // wizard shows it at the parameter until a value is typed in.
        [Fact]
        public void ValidateReportsMissingRequiredParameters()
        {
            var connector = new PostgreSQLDataConnector { Server = "db", User = "u" };

            ValidationResult result = connector.Validate(DataConnectorUsage.DbTransferLight);
            Assert.Equal(new[] { "Database" }, result.Errors.Select(e => e.PropertyName));

            DataConnectorRegistry.Instance.RegisterConnector(typeof(PostgreSQLDataConnector), null);
            ParameterValue database = DataConnectorRegistry.Instance.GetDetails(typeof(PostgreSQLDataConnector)).Parameters
                .Where(p => p.Name == "Database").Select(p => connector.CreateParameterValue(DataConnectorUsage.Source, p)).Single();
            Assert.Single(database.ValidationErrors);
            database.Value = "dbtransfer_test";
            Assert.Empty(database.ValidationErrors);
            Assert.False(connector.Validate(DataConnectorUsage.Destination).ContainsErrors);
        }
    }
}
