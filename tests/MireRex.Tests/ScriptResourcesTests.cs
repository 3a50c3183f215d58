/*
 * Checks the T-SQL scripts in the package's resources against SQL Server 2012's grammar and
 * against the code that runs them. Fills maps each script name to the way its caller fills the
 * placeholders, and FilledScript looks a script up and applies that fill. Three theories use it.
 * Every script must parse. Each table information script may read only @Schema and @Table, declare
 * no variable, and match the parameters that TICommand.Create adds. The final SELECT of each copy
 * or list script must return exactly the DbField names that its row class lists in SELECT_FIELDS.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using MireRex.SSMSTools2012.DataAccess;
using MireRex.SSMSTools2012.Properties;
using MireRex.SSMSTools2012.SaveFiles.Data;
using MireRex.SSMSTools2012.UI.Data;
using MireRex.SSMSTools2012.UI.TableInformationModel;
using Xunit;

namespace MireRex.Tests
{
    /// <summary>
    /// Reads the T-SQL scripts of the package's resources, fills them as their callers do and
    /// checks them against SQL Server 2012's grammar and against the classes that read their rows.
    /// </summary>
    public class ScriptResourcesTests
    {
        /// <summary>
        /// How each caller fills its script: raw names where it passes them as they are, quotes
        /// doubled where it escapes them, and the script parts that SaveFiles builds.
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
            { "MainTableInformation", s => s },
            { "TableInformationColumns", s => s },
            { "TableInformationPrimaryKey", s => s },
            { "TableInformationForeignKeys", s => s },
            { "TableInformationCheckConstraints", s => s },
            { "TableInformationIndexes", s => s },
            { "TableInformationIndexesColumns", s => s },
            { "TableInformationTriggers", s => s },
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

        /// <summary>
        /// Only the scripts listed in Fills are tested, so a script added to the resources is
        /// parsed only once it has an entry here.
        /// </summary>
        public static IEnumerable<object[]> ScriptNames
        {
            get { return Fills.Keys.Select(name => new object[] { name }); }
        }

        [Theory]
        [MemberData(nameof(ScriptNames))]
        public void ScriptParsesAsSqlServer2012TSql(string Name)
        {
            IList<ParseError> errors;
            // With quoted identifiers on, double quotes delimit names.
            new TSql110Parser(true).Parse(new StringReader(FilledScript(Name)), out errors);

            // Each error is turned into its line and message, so a failure shows them.
            Assert.Empty(errors.Select(error => error.Line + ": " + error.Message));
        }

        public static IEnumerable<object[]> TableInformationScriptNames
        {
            // Chosen by name, so every script whose name contains TableInformation,
            // MainTableInformation included, is held to this rule.
            get { return ScriptNames.Where(name => ((string)name[0]).Contains("TableInformation")); }
        }

        /// <summary>
        /// A table information script declares no variable: it reads the schema and the table from
        /// exactly the two parameters that the window's command carries with the names as they are.
        /// </summary>
        [Theory]
        [MemberData(nameof(TableInformationScriptNames))]
        public void TableInformationScriptReadsTheParametersOfTheWindowsCommand(string Name)
        {
            IList<ParseError> errors;
            string script = FilledScript(Name);
            Variables variables = new Variables();
            new TSql110Parser(true).Parse(new StringReader(script), out errors).Accept(variables);

            // The table name keeps its single quote in the parameter's value, so the name is
            // passed as it is rather than escaped into the text.
            using (SqlCommand command = TICommand.Create(script, null, "dbo", "Order's"))
            {
                Assert.Equal(new[] { "@Schema=dbo", "@Table=Order's" }, command.Parameters.Cast<SqlParameter>().Select(parameter => parameter.ParameterName + "=" + parameter.Value));
                // Each variable the script reads, listed once and sorted, must be exactly these
                // two.
                Assert.Equal(new[] { "@Schema", "@Table" }, variables.Used.Distinct().OrderBy(name => name));
            }
            // Counted over the whole script, once for each variable in a DECLARE that lists
            // several.
            Assert.Equal(0, variables.Declared);
        }

        private sealed class Variables : TSqlFragmentVisitor
        {
            public readonly List<string> Used = new List<string>();
            public int Declared = 0;

            public override void Visit(VariableReference Node)
            {
                // Name includes the @ sign, matching the parameter names above.
                Used.Add(Node.Name);
            }

            public override void Visit(DeclareVariableElement Node)
            {
                Declared++;
            }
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
        [InlineData("CRUDColumns", typeof(CRUDColumns))]
        public void ScriptReturnsTheColumnsOfItsDbFields(string Name, Type RowType)
        {
            IList<ParseError> errors;
            // Parse errors are not checked here; the parse theory covers them.
            TSqlScript script = (TSqlScript)new TSql110Parser(true).Parse(new StringReader(FilledScript(Name)), out errors);
            // The rows come from the last SELECT that does not fill a table.
            SelectStatement rows = script.Batches.SelectMany(batch => batch.Statements).OfType<SelectStatement>().Last(select => select.Into == null);
            // Each select element must be a scalar expression. Its alias is used if present,
            // otherwise the last part of its column reference, so [t].[Name] gives Name. A SELECT
            // * or an expression with no alias throws here.
            IEnumerable<string> columns = ((QuerySpecification)rows.QueryExpression).SelectElements.Cast<SelectScalarExpression>()
                .Select(element => element.ColumnName != null ? element.ColumnName.Value : ((ColumnReferenceExpression)element.Expression).MultiPartIdentifier.Identifiers.Last().Value);

            // Both sides are sorted, so column order does not matter, but a missing, extra or
            // repeated column fails.
            Assert.Equal(DbFieldNames(RowType).OrderBy(name => name), columns.OrderBy(name => name));
        }

        /// <summary>
        /// The DbField names of the class that reads the script's rows, from its SELECT_FIELDS.
        /// </summary>
        private static IEnumerable<string> DbFieldNames(Type RowType)
        {
            // Runs the type's static initialisation before SELECT_FIELDS is read.
            RuntimeHelpers.RunClassConstructor(RowType.TypeHandle);
            return ((List<DbFieldAttribute>)RowType.GetField("SELECT_FIELDS").GetValue(null)).Select(field => field.FieldName).ToList();
        }

        /// <summary>
        /// The script as the package reads it, filled as its caller fills it.
        /// </summary>
        private static string FilledScript(string Name)
        {
            // A name missing from the resources gives null, and the fill or the parse that follows
            // then throws.
            return Fills[Name](Resources.ResourceManager.GetString(Name, Resources.Culture));
        }
    }
}
