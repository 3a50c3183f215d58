/*
 * Tests three import steps of the paste wizard's view model by building, on first use, an
 * in-memory assembly from chosen members of its source file and calling them by reflection on one
 * instance per test. Compile keeps the fields of plain or List types and five named methods, puts
 * them in class Paste.Model beside the classes in StandIns, and emits the result. Call and Field
 * then reach that class's non-public members. Each test writes what it needs into the model's
 * fields, calls one method, and reads fields or the static SqlCommand.Script back. Files go under
 * a per-instance temp folder that Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using MireRex.SSMSTools2012.SaveFiles.Data;
using Xunit;

namespace MireRex.Tests
{
    /// <summary>
    /// Import steps of the paste wizard's view model. Its WPF-typed fields keep it from loading
    /// under Mono, so the methods under test are compiled from its source into a class that holds
    /// its fields of plain types. There SqlCommand is a stand-in that keeps the script it is given.
    /// </summary>
    public class PasteImportTests : IDisposable
    {
        /// <summary>
        /// These classes are declared inside namespace Paste, so the copied methods' SqlConnection
        /// and SqlCommand bind to them ahead of the System.Data.SqlClient types brought in by the
        /// using directive. The constructor keeps the last script in a static field that the tests
        /// read. Parameters is a real SqlParameterCollection taken from a new
        /// System.Data.SqlClient.SqlCommand. ExecuteNonQuery only returns 0.
        /// </summary>
        private const string StandIns = @"
            public class SqlConnection { }
            public class SqlCommand : IDisposable
            {
                public static string Script;
                public SqlCommand(string Script, SqlConnection Connection) { SqlCommand.Script = Script; }
                public SqlParameterCollection Parameters = new System.Data.SqlClient.SqlCommand().Parameters;
                public int CommandTimeout;
                public int ExecuteNonQuery() { return 0; }
                public void Dispose() { }
            }";
        /// <summary>
        /// The source is parsed and emitted once, on first use, and shared by every instance of
        /// this class. If Compile fails its assertion, Lazy keeps that exception and rethrows it on
        /// each later Value.
        /// </summary>
        private static readonly Lazy<Type> ModelType = new Lazy<Type>(Compile);
        /// <summary>
        /// A new name for each test instance, so tests do not share files. Nothing here creates the
        /// folder, and Dispose deletes it only if it exists.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "MireRex.Tests." + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// A fresh Model per test, so field values set in one test do not reach another; the static
        /// SqlCommand.Script is still shared across tests.
        /// </summary>
        private readonly object _model = Activator.CreateInstance(ModelType.Value);

        public void Dispose()
        {
            if (Directory.Exists(this._folder)) Directory.Delete(this._folder, true);
        }

        private static Type Compile()
        {
            // Only these five methods are copied. If one of them calls a view model member that is
            // not copied, the emit fails and its diagnostics name that member.
            string[] methods = { "LoadForeignKeysFile", "GetReferenciedForeignKeys", "ProcessRawDataDelete", "GetDistinctValue", "EscapeSqlIdentifier" };
            // Fields are kept by the text of their declared type, so a field written as
            // System.String, for example, is left out. Fields whose type starts with List< are
            // kept whatever their element type.
            string[] plainTypes = { "string", "bool", "int", "long", "DateTime" };
            SyntaxNode source = CSharpSyntaxTree.ParseText(File.ReadAllText(Path.Combine(FindRoot(), "MireRexSSMSTools2012UI", "src", "frmPasteDataMVVM.cs"))).GetRoot();
            // Fields come first and then methods, each in source order. DescendantNodes also
            // reaches members of nested types, and those land in Model too.
            IEnumerable<MemberDeclarationSyntax> members = source.DescendantNodes().OfType<FieldDeclarationSyntax>()
                .Where(field => plainTypes.Contains(field.Declaration.Type.ToString()) || field.Declaration.Type.ToString().StartsWith("List<"))
                .Concat<MemberDeclarationSyntax>(source.DescendantNodes().OfType<MethodDeclarationSyntax>().Where(method => methods.Contains(method.Identifier.Text)));
            // Both the usings and the namespace declaration are added around the members, since
            // the copied members are bare declarations.
            string text = "using System; using System.Collections.Generic; using System.Data; using System.Data.SqlClient; using System.Text; using MireRex.SSMSTools2012.SaveFiles.Data;\n"
                + "namespace Paste { " + StandIns + " public class Model {\n" + string.Join("\n", members.Select(member => member.ToString())) + "\n} }";
            // Only these assemblies are referenced, so the copied code can use types from them and
            // from nothing else.
            Assembly[] references = { typeof(object).Assembly, typeof(Enumerable).Assembly, typeof(Uri).Assembly, typeof(DataSet).Assembly, typeof(CopyTables).Assembly };
            CSharpCompilation compilation = CSharpCompilation.Create("PasteImport", new[] { CSharpSyntaxTree.ParseText(text) },
                references.Select(assembly => MetadataReference.CreateFromFile(assembly.Location)), new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            using (MemoryStream image = new MemoryStream())
            {
                Microsoft.CodeAnalysis.Emit.EmitResult result = compilation.Emit(image);
                // On failure, the test message lists every diagnostic, one per line.
                Assert.True(result.Success, string.Join("\n", result.Diagnostics));
                // GetType returns null if the namespace or class name in the text above changes,
                // and each test then fails at its first reflection call.
                return Assembly.Load(image.ToArray()).GetType("Paste.Model");
            }
        }

        private static string FindRoot()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder. At the drive root Path.GetDirectoryName
            // returns null and Path.Combine then throws, so a run outside the solution tree stops
            // here.
            while (!File.Exists(Path.Combine(folder, "MireRex.sln")))
            {
                folder = Path.GetDirectoryName(folder);
            }
            return folder;
        }

        private object Call(string Method, params object[] Arguments)
        {
            // The lookup is by name only, so an overload would make GetMethod throw an ambiguity
            // error, and a missing method gives null. Invoke converts nothing, which is why ids
            // are passed as long literals such as 1L.
            return ModelType.Value.GetMethod(Method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this._model, Arguments);
        }

        private FieldInfo Field(string Name)
        {
            // A public or missing field gives null, and the following SetValue or GetValue throws.
            return ModelType.Value.GetField(Name, BindingFlags.Instance | BindingFlags.NonPublic);
        }

        /// <summary>
        /// With no foreign keys page opened, the import takes every foreign key of the files; one
        /// unticked on its page then stays out of the list that the import creates them from.
        /// </summary>
        [Fact]
        public void ForeignKeyUntickedOnItsPageIsNotImported()
        {
            // Three keys over two tables, two for Orders and one for Lines. Their schema and table
            // IDs repeat those of the _tablesList entries below.
            CopyForeignKeys.Save(new List<CopyForeignKeys>
            {
                new CopyForeignKeys { SchemaID = 1, TableID = 2, ForeignKeyID = 3, ForeignKeyName = "FK_Kept" },
                new CopyForeignKeys { SchemaID = 1, TableID = 2, ForeignKeyID = 4, ForeignKeyName = "FK_Unticked" }
            }, this._folder, "dbo", "Orders");
            CopyForeignKeys.Save(new List<CopyForeignKeys> { new CopyForeignKeys { SchemaID = 1, TableID = 5, ForeignKeyID = 6, ForeignKeyName = "FK_Lines" } }, this._folder, "dbo", "Lines");
            // Both fields are read by LoadForeignKeysFile. Both tables have IncludeForeignKeys
            // set, so neither is excluded on that flag.
            this.Field("_temporaryFilesPath").SetValue(this._model, this._folder);
            this.Field("_tablesList").SetValue(this._model, new List<CopyTables>
            {
                new CopyTables { TableSchemaID = 1, TableID = 2, TableSchema = "dbo", TableName = "Orders", IncludeForeignKeys = true },
                new CopyTables { TableSchemaID = 1, TableID = 5, TableSchema = "dbo", TableName = "Lines", IncludeForeignKeys = true }
            });

            // The first load takes the keys in the order of the tables, and within each table in
            // the order of its file.
            Assert.True((bool)this.Call("LoadForeignKeysFile"));
            Assert.Equal(new[] { "FK_Kept", "FK_Unticked", "FK_Lines" }, ((List<CopyForeignKeys>)this.Field("_foreignKeysList").GetValue(this._model)).Select(item => item.ForeignKeyName));

            // Opens the page for schema 1 and table 2 (Orders). Only after this call does the next
            // load follow the IsSelected flag cleared on FK_Unticked.
            this.Call("GetReferenciedForeignKeys", 1L, 2L);
            ((List<CopyForeignKeys>)this.Field("_foreignKeysList").GetValue(this._model)).Single(item => item.ForeignKeyName == "FK_Unticked").IsSelected = false;
            // The second load rebuilds _foreignKeysList from the files. FK_Lines, whose table page
            // was never opened, still comes in.
            Assert.True((bool)this.Call("LoadForeignKeysFile"));

            Assert.Equal(new[] { "FK_Kept", "FK_Lines" }, ((List<CopyForeignKeys>)this.Field("_foreignKeysList").GetValue(this._model)).Select(item => item.ForeignKeyName));
        }

        /// <summary>
        /// A table without a key is matched on its columns, two NULLs matching; the #MM_ table
        /// holds no computed column, so the match leaves them out.
        /// </summary>
        [Fact]
        public void DeleteOfATableWithoutKeyMatchesNoComputedColumn()
        {
            // Price is a plain column. Total is computed and must appear nowhere in the script.
            List<CopyTablesColumns> columns = new List<CopyTablesColumns>
            {
                new CopyTablesColumns { ColumnName = "Price" },
                new CopyTablesColumns { ColumnName = "Total", IsComputed = true }
            };

            // Nothing is executed, since ExecuteNonQuery here only returns 0; only the text given
            // to SqlCommand is checked.
            this.Call("ProcessRawDataDelete", null, "dbo", "Orders", columns);

            // The static field holds the script of the last SqlCommand built.
            string script = (string)ModelType.Value.Assembly.GetType("Paste.SqlCommand").GetField("Script").GetValue(null);
            // Rows match when the values are equal or both are NULL. The double spaces belong to
            // the generated text and must match exactly.
            Assert.Contains("([tempTB].[Price]  = [MainTB].[Price]  OR ([tempTB].[Price] IS NULL AND [MainTB].[Price] IS NULL))", script);
            Assert.DoesNotContain("Total", script);
        }

        /// <summary>
        /// A DATETIMEOFFSET column is copied as binary: the paste declares its parameter with the
        /// type of the value it gives it.
        /// </summary>
        [Fact]
        public void DateTimeOffsetParameterIsDeclaredAsTheBinaryItIsGiven()
        {
            // DataTypeID 5 is the same number as the last argument passed below.
            DataType type = new DataType { DataTypeID = 5, DataTypeName = "DATETIMEOFFSET" };
            // The byte values are passed on untouched; the test only checks that this very array
            // ends up on the parameter.
            byte[] copied = { 7, 0, 0, 0, 0, 0, 0x8F, 0x38, 0x0B, 0, 0 };
            Type command = ModelType.Value.Assembly.GetType("Paste.SqlCommand");
            // The arguments are a SqlCommand built with a null script and a null connection, the
            // parameter name, a value paired with the type's CopyDataType, and 5L.
            object[] arguments = { Activator.CreateInstance(command, new object[] { null, null }), "@MM_At", new object[] { copied, type.CopyDataType }, 5L };
            // _typeList holds only this type, so the method can look up nothing else there.
            this.Field("_typeList").SetValue(this._model, new List<DataType> { type });

            this.Call("GetDistinctValue", arguments);

            // Takes the first parameter added. Assert.Same below shows that the array was handed
            // over without being copied or converted.
            SqlParameter parameter = ((SqlParameterCollection)command.GetField("Parameters").GetValue(arguments[0]))[0];
            Assert.Equal(SqlDbType.VarBinary, parameter.SqlDbType);
            Assert.Same(copied, parameter.Value);
        }
    }
}
