using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using MireRex.SSMSTools2012.DataAccess;
using MireRex.SSMSTools2012.SaveFiles.Data;
using Xunit;

namespace MireRex.Tests
{
    /// <summary>
    /// Reads the T-SQL scripts of 004's Properties/Resources.resx from the source tree (004 does
    /// not build here), fills them as their callers do and checks them against SQL Server 2012's
    /// grammar and against the classes that read their rows.
    /// </summary>
    public class ScriptResourcesTests
    {
        internal static readonly string Root = FindRoot();

        /// <summary>
        /// How each caller fills its script: raw names where it passes them as they are, quotes
        /// doubled where it escapes them, and the script parts that 003 builds.
        /// </summary>
        private static readonly Dictionary<string, Func<string, string>> Fills = new Dictionary<string, Func<string, string>>
        {
            { "Schemas", s => s },
            { "Types", s => s },
            { "CopyAssemblies", s => s },
            { "CopyDataTypeAssembly", s => s },
            { "CopyTables", s => string.Format(s, CopyTables.GetSelectedTableInserScript("dbo", "Order's")) },
            { "CopyTablesColumns", s => string.Format(s, "dbo", "Orders") },
            { "CopyPrimaryKey", s => string.Format(s, "dbo", "Orders") },
            { "CopyIndexes", s => string.Format(string.Format(s, "dbo", "Orders"), "dbo", "Orders") },
            { "CopyIndexesColumns", s => string.Format(s, "dbo", "Orders", "IX_Orders_Date") },
            { "CopyForeignKeys", s => string.Format(s, "dbo", "Orders") },
            { "CopyForeignKeysColumns", s => string.Format(s, "dbo", "Order''s", "FK_Order''s_Customers") },
            { "CopyCheckConstraints", s => string.Format(string.Format(s, "dbo", "Orders"), "dbo", "Orders") },
            { "CopyTableFunctionDependencies", s => string.Format(s, "dbo", "Orders") },
            { "CRUDColumns", s => string.Format(s, "dbo", "Orders") },
            { "ProcedureAndFunctionInfo", s => string.Format(s, "''", "'Get''Total'") },
            { "MainTableInformation", s => string.Format(s, "dbo", "Order''s") },
            { "TableInformationColumns", s => string.Format(s, "dbo", "Order''s") },
            { "TableInformationPrimaryKey", s => string.Format(s, "dbo", "Order''s") },
            { "TableInformationForeignKeys", s => string.Format(s, "dbo", "Order''s") },
            { "TableInformationCheckConstraints", s => string.Format(s, "dbo", "Order''s") },
            { "TableInformationIndexes", s => string.Format(s, "dbo", "Order''s") },
            { "TableInformationIndexesColumns", s => string.Format(s, "dbo", "Order''s") },
            { "TableInformationTriggers", s => string.Format(s, "", "Order''s") },
            { "PasteCreateAssembly", s => s },
            { "PasteCollationDiscovery", s => string.Format(s, new object[] { "dbo", "Orders" }.Concat(CopyTablesColumns.GetCollationDiscoveryColumnScript(
                new List<CopyTablesColumns> { new CopyTablesColumns { ColumnName = "Name" }, new CopyTablesColumns { ColumnName = "O'Brien" } })).ToArray()) },
            { "PasteCreatePrimaryKeyScript", s => CopyPrimaryKey.GetCreatePrimaryKeyScript(
                new List<CopyPrimaryKey> { new CopyPrimaryKey { TableSchema = "dbo", TableName = "Orders", PrimaryKeyName = "PK_Orders", ColumnName = "Line]No" } }, "dbo", "Orders", s) +
                "\r\n" + CopyPrimaryKey.GetCreatePrimaryKeyScript(new List<CopyPrimaryKey>(), "dbo", "Lines", s) },
            { "PasteCreateForeignKeyScript", s => string.Format(s, "dbo", "Orders", "dbo", "Customers", "FK_Orders_Customers", "'Customer''s Id'", "'Id'", "[Customer's Id]", "[Id]", 1, " WITH NOCHECK ", " ON DELETE CASCADE ", "") },
            { "PasteCreateIndexScript", s => string.Format(s, "dbo", "Orders", 1, "IX_Orders_Date", "'Date', 'Note'", "[Date]", 2, " INCLUDE([Note])", " WHERE " + new CopyIndexes { FilterDefinition = "([Date]>'20120101')" }.FilterDefinitionScript) },
            { "PasteCreateCheckContraintScript", s => string.Format(s, "dbo", "Orders", "CK_Orders_Code", new CopyCheckConstraints { CheckConstraintDefinition = "([Code]<>'x')" }.CheckConstraintDefinitionScript) },
            { "PasteCheckForeignKeyTables", s => string.Format(s, "Latin1_General_CI_AS", new CopyForeignKeys { ReferentiedTableSchema = "dbo", ReferentiedTableName = "Order's" }.CheckReferentiedTableScript) },
            { "PasteCheckForeignKeyColumns", s => string.Format(s, "Latin1_General_CI_AS", new CopyForeignKeysColumns { ReferentiedTableSchema = "dbo", ReferentiedTableName = "Order's", ReferentiedColumnName = "Id" }.CheckReferentiedTableScript) },
            { "PasteTableOrderDiscovery", s => string.Format(s, "Latin1_General_CI_AS",
                "INSERT INTO #tblTableToImport (TABLE_SCHEMA, TABLE_NAME, NR_TableImportOrder) VALUES('dbo', 'Order''s', -1);",
                "INSERT INTO #tblImpotReferences(TABLE_SCHEMA, TABLE_NAME, REFERENTIED_TABLE_SCHEMA, REFERENTIED_TABLE_NAME) VALUES('dbo', 'Order''s', 'dbo', 'Customers');") }
        };

