/*
 * Runs whole transfers between Stores, the way the executors run them. Settings fills
 * TransferSettings from two stores' details and text arguments. Manager makes both connectors,
 * applies the parameters, checks the mapping with the target's Validate, and wraps the settings in
 * a TransferManager whose constructor never runs. Run then calls LoadData, WriteData and Dispose
 * in that order. The tests sit in the "stores" collection, so they never run alongside other tests
 * that use the same servers or the TransferEvents hub.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Xunit;
using zalnomex.DbTransfer.Shared.Exceptions;
using zalnomex.DbTransfer.Shared.Mapping;
using zalnomex.DbTransfer.Shared.Model;
using zalnomex.DbTransfer.Shared.Tools.Tasks;
using zalnomex.DbTransfer.Transfer;

namespace zalnomex.DbTransfer.Tests
{
    /// <summary>
    /// The transfer as the executors run it: TransferSettings as ApplicationManager fills them,
    /// then TransferManager's steps. The manager's constructor (connectors from the details,
    /// parameters applied, then progress weights and the notice, which need the hidden constants
    /// and WPF) and ValidateTransfer's progress entry (a hidden constant) cannot run here, so
    /// Run does their connector calls and then calls the manager's LoadData and WriteData.
    /// </summary>
    [Collection("stores")]
    public class TransferJobTests
    {
        /// <summary>
        /// An exception from LoadData or WriteData reaches the caller unchanged, and
        /// StepsRunAsTasksOfTheirConnectors checks for exactly that.
        /// </summary>
        private static void Run(TransferSettings settings)
        {
            TransferManager manager = Manager(settings);
            manager.LoadData();
            manager.WriteData();
            manager.Dispose();
        }

        private static TransferManager Manager(TransferSettings settings)
        {
            // The connectors are stored back in the settings so the tests can match a task's Owner
            // against them. Each call to Manager replaces both connectors.
            settings.InConnector = settings.InConnectorDetails.DataConnector;
            settings.InConnectorDetails.ApplyParameters(settings.InConnector, settings.InConnectorArguments);
            settings.OutConnector = settings.OutConnectorDetails.DataConnector;
            settings.OutConnectorDetails.ApplyParameters(settings.OutConnector, settings.OutConnectorArguments);
            TransferValidationResult validation = settings.OutConnector.Validate(settings.InConnector, settings.Mapping);
            // If validation finds errors, the test fails and the message lists each error on its
            // own line.
            Assert.False(validation.HasErrors, string.Join(Environment.NewLine, validation.Errors));

            // GetUninitializedObject skips the constructor, so _Settings is the only field that is
            // set. Only manager members that need nothing else can be called.
            var manager = (TransferManager)FormatterServices.GetUninitializedObject(typeof(TransferManager));
            typeof(TransferManager).GetField("_Settings", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, settings);
            return manager;
        }

        private static TransferSettings Settings(Store source, Store target)
        {
            return new TransferSettings
            {
                InConnectorDetails = source.Details, InConnectorArguments = source.Arguments,
                OutConnectorDetails = target.Details, OutConnectorArguments = target.Arguments
            };
        }

        /// <summary>
        /// No table is created in the target beforehand, so the transfer must create it. NewTable
        /// only registers the name so that Dispose drops it.
        /// </summary>
        [Fact]
        public void CsvFileReachesPostgreSQLTable()
        {
            using (var source = new Store("CSV"))
            using (var target = new Store("PostgreSQL"))
            {
                // The file has a quoted value that contains the delimiter, blank lines after each
                // row, and an empty name in row 2. Only two rows come back, so the blank lines are
                // not read as rows.
                File.WriteAllText(Path.Combine(source.Folder, "orders.csv"), "id;name;amount\r\n1;\"Smith; John\";12.50\r\n\r\n2;;7\r\n\r\n");
                string table = target.NewTable();
                TransferSettings settings = Settings(source, target);
                var orders = new TableMapping("orders") { TargetName = table };
                // Only "name" is renamed, to "customer". The id and amount columns keep their
                // source names.
                orders.Columns.Add(new ColumnMapping("name") { TargetName = "customer" });
                settings.Mapping.Tables.Add(orders);

                Run(settings);

                // Store.Only selects this table by an anchored pattern, because the shared
                // database may hold tables from other tests.
                TransferTable written = Assert.Single(target.Connector().LoadData(Store.Only(table)).Tables);
                Assert.Equal(new[] { "id", "customer", "amount" }, written.Columns.Select(c => c.Name));
                // The rows are sorted as strings because the order of rows read from the server is
                // not fixed. Row 2's empty name joins as an empty field.
                Assert.Equal(new[] { "1|Smith; John|12.50", "2||7" },
                    written.Rows.Select(r => string.Join("|", r.ItemArray)).OrderBy(r => r));
            }
        }

        // The console's SourceTable/TargetTable: one table by pattern, written under a new name.
        [Fact]
        public void MariaDBTableReachesXmlFile()
        {
            using (var source = new Store("MySQL"))
            using (var target = new Store("XML"))
            {
                // The second table shows that the pattern skips tables it does not match. Dispose
                // drops it before the first.
                string table = source.NewTable(), other = source.NewTable();
                source.Execute("CREATE TABLE " + table + " (id int PRIMARY KEY, name varchar(50), amount decimal(10,2), day datetime)",
                    "CREATE TABLE " + other + " (id int)",
                    "INSERT INTO " + table + " VALUES (1, 'Ärger', 12.50, '2024-02-29 13:45:10'), (2, NULL, NULL, NULL)");
                TransferSettings settings = Settings(source, target);
                settings.PatternMode = PatternMode.RawSqlMode;
                // Regex.Escape keeps the generated name literal inside the anchored pattern.
                settings.Pattern = "^" + Regex.Escape(table) + "$";
                settings.Mapping.Tables.Add(new TableMapping(table) { TargetName = "export" });

                Run(settings);

                var file = new DataSet();
                file.ReadXml(target.Arguments["FilePath"]);
                // Finding a single table named "export" proves that the other table was not
                // written and that the rename took effect.
                DataTable export = Assert.Single(file.Tables.Cast<DataTable>());
                Assert.Equal("export", export.TableName);
                // These are typed values (int, decimal, DateTime), so the XML file must carry its
                // column types for ReadXml to produce them.
                Assert.Equal(new object[] { 1, "Ärger", 12.50m, new DateTime(2024, 2, 29, 13, 45, 10) }, export.Rows[0].ItemArray);
                Assert.Equal(new object[] { 2, DBNull.Value, DBNull.Value, DBNull.Value }, export.Rows[1].ItemArray);
            }
        }

        // The load and the write run as tasks of their connectors, which end Success; Cancel as the
        // write starts stops it before its first row and rolls it back; a write that fails leaves its
        // task Running, for the transfer window to mark it Failed.
        [Fact]
        public void StepsRunAsTasksOfTheirConnectors()
        {
            using (var source = new Store("CSV"))
            using (var xml = new Store("XML"))
            using (var target = new Store("PostgreSQL"))
            {
                File.WriteAllText(Path.Combine(source.Folder, "t.csv"), "id;v\r\n1;2\r\n");
                string table = target.NewTable();
                // The target table is created with int columns, so the later value "abc" cannot be
                // converted.
                target.Execute("CREATE TABLE " + table + " (id int, v int)");
                TransferSettings toXml = Settings(source, xml), toTable = Settings(source, target);
                toTable.Mapping.Tables.Add(new TableMapping("t") { TargetName = table });
                var started = new List<TaskProgress>();
                TransferManager cancelled = null;
                EventHandler<TaskProgressEventArgs> handler = (s, e) =>
                {
                    started.Add(e.TaskProgress);
                    // cancelled stays null during the XML run, so only the table write is
                    // cancelled, at the moment its task starts.
                    if (cancelled != null && e.TaskProgress.Owner == toTable.OutConnector)
                        cancelled.Cancel();
                };
                TransferEvents.Instance.TaskStarted += handler;
                try
                {
                    Run(toXml);
                    // Each connector of the XML run started exactly one task, and that task ended
                    // Success.
                    Assert.All(new[] { toXml.InConnector, toXml.OutConnector }, c => Assert.Equal(TaskStatus.Success, Assert.Single(started, t => t.Owner == c).Status));

                    // Manager is called instead of Run so that cancelled already holds the manager
                    // when WriteData starts the write task.
                    cancelled = Manager(toTable);
                    cancelled.LoadData();
                    cancelled.WriteData();
                    Assert.Equal(TaskStatus.Cancelled, toTable.OutConnector.Task.Status);
                    // The table still exists but has no rows, so nothing from the cancelled write
                    // remained.
                    Assert.Empty(target.Connector().LoadData(Store.Only(table)).Tables[0].Rows);

                    cancelled = null;
                    File.WriteAllText(Path.Combine(source.Folder, "t.csv"), "id;v\r\n1;abc\r\n");
                    // Run calls Manager again, so toTable.OutConnector is a new connector, and it
                    // is that connector's task being checked.
                    Assert.IsType<DataConversionException>(Record.Exception(() => Run(toTable)));
                    Assert.Equal(TaskStatus.Running, toTable.OutConnector.Task.Status);
                }
                finally
                {
                    // TransferEvents.Instance is shared, so a handler left attached would keep
                    // collecting tasks from later tests.
                    TransferEvents.Instance.TaskStarted -= handler;
                }
            }
        }
    }
}
