using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;
using zalnomex.DbTransfer.Connectors.Default.Csv;
using zalnomex.DbTransfer.Shared.Connectors;
using zalnomex.DbTransfer.Shared.Localization;
using zalnomex.DbTransfer.Shared.Mapping;
using zalnomex.DbTransfer.Shared.Model;
using zalnomex.DbTransfer.Shared.Model.Database;
using zalnomex.DbTransfer.Shared.Tools.Tasks;
using zalnomex.DbTransfer.Tools;
using zalnomex.DbTransfer.Transfer;
using zalnomex.DbTransfer.UserInterface.ViewModels;

namespace zalnomex.DbTransfer.Tests
{
    /// <summary>The program's classes that load without WPF.</summary>
    public class ProgramTests
    {
        // ApplicationManager loads the mapping file into Mapping and sets the pattern after it
        // (or before, through SourceTable): either way the mapping in use filters by it.
        [Fact]
        public void TransferSettingsPushPatternIntoMapping()
        {
            var settings = new TransferSettings { Pattern = "ord*", PatternMode = PatternMode.Include };
            var loaded = new TransferMapping();
            settings.Mapping = loaded;

            Assert.Equal("ord*", loaded.Pattern);
            Assert.False(loaded.IsTableSelected("CSV", "customers"));

            settings.PatternMode = PatternMode.Exclude;
            Assert.True(loaded.IsTableSelected("CSV", "customers"));
            Assert.False(loaded.IsTableSelected("CSV", "orders"));
        }

        // The start reads the connectors' names from the translations workbook; the wizard keys
        // a mapping's scripts by those names and each connector finds them by its own.
        [Fact]
        public void TranslationsNameEachConnectorAsItNamesItself()
        {
            var provider = new XlsTranslationsProvider(typeof(TransferManager).Assembly.GetManifestResourceStream("data/translations/translations-en-US.xls"));
            Translator.Instance.Initialize(provider, null);

            foreach (string name in new[] { "MsSql.MsSql", "Xls.Xls", "Csv.Csv", "Oracle.Oracle", "Odbc.Odbc", "OleDb.OleDb", "MySql.MySql",
                "PostgreSQL.PostgreSQL", "SQLite.SQLite", "Xml.Xml" })
            {
                Type type = typeof(CsvDataConnector).Assembly.GetType("zalnomex.DbTransfer.Connectors.Default." + name + "DataConnector", true);
                Assert.Equal(((DataConnector)Activator.CreateInstance(type)).DisplayName, new DefaultAssemblyLocalizer().GetDisplayName(type));
            }
        }

        // The console prints the failing rows of a write or conversion error with the dumper.
        [Fact]
        public void DumperDrawsTheTable()
        {
            var table = new TransferTable("t");
            table.Columns.Add(new TransferColumn("Id", typeof(int)));
            table.Columns.Add(new TransferColumn("Name", typeof(string)));
            table.Rows.Add(new TransferRow(new object[] { 1, "a\nb" }));
            table.Rows.Add(new TransferRow(new object[] { 12345, null }));
            table.Rows.Add(new TransferRow(new object[] { 2, new string('x', 52) }));

            string text = new TransferTableDumper().DumpTransferTable(table);

            string line = "+-----+" + new string('-', 52) + "+";
            string expected = string.Join(Environment.NewLine,
                line, "|Id   |Name" + new string(' ', 48) + "|", line,
                "|1    |a b" + new string(' ', 49) + "|", line,
                "|12345|" + new string(' ', 52) + "|", line,
                "|2    |" + new string('x', 47) + "...  |", line, "");
            Assert.Equal(expected, text);
        }

        // The about window and the update check show the build of an assembly: its name, version
        // and the link time from its PE header (here a non-deterministic build of 2019-06-08).
        [Fact]
        public void BuildInfoReadsNameVersionAndLinkDate()
        {
            AssemblyBuildInfo info = AssemblyBuildInfo.GetBuildInfo(typeof(System.Data.SQLite.SQLiteConnection));

            var linked = new DateTime(2019, 6, 8, 16, 52, 45);
            Assert.Equal("System.Data.SQLite", info.BuildName);
            Assert.Equal(new Version(1, 0, 111, 0), info.BuildVersion);
            Assert.Equal(linked + TimeZone.CurrentTimeZone.GetUtcOffset(linked), info.BuildDate);
        }

