/*
 * Each test builds the CRUD generator over the same six columns, calls GenerateFiles, and parses
 * every written file with the SQL Server 2012 parser. The checks compare bracketed object names,
 * parameter text and WHERE clauses, token for token, with expected strings. Every file is deleted
 * in a finally block, even when an assertion fails. The CRUD window's view model is the only
 * production code driven; the fixture around it changes only TEMP and the shared settings
 * collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using MireRex.SSMSTools2012.SaveFiles;
using MireRex.SSMSTools2012.SaveFiles.Data;
using MireRex.SSMSTools2012.UI;
using MireRex.SSMSTools2012.UI.Data;
using Xunit;

namespace MireRex.Tests
{
    /// <summary>
    /// Generates the CRUD procedures of the CRUD window's view model from the columns that the
    /// CRUDColumns script returns, and reads the files back with SQL Server 2012's parser. The
    /// CRUD configuration reads the user's settings, which SettingsTests writes. The files go
    /// under TEMP, which a test that sets it takes back.
    /// </summary>
    [Collection("UserSettings")]
    public class CRUDCreationTests : IDisposable
    {
        /// <summary>
        /// True only when TEMP was unset when the instance was built; only then does the
        /// constructor set it and Dispose clear it again, so an existing TEMP is never touched.
        /// xUnit builds a new instance for each test, so this runs around every test.
        /// </summary>
        private readonly bool _temporarySet = Environment.GetEnvironmentVariable("TEMP") == null;

        public CRUDCreationTests()
        {
            if (_temporarySet)
            {
                Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath());
            }
        }

        public void Dispose()
        {
            if (_temporarySet)
            {
                Environment.SetEnvironmentVariable("TEMP", null);
            }
        }

        /// <summary>
        /// [dbo].[Order]Lines]: an identity key, a required column, a nullable one (a negative
        /// PARAMETER_ID, as the CRUDColumns script gives it), a computed one, a column of the user
        /// type [sales].[Phone] and a rowversion.
        /// </summary>
        private static List<CRUDColumns> OrderLines()
        {
            // A new list on each call, so a test that changes a column (the heap test clears
            // IsKey) cannot leak into another. The expected text shows that identity, computed and
            // rowversion columns are left out of Create, while the nullable Note there gets "=
            // NULL".
            return new List<CRUDColumns>
            {
                new CRUDColumns { ParameterID = 1, OrdinalPosition = 1, ParameterName = "@LineID", ColumnName = "LineID", DataType = "INT", DataTypeLength = "", IsKey = true, IsIdentity = true },
                new CRUDColumns { ParameterID = 2, OrdinalPosition = 2, ParameterName = "@Name", ColumnName = "Name", DataType = "NVARCHAR", DataTypeLength = "50" },
                new CRUDColumns { ParameterID = -3, OrdinalPosition = 3, ParameterName = "@Note", ColumnName = "Note", DataType = "NVARCHAR", DataTypeLength = "MAX", IsNullable = true },
                new CRUDColumns { ParameterID = 4, OrdinalPosition = 4, ParameterName = "@Total", ColumnName = "Total", DataType = "DECIMAL", DataTypeLength = "18, 2", IsComputed = true },
                new CRUDColumns { ParameterID = 5, OrdinalPosition = 5, ParameterName = "@Phone", ColumnName = "Phone", DataType = "Phone", DataTypeLength = "" },
                new CRUDColumns { ParameterID = 6, OrdinalPosition = 6, ParameterName = "@Version", ColumnName = "Version", DataType = "TIMESTAMP", DataTypeLength = "" }
            };
        }

        private static frmCRUDCreationMVVM Generator(List<CRUDColumns> Columns, DefaultHeader Header)
        {
            // From the expected names, {0} becomes the source schema and {1} the table name:
            // "{0}_{1}_Get" with dbo and Order]Lines gives [dbo_Order]]Lines_Get], where the ]
            // inside the name is doubled when it is quoted.
            var configuration = new CRUDConfiguration { CreateName = "{1}_Create", ReadName = "{0}_{1}_Get", UpdateName = "{1}_Update", DeleteName = "{1}_Delete" };
            return new frmCRUDCreationMVVM(configuration, Header, null, "dbo", "Order]Lines", null, null, null)
            {
                ColumnsList = Columns,
                TypeList = new List<DataType> { new DataType { DataTypeName = "Phone", DataTypeSchema = "sales", IsUserDefinedType = true } }
            };
        }

        private static string Text(TSqlFragment Fragment)
        {
            // Joins the tokens from FirstTokenIndex through LastTokenIndex inclusive, giving the
            // fragment's text exactly as written, spacing and brackets kept. For example, indexes
            // 10 to 12 take 3 tokens.
            return string.Concat(Fragment.ScriptTokenStream.Skip(Fragment.FirstTokenIndex).Take(Fragment.LastTokenIndex - Fragment.FirstTokenIndex + 1).Select(token => token.Text));
        }

        /// <summary>
        /// Collects the text of every WHERE clause the visitor reaches in the tree, nested ones
        /// included. When there are none, the joined result is "".
        /// </summary>
        private sealed class WhereClauses : TSqlFragmentVisitor
        {
            public readonly List<string> Found = new List<string>();

            public override void Visit(WhereClause Node)
            {
                Found.Add(Text(Node));
            }
        }

        /// <summary>
        /// @Note removed from Read's list, which holds every column: the read selects the rest and
        /// still takes the key.
        /// </summary>
        [Fact]
        public void GeneratedFilesAreProceduresWithTheHeaderParametersAndKeyCondition()
        {
            var header = new DefaultHeader();
            frmCRUDCreationMVVM generator = Generator(OrderLines(), header);
            // Single throws unless exactly one Note entry in the Read list has its Remove button
            // enabled. The expected SELECT then lists every column except Note.
            generator.ReadList.Remove(generator.ReadList.Single(item => item.ColumnName == "Note" && item.IsReadRemoveButtonEnabled));
            // The returned paths come in the order Create, Read, Update, Delete, which the indexes
            // into expected and files rely on.
            string[] files = generator.GenerateFiles();

            try
            {
                var expected = new[]
                {
                    new { Name = "[dbo].[Order]]Lines_Create]", Parameters = "@Name NVARCHAR(50)|@Note NVARCHAR(MAX) = NULL|@Phone [sales].[Phone]", Where = "" },
                    new { Name = "[dbo].[dbo_Order]]Lines_Get]", Parameters = "@LineID INT", Where = "WHERE [LineID] = @LineID" },
                    new { Name = "[dbo].[Order]]Lines_Update]", Parameters = "@LineID INT|@Name NVARCHAR(50)|@Note NVARCHAR(MAX)|@Phone [sales].[Phone]", Where = "WHERE [LineID] = @LineID" },
                    new { Name = "[dbo].[Order]]Lines_Delete]", Parameters = "@LineID INT", Where = "WHERE [LineID] = @LineID" }
                };
                Assert.Equal(expected.Length, files.Length);

                for (int i = 0; i < files.Length; i++)
                {
                    string script = File.ReadAllText(files[i]);
                    IList<ParseError> errors;
                    TSqlFragment parsed = new TSql110Parser(true).Parse(new StringReader(script), out errors);
                    Assert.Empty(errors);
                    Assert.StartsWith(header.CompleteHeader, script);

                    // Requires exactly one batch holding exactly one statement, so a GO splitting
                    // the script or any extra statement fails the test.
                    var procedure = Assert.IsType<CreateProcedureStatement>(((TSqlScript)parsed).Batches.Single().Statements.Single());
                    Assert.Equal(expected[i].Name, Text(procedure.ProcedureReference.Name));
                    Assert.Equal(expected[i].Parameters, string.Join("|", procedure.Parameters.Select(Text)));

                    var where = new WhereClauses();
                    procedure.Accept(where);
                    Assert.Equal(expected[i].Where, string.Concat(where.Found));
                }

                Assert.Contains("INSERT INTO [dbo].[Order]]Lines] ([Name], [Note], [Phone])", File.ReadAllText(files[0]));
                // The trailing \r\n checks that the select list ends its line right after
                // [Version].
                Assert.Contains("SELECT [LineID], [Name], [Total], [Phone], [Version]\r\n", File.ReadAllText(files[1]));
                Assert.Contains("SET [Name] = @Name, [Note] = @Note, [Phone] = @Phone", File.ReadAllText(files[2]));
            }
            finally
            {
                // Runs even after a failed assertion, so the next run starts without left-over
                // files.
                foreach (string file in files)
                {
                    File.Delete(file);
                }
            }
        }

        private static TSqlStatement Statement(string File)
        {
            IList<ParseError> errors;
            TSqlFragment parsed = new TSql110Parser(true).Parse(new StringReader(System.IO.File.ReadAllText(File)), out errors);
            Assert.Empty(errors);
            return ((TSqlScript)parsed).Batches.Single().Statements.Single();
        }

        /// <summary>
        /// The optional @Note removed from Create's list with the Remove button its state enables,
        /// Read made as a view and the routines made in [api]: each script holds what stays in its
        /// own list.
        /// </summary>
        [Fact]
        public void GeneratedFilesFollowTheParameterListsTheReadObjectTypeAndTheTargetSchema()
        {
            frmCRUDCreationMVVM generator = Generator(OrderLines(), new DefaultHeader());
            // Single proves that exactly one Create entry has its Remove button enabled; by the
            // expected parameters, it is @Note.
            generator.CreateList.Remove(generator.CreateList.Single(item => item.IsCreateRemoveButtonEnabled));
            generator.ReadObjectType = CRUDObjectType.View;
            generator.TargetSchema = "api";
            string[] files = generator.GenerateFiles();

            try
            {
                var create = (CreateProcedureStatement)Statement(files[0]);
                var read = Assert.IsType<CreateViewStatement>(Statement(files[1]));
                var update = (CreateProcedureStatement)Statement(files[2]);
                var delete = (CreateProcedureStatement)Statement(files[3]);
                var where = new WhereClauses();
                read.Accept(where);

                // The file name is schema.name.ObjectType.sql with no brackets or doubled ], so
                // Order]Lines keeps its single ].
                Assert.Equal("api.dbo_Order]Lines_Get.View.sql", Path.GetFileName(files[1]));
                Assert.Equal(new[] { "[api].[Order]]Lines_Create]", "[api].[dbo_Order]]Lines_Get]", "[api].[Order]]Lines_Update]", "[api].[Order]]Lines_Delete]" },
                    new[] { create.ProcedureReference.Name, read.SchemaObjectName, update.ProcedureReference.Name, delete.ProcedureReference.Name }.Select(Text));
                Assert.Equal("@Name NVARCHAR(50)|@Phone [sales].[Phone]", string.Join("|", create.Parameters.Select(Text)));
                Assert.Contains("INSERT INTO [dbo].[Order]]Lines] ([Name], [Phone])", File.ReadAllText(files[0]));
                // The view form of Read carries no WHERE on the key, unlike the procedure form in
                // the first test.
                Assert.Empty(where.Found);
                Assert.Equal("@LineID INT|@Name NVARCHAR(50)|@Note NVARCHAR(MAX)|@Phone [sales].[Phone]", string.Join("|", update.Parameters.Select(Text)));
                Assert.Equal("@LineID INT", string.Join("|", delete.Parameters.Select(Text)));
            }
            finally
            {
                foreach (string file in files)
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void TableWithoutPrimaryKeyStopsTheGenerationBeforeAnyFileIsWritten()
        {
            List<CRUDColumns> heap = OrderLines();
            // Clearing IsKey on LineID leaves the table with no key column at all.
            heap[0].IsKey = false;
            frmCRUDCreationMVVM generator = Generator(heap, new DefaultHeader());
            // Read and Update are deselected; the missing key must still stop the run.
            generator.ReadSelected = false;
            generator.UpdateSelected = false;
            string created = Path.Combine(Path.Combine(Environment.GetEnvironmentVariable("TEMP"), "MireRex.SSMSTools2012"), "dbo.Order]Lines_Create.Procedure.sql");

            Exception error = Assert.ThrowsAny<Exception>(() => generator.GenerateFiles());

            Assert.Contains("no primary key", error.Message);
            Assert.False(File.Exists(created));
        }
    }
}
