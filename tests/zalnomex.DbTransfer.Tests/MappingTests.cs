using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using zalnomex.DbTransfer.Connectors.Default.Csv;
using zalnomex.DbTransfer.Shared.Connectors;
using zalnomex.DbTransfer.Shared.Exceptions;
using zalnomex.DbTransfer.Shared.Mapping;
using zalnomex.DbTransfer.Shared.Model;

namespace zalnomex.DbTransfer.Tests
{
    public class MappingTests
    {
        // The wizard writes Serialize().ToString() to the mapping file (SaveMapping); the
        // console reads it with XElement.Load and Deserialize (ApplicationManager).
        [Fact]
        public void MappingFileRoundTripKeepsEverything()
        {
            var mapping = new TransferMapping { Notice = "Read me\r\nfirst" };
            mapping.ApplyPattern("Ord*");
            mapping.ApplyPatternMode(PatternMode.Exclude);
            mapping.Options.CreateTables = false;
            mapping.Options.CaseSensitive = true;
            mapping.Options.BatchSize = 7;
            var table = new TableMapping("orders") { TargetName = "Bestellung", IsSelected = false };
            table.SetScripts("PostgreSQL", "SET a = 1;\r\nSELECT 1", null, "id > 1");
            table.Columns.Add(new ColumnMapping("id") { TargetName = "nr", IsSelected = false, DefaultValue = "" });
            table.Columns.Add(new ColumnMapping("name") { DefaultValue = "none" });
            mapping.Tables.Add(table);

            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, mapping.Serialize().ToString());
                TransferMapping read = TransferMapping.Deserialize(XElement.Load(file));