        // Before SQLite is used, a SQLite.Interop.dll of the other bitness beside the program is
        // replaced by the embedded one that fits the process (checked through the PE header).
        [Fact]
        public void SQLiteInitializeReplacesLibraryOfTheOtherBitness()
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(SQLiteHelper).Assembly.Location), "SQLite.Interop.dll");
            bool is64 = IntPtr.Size == 8;
            File.WriteAllBytes(file, SQLiteHelper.GetSQLiteLibrary(!is64));
            try
            {
                Assert.Equal(!is64, SQLiteHelper.IsDll64Bit(file));

                SQLiteHelper.Initialize();

                Assert.Equal(is64, SQLiteHelper.IsDll64Bit(file));
                Assert.Equal(SQLiteHelper.GetSQLiteLibrary(is64), File.ReadAllBytes(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Theory]
        [InlineData(true, 0x1c0, "Unknow dll machine type")]
        [InlineData(false, 0x8664, "Can't find PE header")]
        public void PeHeaderReadingRejectsOtherFiles(bool peSignature, int machine, string message)
        {
            var bytes = new byte[0x100];
            BitConverter.GetBytes(0x80).CopyTo(bytes, 0x3C);
            if (peSignature)
                new byte[] { (byte)'P', (byte)'E', 0, 0 }.CopyTo(bytes, 0x80);
            BitConverter.GetBytes((ushort)machine).CopyTo(bytes, 0x84);
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, bytes);
                Exception ex = Assert.ThrowsAny<Exception>(() => SQLiteHelper.IsDll64Bit(file));
                Assert.StartsWith(message, ex.Message);
            }
            finally
            {
                File.Delete(file);
            }
        }

        // The mapping editor: edits mark the mapping changed, ResetHasChanges (after loading a
        // mapping) clears that, and the include-all boxes follow and set their members.
        [Fact]
        public void MappingModelsTrackChangesAndIncludeAll()
        {
            var mapping = new TransferMappingModel();
            var orders = new TableMappingModel { SourceName = "orders", DestinationName = "orders" };
            var customers = new TableMappingModel { SourceName = "customers", DestinationName = "customers" };
            mapping.AddTable(orders);
            mapping.AddTable(customers);
            var id = new ColumnMappingModel { SourceName = "id", DestinationName = "id" };
            var name = new ColumnMappingModel { SourceName = "name", DestinationName = "name" };
            orders.AddColumn(id);
            orders.AddColumn(name);
            mapping.ResetHasChanges();
            var raised = new List<string>();
            mapping.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            Assert.False(mapping.HasChanges);
            Assert.Equal(true, mapping.IncludeAllTables);
            name.Include = false;
            Assert.Null(orders.Include);
            Assert.True(orders.HasChanges);
            Assert.True(mapping.HasChanges);
            Assert.Contains("HasChanges", raised);

            mapping.ResetHasChanges();
            Assert.False(mapping.HasChanges);
            orders.Include = true;
            Assert.True(name.Include);
            orders.Include = null;
            Assert.Equal(false, orders.Include);

            customers.IncludeInTransfer = false;
            Assert.Null(mapping.IncludeAllTables);
            Assert.Contains("IncludeAllTables", raised);
            mapping.IncludeAllTables = false;
            Assert.Equal(false, mapping.IncludeAllTables);
            Assert.False(orders.IncludeInTransfer);
        }

        // The wizard's Formats step edits the mapping's Options; StartTransfer saves the mapping
        // for the run only when it HasChanges.
        [Fact]
        public void OptionsChangeIsMappingChange()
        {
            var mapping = new TransferMappingModel();
            mapping.ResetHasChanges();

            mapping.Options.DropTables = true;
            Assert.True(mapping.HasChanges);
            mapping.ResetHasChanges();
            Assert.False(mapping.HasChanges);
            mapping.Options.BatchSize = 50;
            Assert.True(mapping.HasChanges);
        }

        // The command line carries no RawSqlMode pattern, so the wizard saves its pattern in the
        // mapping file that ApplicationManager loads. (The wizard's setters notify WPF's
        // CommandManager, which does not load here: the fields are set directly.)
        [Fact]
        public void WizardSavesPatternInMappingFile()
        {
            var wizard = new SettingsWindowViewModel();
            string file = Path.GetTempFileName();
            void Set(string field, object value) => typeof(SettingsWindowViewModel).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(wizard, value);
            Set("_pattern", "^ord");
            Set("_patternMode", PatternMode.RawSqlMode);
            Set("_mappingPath", file);
            try
            {
                wizard.SaveMapping();
                TransferMapping read = TransferMapping.Deserialize(XElement.Load(file));

                Assert.Equal(PatternMode.RawSqlMode, read.PatternMode);
                Assert.Equal("^ord", read.Pattern);
            }
            finally
            {
                File.Delete(file);
            }
        }

        // Entering the wizard's Mapping step loads the mapping on a worker thread: a source that
        // cannot be connected to ends that load as failed, with the reason, not the program.
        [Fact]
        public void WizardMappingLoadFailsOnUnreachableSource()
        {
            var wizard = new SettingsWindowViewModel();
            void Set(string field, object value) => typeof(SettingsWindowViewModel).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(wizard, value);
            using (var source = new Store("PostgreSQL"))
            using (var target = new Store("CSV"))
            {
                DataConnectorDetails details = source.Details;
                DataConnector unreachable = details.DataConnector;
                details.ApplyParameters(unreachable, new Dictionary<string, string>(source.Arguments) { ["Database"] = "dbtransfer_missing" });
                Set("_currentInDataConnector", unreachable);
                Set("_currentOutDataConnector", target.Connector());

                typeof(SettingsWindowViewModel).GetMethod("BackgroundLoadMapping", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(wizard, new object[] { null });

                Assert.Equal(TaskStatus.Failed, TaskProgressManager.TaskProgress.Value.Status);
                Assert.Contains("dbtransfer_missing", TaskProgressManager.TaskProgress.Value.StatusMessage);
            }
        }

        // The wizard's history is saved to the settings file and read back at the next start
        // (the cached settings are dropped for that): a tab as the CSV delimiter stays a tab.
        [Fact]
        public void SettingsHistoryKeepsWhiteSpaceValue()
        {
            string file = Shared.Settings.SettingsManager.SettingsFilePath;
            byte[] kept = File.Exists(file) ? File.ReadAllBytes(file) : null;
            FieldInfo active = typeof(Shared.Settings.SettingsManager).GetField("_activeApplicationSettings", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                var entry = new Shared.Settings.TransferSettings();
                entry.InParameterValues.Add(new Shared.Settings.DataConnectorParameterValue { Name = "Delimiter", Value = "\t" });
                Shared.Settings.SettingsManager.ActiveApplicationSettings.TransferHistory.Add(entry);
                Shared.Settings.SettingsManager.ActiveApplicationSettings.Save();
                active.SetValue(null, null);

                Assert.Equal("\t", Shared.Settings.SettingsManager.ActiveApplicationSettings.TransferHistory.Last().InParameterValues.Single().Value);
            }
            finally
            {
                active.SetValue(null, null);
                if (kept == null)
                    File.Delete(file);
                else
                    File.WriteAllBytes(file, kept);
            }
        }

        // The mapping editor offers the column and table names of both databases, each once.
        [Fact]
        public void EditMappingsOffersNamesOfBothDatabases()
        {
            DatabaseInfo Database(string table, params string[] columns)
            {
                var info = new DatabaseInfo();
                var t = new TableInfo(table);
                t.Columns.AddRange(columns.Select(c => new ColumnInfo(c, typeof(string))));
                info.Tables.Add(t);
                info.Tables.Add(new TableInfo("common"));
                return info;
            }
            var model = new EditMappingsWindowViewModel
            {
                SourceDatabaseInfo = Database("orders", "id", "name"),
                DestinationDatabaseInfo = Database("Bestellung", "name", "datum")
            };

            Assert.Empty(model.AvailableDestinationColumnNames);
            model.SelectedTable = new TableMappingModel { SourceName = "orders", DestinationName = "bestellung" };

            Assert.Equal(new[] { "datum", "id", "name" }, model.AvailableDestinationColumnNames);
            Assert.Equal(new[] { "Bestellung", "common", "orders" }, model.AvailableDestinationTableNames);
        }
    }
}
