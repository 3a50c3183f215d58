/*
 * Round-trip tests for the SaveFiles.Data classes, which store copied metadata and row values as
 * files in a folder. One theory finds each class in that namespace with a public static Save,
 * fills its JSON properties, and compares the list saved with what Load returns. Another test
 * checks Load on a missing folder and on a missing file. The values test shares five typed value
 * stores between two tables, saves them all and reloads them, linking the stores back with
 * SetValueListReferences before reading. The last test parses scripts built by SaveFiles with the
 * SQL Server 2012 parser and checks that names with quotes and brackets come out whole.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MireRex.SSMSTools2012.SaveFiles.Data;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Newtonsoft.Json;
using Xunit;

namespace MireRex.Tests
{
    /// <summary>
    /// The copy file: what the copy wizard saves with the SaveFiles classes, the paste wizard loads back.
    /// </summary>
    public class SaveFilesDataTests : IDisposable
    {
        /// <summary>
        /// A new name for each test; Dispose removes it together with whatever the Save calls
        /// wrote.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "MireRex.Tests." + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(this._folder)) Directory.Delete(this._folder, true);
        }

        public static IEnumerable<object[]> RowClasses()
        {
            // Classes are found by reflection, so any class added to the namespace with a public
            // static Save joins the theory with no change here. Such a class must also have a
            // public static Load of the matching shape.
            return typeof(CopyTables).Assembly.GetTypes()
                .Where(type => type.Namespace == typeof(CopyTables).Namespace && type.GetMethod("Save", BindingFlags.Public | BindingFlags.Static) != null)
                .Select(type => new object[] { type.Name });
        }

        /// <summary>
        /// Every property that goes into the JSON file gets a value, the list is saved as the copy
        /// wizard saves it and loaded as the paste wizard loads it.
        /// </summary>
        [Theory]
        [MemberData(nameof(RowClasses))]
        public void EachMetadataFileLoadsBackWhatWasSaved(string className)
        {
            Type type = typeof(CopyTables).Assembly.GetType(typeof(CopyTables).Namespace + "." + className);
            object item = Activator.CreateInstance(type);
            foreach (PropertyInfo property in type.GetProperties().Where(p => p.GetCustomAttribute<JsonPropertyAttribute>() != null))
            {
                // Each value differs from its type's default, so a property that is not saved or
                // not loaded shows up as a difference. The string holds a quote and a bracket and
                // ends with the property name. Properties of other types get no value.
                object value = property.PropertyType == typeof(long) ? 7L
                    : property.PropertyType == typeof(bool) ? (object)true
                    : property.PropertyType == typeof(byte[]) ? (object)new byte[] { 1, 2, 255 }
                    : property.PropertyType == typeof(string) ? "O'Brien ]" + property.Name
                    : null;
                // A property with no setter at all, public or private, keeps its initial value.
                if (value != null && property.GetSetMethod(true) != null) property.SetValue(item, value);
            }
            IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
            list.Add(item);

            MethodInfo save = type.GetMethod("Save", BindingFlags.Public | BindingFlags.Static);
            MethodInfo load = type.GetMethod("Load", BindingFlags.Public | BindingFlags.Static);
            // Classes stored per table take the list, the folder, the schema and the table, four
            // arguments. The others take only the list and the folder. Load takes the same
            // arguments without the list.
            bool perTable = save.GetParameters().Length == 4;
            save.Invoke(null, perTable ? new object[] { list, this._folder, "dbo", "Orders" } : new object[] { list, this._folder });
            object loaded = load.Invoke(null, perTable ? new object[] { this._folder, "dbo", "Orders" } : new object[] { this._folder });

            // The comparison goes through JSON, so the classes need no Equals, and every
            // serialised property must match.
            Assert.Equal(JsonConvert.SerializeObject(list), JsonConvert.SerializeObject(loaded));
        }

        [Fact]
        public void LoadGivesNullWithoutTheFolderAndAnEmptyListWithoutTheFile()
        {
            // Without the folder, both Load calls return null.
            Assert.Null(CopyTablesColumns.Load(this._folder, "dbo", "Orders"));
            Assert.Null(CopyTableValues.Load(this._folder, "dbo", "Orders"));

            Directory.CreateDirectory(this._folder);
            // Once the folder exists but holds no file for dbo.Orders, Load returns an empty list,
            // and CopyTableValues returns an object with no Lines.
            Assert.Empty(CopyTablesColumns.Load(this._folder, "dbo", "Orders"));
            Assert.Empty(CopyTableValues.Load(this._folder, "dbo", "Orders").Lines);
        }

        /// <summary>
        /// The rows of two tables go through the shared value stores as the copy wizard writes them
        /// and come back as the paste wizard reads them, typed, with the NULLs of each kind.
        /// </summary>
        [Fact]
        public void TableValuesKeepTypedValuesAndNullsThroughTheValueStores()
        {
            // One store per kind of value, shared by both tables. Each store is passed by ref so
            // that both tables write into the same objects.
            CopyBinaryValues binary = new CopyBinaryValues();
            CopyBooleanValues boolean = new CopyBooleanValues();
            CopyDateTimeValues dateTime = new CopyDateTimeValues();
            CopyNumericValues numeric = new CopyNumericValues();
            CopyStringValues text = new CopyStringValues();
            DateTime date = new DateTime(2012, 3, 4, 5, 6, 7, 890);

            // Columns are numbered from 1, and the char chooses the store by kind: n with a
            // number, s with a string, d with a DateTime, b with a bool and y with bytes.
            CopyTableValues orders = new CopyTableValues("dbo", "Orders", ref binary, ref boolean, ref dateTime, ref numeric, ref text);
            orders.AddNewRow();
            // The double 0.1 + 0.2 is 0.30000000000000004, so any digits lost in the numeric store
            // would show up here.
            orders.SetValue(1, 'n', 0.1 + 0.2);
            orders.SetValue(2, 's', "O'Brien");
            orders.SetValue(3, 'd', date);
            orders.SetValue(4, 'b', true);
            orders.SetValue(5, 'y', new byte[] { 0, 1, 2 });
            orders.AddNewRow();
            // The second row puts a DBNull in columns 1 to 5, one for each kind, in the order of
            // "nsdby".
            foreach (char type in "nsdby")
            {
                orders.SetValue(1 + "nsdby".IndexOf(type), type, DBNull.Value);
            }
            orders.Save(this._folder);

            CopyTableValues lines = new CopyTableValues("sales", "Lines", ref binary, ref boolean, ref dateTime, ref numeric, ref text);
            lines.AddNewRow();
            lines.SetValue(1, 's', "O'Brien");
            lines.Save(this._folder);
            // The stores are saved once, after both tables.
            binary.Save(this._folder);
            boolean.Save(this._folder);
            dateTime.Save(this._folder);
            numeric.Save(this._folder);
            text.Save(this._folder);
            // Both tables set "O'Brien", yet the string store holds a single value, so equal
            // strings are stored once and shared.
            Assert.Single(text.Values);

            binary = CopyBinaryValues.Load(this._folder);
            boolean = CopyBooleanValues.Load(this._folder);
            dateTime = CopyDateTimeValues.Load(this._folder);
            numeric = CopyNumericValues.Load(this._folder);
            text = CopyStringValues.Load(this._folder);
            CopyTableValues loaded = CopyTableValues.Load(this._folder, "dbo", "Orders");
            // SetValueListReferences is static and receives the reloaded stores, after which
            // GetValue on a loaded table reads its values from them.
            CopyTableValues.SetValueListReferences(ref binary, ref boolean, ref dateTime, ref numeric, ref text);

            Assert.Equal(2, loaded.Lines.Count);
            // A FLOAT keeps its 17 significant digits; the paste hands it on as a double.
            Assert.Equal(new object[] { 0.30000000000000004m, 'n' }, loaded.GetValue(0, 1));
            // Converting the stored decimal back gives exactly the original double.
            Assert.Equal(0.1 + 0.2, Convert.ToDouble(loaded.GetValue(0, 1)[0]));
            Assert.Equal(new object[] { "O'Brien", 's' }, loaded.GetValue(0, 2));
            Assert.Equal(new object[] { date, 'd' }, loaded.GetValue(0, 3));
            Assert.Equal(new object[] { true, 'b' }, loaded.GetValue(0, 4));
            Assert.Equal(new byte[] { 0, 1, 2 }, (byte[])loaded.GetValue(0, 5)[0]);
            foreach (char type in "nsdby")
            {
                // Each NULL comes back tagged with the kind it was set with.
                Assert.Equal(new object[] { DBNull.Value, type }, loaded.GetValue(1, 1 + "nsdby".IndexOf(type)));
            }
            // Column 9 was never set on row 0, yet GetValue gives a NULL of kind y there instead
            // of failing.
            Assert.Equal(new object[] { DBNull.Value, 'y' }, loaded.GetValue(0, 9));
            // The second table reads its own row back from the same shared string store.
            Assert.Equal(new object[] { "O'Brien", 's' }, CopyTableValues.Load(this._folder, "sales", "Lines").GetValue(0, 1));
        }

        /// <summary>
        /// The scripts that SaveFiles builds for the paste side keep names with quotes and brackets as
        /// one literal or identifier each.
        /// </summary>
        [Fact]
        public void PasteScriptsEscapeQuotesAndBracketsInNames()
        {
            // Each name holds a single quote and a closing bracket, the characters that must be
            // doubled inside a literal and inside an identifier.
            const string schema = "sch'em]a";
            const string table = "O'Brien]s";
            CopyTables copyTable = new CopyTables() { TableSchema = schema, TableName = table };
            CopyForeignKeys foreignKey = new CopyForeignKeys() { ReferentiedTableSchema = schema, ReferentiedTableName = table };
            CopyForeignKeysColumns foreignKeyColumn = new CopyForeignKeysColumns() { ReferentiedTableSchema = schema, ReferentiedTableName = table, ReferentiedColumnName = table };
            CopyTableFunctionDependencies dependency = new CopyTableFunctionDependencies() { FunctionSchema = schema, FunctionName = table };
            // Gives two parts. The first is placed inside IN (...), and the second follows a
            // declaration of @dbCollation so that both parse as a script.
            string[] collation = CopyTablesColumns.GetCollationDiscoveryColumnScript(new List<CopyTablesColumns>() { new CopyTablesColumns() { ColumnName = table } });

            // Each script with the name it must carry whole.
            Dictionary<string, string> scripts = new Dictionary<string, string>()
            {
                { new Schema() { SchemaName = schema }.CreateScript, schema },
                { CopyTables.GetSelectedTableInserScript(schema, table), table },
                { copyTable.GetSelectScript("[Id]"), schema },
                { foreignKey.CheckReferentiedTableScript, table },
                { foreignKeyColumn.CheckReferentiedTableScript, schema },
                { dependency.CheckFunctionExistingScript, table },
                { "DECLARE @dbCollation AS SYSNAME; SELECT 1 WHERE 'a' IN (" + collation[0] + "); " + collation[1], table },
            };

            foreach (KeyValuePair<string, string> script in scripts)
            {
                // Names gives each literal and identifier with its escaping undone, so the raw
                // name is found only if its quotes or brackets were escaped correctly.
                Assert.Contains(script.Value, Names(script.Key));
            }
            // The schema is created by EXEC of a literal that holds the bracketed name.
            Assert.Contains("CREATE SCHEMA [sch'em]]a];", Names(scripts.Keys.First()));
        }

        private static List<string> Names(string script)
        {
            IList<ParseError> errors;
            // With quoted identifiers off, double quotes delimit strings rather than names. Any
            // parse error fails the test before names are gathered.
            TSqlFragment fragment = new TSql110Parser(false).Parse(new StringReader(script), out errors);
            Assert.Empty(errors);
            NameCollector names = new NameCollector();
            fragment.Accept(names);
            return names.Names;
        }

        private class NameCollector : TSqlFragmentVisitor
        {
            public readonly List<string> Names = new List<string>();

            /// <summary>
            /// Value is the text without its delimiters and with doubled quotes undone.
            /// </summary>
            public override void Visit(StringLiteral node) { this.Names.Add(node.Value); }

            /// <summary>
            /// Value is the name without brackets and with doubled brackets undone.
            /// </summary>
            public override void Visit(Identifier node) { this.Names.Add(node.Value); }
        }
    }
}