        public static IEnumerable<object[]> ScriptNames
        {
            get { return Fills.Keys.Select(name => new object[] { name }); }
        }

        [Theory]
        [MemberData(nameof(ScriptNames))]
        public void ScriptParsesAsSqlServer2012TSql(string Name)
        {
            IList<ParseError> errors;
            new TSql110Parser(true).Parse(new StringReader(FilledScript(Name)), out errors);

            Assert.Empty(errors.Select(error => error.Line + ": " + error.Message));
        }

        [Theory]
        [InlineData("Schemas", typeof(Schema))]
        [InlineData("Types", typeof(DataType))]
        [InlineData("CopyAssemblies", typeof(CopyAssemblies))]
        [InlineData("CopyDataTypeAssembly", typeof(CopyDataTypeAssembly))]
        [InlineData("CopyTables", typeof(CopyTables))]
        [InlineData("CopyTablesColumns", typeof(CopyTablesColumns))]
        [InlineData("CopyPrimaryKey", typeof(CopyPrimaryKey))]
        [InlineData("CopyIndexes", typeof(CopyIndexes))]
        [InlineData("CopyIndexesColumns", typeof(CopyIndexesColumns))]
        [InlineData("CopyForeignKeys", typeof(CopyForeignKeys))]
        [InlineData("CopyForeignKeysColumns", typeof(CopyForeignKeysColumns))]
        [InlineData("CopyCheckConstraints", typeof(CopyCheckConstraints))]
        [InlineData("CopyTableFunctionDependencies", typeof(CopyTableFunctionDependencies))]
        [InlineData("CRUDColumns", null)]
        public void ScriptReturnsTheColumnsOfItsDbFields(string Name, Type RowType)
        {
            IList<ParseError> errors;
            TSqlScript script = (TSqlScript)new TSql110Parser(true).Parse(new StringReader(FilledScript(Name)), out errors);
            // The rows come from the last SELECT that does not fill a table.
            SelectStatement rows = script.Batches.SelectMany(batch => batch.Statements).OfType<SelectStatement>().Last(select => select.Into == null);
            IEnumerable<string> columns = ((QuerySpecification)rows.QueryExpression).SelectElements.Cast<SelectScalarExpression>()
                .Select(element => element.ColumnName != null ? element.ColumnName.Value : ((ColumnReferenceExpression)element.Expression).MultiPartIdentifier.Identifiers.Last().Value);

            Assert.Equal(DbFieldNames(RowType).OrderBy(name => name), columns.OrderBy(name => name));
        }

        /// <summary>
        /// The DbField names of a 003 class from its SELECT_FIELDS, or, for 005's CRUDColumns
        /// (005 does not build here), from its source.
        /// </summary>
        private static IEnumerable<string> DbFieldNames(Type RowType)
        {
            if (RowType == null)
            {
                string source = File.ReadAllText(Path.Combine(Root, "005_MireRexSSMSTools2012UI", "src", "Data", "CRUDColumns.cs"));
                return Regex.Matches(source, @"\[DbField\(""(\w+)""").Cast<Match>().Select(match => match.Groups[1].Value).ToList();
            }

            RuntimeHelpers.RunClassConstructor(RowType.TypeHandle);
            return ((List<DbFieldAttribute>)RowType.GetField("SELECT_FIELDS").GetValue(null)).Select(field => field.FieldName).ToList();
        }

        /// <summary>
        /// The script under its name in 004's Resources.resx (a file reference of type
        /// System.String with its encoding), filled as its caller fills it.
        /// </summary>
        private static string FilledScript(string Name)
        {
            string resx = Path.Combine(Root, "004_MireRexSSMSTools2012", "src", "Properties", "Resources.resx");
            XElement data = XDocument.Load(resx).Root.Elements("data").Single(element => (string)element.Attribute("name") == Name);
            string[] reference = data.Element("value").Value.Split(';');

            Assert.StartsWith("System.String,", reference[1]);
            string file = Path.Combine(Path.GetDirectoryName(resx), reference[0].Replace('\\', Path.DirectorySeparatorChar));
            return Fills[Name](File.ReadAllText(file, Encoding.GetEncoding(reference[2])));
        }

        private static string FindRoot()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "MireRex.sln")))
            {
                folder = Path.GetDirectoryName(folder);
            }
            return folder;
        }
    }
}