                Assert.Equal("Ord*", read.Pattern);
                Assert.Equal(PatternMode.Exclude, read.PatternMode);
                Assert.Equal("Read me\r\nfirst", read.Notice);
                Assert.False(read.Options.CreateTables);
                Assert.True(read.Options.CaseSensitive);
                Assert.Equal(7, read.Options.BatchSize);
                Assert.True(read.Options.TransferData);
                TableMapping t = Assert.Single(read.Tables);
                Assert.Equal(new object[] { "orders", "Bestellung", false }, new object[] { t.SourceName, t.TargetName, t.IsSelected });
                TableScripts scripts = t.Scripts["PostgreSQL"];
                Assert.Equal("SET a = 1;\r\nSELECT 1", scripts.PreScript);
                Assert.Null(scripts.PostScript);
                Assert.Equal("id > 1", scripts.Filter);
                Assert.Equal(new[] { "id|nr|False|", "name|name|True|none" },
                    t.Columns.Select(c => string.Join("|", c.SourceName, c.TargetName, c.IsSelected, c.DefaultValue)));
                Assert.Equal("", t.Columns[0].DefaultValue);
            }
            finally
            {
                File.Delete(file);
            }
        }

        // The pattern decides which tables a transfer reads (LoadData asks IsTableSelected).
        [Theory]
        [InlineData(PatternMode.None, "x*", "orders", true)]
        [InlineData(PatternMode.Include, "OR*", "orders", true)]
        [InlineData(PatternMode.Include, "or*", "customers", false)]
        [InlineData(PatternMode.Include, "ord?rs", "orders", true)]
        [InlineData(PatternMode.Include, "a.c", "abc", false)]
        [InlineData(PatternMode.Include, "ord", "orders", false)]
        [InlineData(PatternMode.Exclude, "or*", "orders", false)]
        [InlineData(PatternMode.Exclude, "or*", "customers", true)]
        [InlineData(PatternMode.RawSqlMode, "^ord|CUST", "my_customers", true)]
        [InlineData(PatternMode.RawSqlMode, "^ord$", "orders", false)]
        public void PatternSelectsTables(PatternMode mode, string pattern, string table, bool selected)
        {
            var mapping = new TransferMapping();
            mapping.ApplyPattern(pattern);
            mapping.ApplyPatternMode(mode);

            Assert.Equal(selected, mapping.IsTableSelected("CSV", table));
        }

        [Fact]
        public void DeselectedTableIsNotSelectedEvenWhenThePatternMatches()
        {
            var mapping = new TransferMapping();
            mapping.ApplyPattern("*");
            mapping.ApplyPatternMode(PatternMode.Include);
            mapping.Tables.Add(new TableMapping("ORDERS") { IsSelected = false });

            Assert.False(mapping.IsTableSelected("CSV", "orders"));
            Assert.True(mapping.IsTableSelected("CSV", "customers"));
        }

        // WriteData writes the set as Apply leaves it: unselected tables and columns gone,
        // defaults where the value is null (typed as the column), target names.
        [Fact]
        public void ApplyDropsRenamesAndFillsDefaults()
        {
            var set = new TransferSet();
            var orders = new TransferTable("orders") { FullName = "public.orders" };
            orders.Columns.Add(new TransferColumn("id", typeof(int)));
            orders.Columns.Add(new TransferColumn("secret", typeof(string)));
            orders.Columns.Add(new TransferColumn("name", typeof(string)));
            orders.Rows.Add(new TransferRow(new object[] { 1, "s1", "first" }));
            orders.Rows.Add(new TransferRow(new object[] { DBNull.Value, "s2", null }));
            set.Tables.Add(orders);
            set.Tables.Add(new TransferTable("skipped"));

            var mapping = new TransferMapping();
            var table = new TableMapping("orders") { TargetName = "Bestellung" };
            table.Columns.Add(new ColumnMapping("id") { DefaultValue = "5" });
            table.Columns.Add(new ColumnMapping("secret") { IsSelected = false });
            table.Columns.Add(new ColumnMapping("name") { TargetName = "title", DefaultValue = "none" });
            mapping.Tables.Add(table);
            mapping.Tables.Add(new TableMapping("skipped") { IsSelected = false });

            mapping.Apply(set, "PostgreSQL", "CSV");

            Assert.Same(mapping, set.Mapping);
            TransferTable result = Assert.Single(set.Tables);
            Assert.Equal("Bestellung", result.FullName);
            Assert.Equal(new[] { "id", "title" }, result.Columns.Select(c => c.Name));
            Assert.Equal(new object[] { 1, "first" }, result.Rows[0].ItemArray);
            Assert.Equal(new object[] { 5, "none" }, result.Rows[1].ItemArray);
        }

        private static void WriteCsv(Store store, string table, string text)
        {
            File.WriteAllText(Path.Combine(store.Folder, table + ".csv"), text);
        }

        // The wizard proposes every source table and column under its own name, and asks for a
        // review when the destination has tables of those names already.
        [Fact]
        public void CreateMappingProposesSourceTablesAndFlagsExistingTargets()
        {
            using (var source = new Store("CSV"))
            using (var target = new Store("CSV"))
            {
                WriteCsv(source, "orders", "id;name\r\n");
                WriteCsv(source, "items", "nr\r\n");
                DataConnector destination = target.Connector();

                TransferMappingResult fresh = destination.CreateMapping(source.Connector());
                WriteCsv(target, "ORDERS", "x\r\n");
                TransferMappingResult existing = destination.CreateMapping(source.Connector());

                Assert.Equal(new[] { "items:nr", "orders:id,name" },
                    fresh.Mapping.Tables.Select(t => t.TargetName + ":" + string.Join(",", t.Columns.Select(c => c.TargetName))));
                Assert.False(fresh.IsRecommended);
                Assert.True(existing.IsRecommended);
                Assert.Contains("orders", existing.Hint);
            }
        }

        // The wizard's mapping step refuses a mapping that selects nothing, gives two columns one
        // name, or has a pattern that is no regular expression.
        [Fact]
        public void ValidateMappingFindsFaultsOfTheMappingItself()
        {
            DataConnector connector = new CsvDataConnector();
            var mapping = new TransferMapping();
            var orders = new TableMapping("orders");
            orders.Columns.Add(new ColumnMapping("id") { TargetName = "nr" });
            orders.Columns.Add(new ColumnMapping("number") { TargetName = "NR" });
            orders.Columns.Add(new ColumnMapping("skipped") { TargetName = "", IsSelected = false });
            mapping.Tables.Add(orders);

            Assert.Contains("NR", Assert.Single(connector.ValidateMapping(mapping).Errors).Message, StringComparison.OrdinalIgnoreCase);
            orders.IsSelected = false;
            Assert.Equal("Tables", Assert.Single(connector.ValidateMapping(mapping).Errors).PropertyName);
            mapping.ApplyPatternMode(PatternMode.RawSqlMode);
            mapping.ApplyPattern("([");
            Assert.Equal("Pattern", Assert.Single(connector.ValidateMapping(mapping).Errors).PropertyName);
        }

        // ValidateTransfer stops a transfer whose mapping names tables or columns the source
        // lacks, writes two things under one name, or needs tables that are not created.
        [Fact]
        public void ValidateTransferFindsWhatCannotBeTransferred()
        {
            using (var source = new Store("CSV"))
            using (var target = new Store("CSV"))
            {
                WriteCsv(source, "orders", "id;name\r\n1;a\r\n");
                WriteCsv(source, "items", "nr\r\n");
                WriteCsv(target, "items", "nr\r\n");
                var mapping = new TransferMapping();
                var orders = new TableMapping("orders") { TargetName = "items" };
                orders.Columns.Add(new ColumnMapping("name") { TargetName = "id" });
                orders.Columns.Add(new ColumnMapping("gone"));
                mapping.Tables.Add(orders);
                mapping.Tables.Add(new TableMapping("missing"));
                mapping.Options.CreateTables = false;
                var renamed = new TableMapping("items") { TargetName = "new_items" };
                mapping.Tables.Add(renamed);

                TransferValidationResult result = target.Connector().Validate(source.Connector(), mapping);

                Assert.Equal(new[]
                {
                    TransferValidationErrorType.SourceColumnMissing, TransferValidationErrorType.SourceTableMissing,
                    TransferValidationErrorType.DuplicateTargetName, TransferValidationErrorType.TargetTableMissing
                }, result.Errors.Select(e => e.ErrorType).ToArray());
                Assert.Contains("new_items", result.Errors[3].ErrorMessage);
            }
        }
    }
}
