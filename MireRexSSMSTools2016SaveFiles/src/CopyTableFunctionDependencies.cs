/*
 * Describes links between a table and the functions it depends on. The links are loaded from SQL
 * Server through DbController and kept per table in a JSON file. The static constructor scans the
 * class's public properties once and collects their DbFieldAttribute entries into the shared
 * SELECT_FIELDS list, which IDbDefault exposes. ToList fills the select script passed to the
 * constructor with a schema and table name, and returns the rows DbController maps. Save and Load
 * write and read the list under a file name built from that same schema and table.
 * CheckFunctionExistingScript builds a query that tests whether a scalar function with the stored
 * schema and name exists.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Windows;
using MireRex.SSMSTools2016.DataAccess;
using Newtonsoft.Json;

namespace MireRex.SSMSTools2016.SaveFiles
{
    namespace Data
    {
        [JsonObject("CopyTableFunctionDependencies")]
        public class CopyTableFunctionDependencies : IDisposable, IDbDefault
        {
            #region Static Public Members

            /// <summary>
            /// Shared by all instances and filled by the static constructor. Assigning through
            /// IDbDefault.SelectFields replaces it for every instance.
            /// </summary>
            public static List<DbFieldAttribute> SELECT_FIELDS = null;

            #endregion

            #region Static Private Members

            /// <summary>
            /// Follows the same naming pattern as the function-code file, for example
            /// dbo.Orders.CopyTableFunctionDependencies.json, so both files for one table sit in
            /// the same folder.
            /// </summary>
            private const string _defaultFileName   = "{0}.{1}.CopyTableFunctionDependencies.json";

            /// <summary>
            /// Returns one row with one bit column: 1 when sys.objects holds an object of type FN
            /// (a scalar function) with the given schema and name, otherwise 0.
            /// CheckFunctionExistingScript fills {0} and {1}.
            /// </summary>
            private const string _checkFunctionExistingScript
                = @"DECLARE @bIsFunctionExisting AS BIT;

IF(
	(
		SELECT COUNT(*) 
		FROM 
			sys.objects [O] 
		WHERE 
			[O].[type] = 'FN'
			AND SCHEMA_NAME([O].[schema_id]) = '{0}'
			AND OBJECT_NAME(O.[object_id]) = '{1}'
	) > 0
)
	BEGIN
		SET @bIsFunctionExisting = 1;
	END
ELSE
	BEGIN
		SET @bIsFunctionExisting = 0;
	END

SELECT @bIsFunctionExisting AS [bIsFunctionExisting];";

            #endregion

            #region Static Constructor

            /// <summary>
            /// Runs once, before the type is first used. Every public property is checked, and each
            /// attribute whose exact type is DbFieldAttribute is added; subclasses are not matched.
            /// With the attributes below this gives five entries: TableFunctionDependencyID,
            /// TableSchema, TableName, FunctionSchema and FunctionName. An exception here surfaces
            /// as TypeInitializationException.
            /// </summary>
            static CopyTableFunctionDependencies()
            {
                try
                {
                    if (SELECT_FIELDS == null)
                    {
                        SELECT_FIELDS = new List<DbFieldAttribute>();
                    }

                    List<PropertyInfo> zPropertyList = new List<PropertyInfo>();

                    zPropertyList.AddRange(typeof(CopyTableFunctionDependencies).GetProperties());

                    if (zPropertyList.Count > 0)
                    {
                        foreach (PropertyInfo zProperty in zPropertyList)
                        {
                            object[] zCustomAttributes = zProperty.GetCustomAttributes(true);

                            if (zCustomAttributes != null)
                            {
                                foreach (object zCustomAttribute in zCustomAttributes)
                                {
                                    if (zCustomAttribute.GetType() == typeof(DbFieldAttribute))
                                    {
                                        SELECT_FIELDS.Add((DbFieldAttribute)zCustomAttribute);
                                        // Tags the attribute just added with the name of the
                                        // property it came from, so each entry records its source
                                        // property.
                                        SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = zProperty.Name;
                                    }
                                }
                            }

                            GC.ReRegisterForFinalize(zPropertyList);
                        }
                    }

                    GC.ReRegisterForFinalize(zPropertyList);
                }
                catch (Exception exc)
                {
                    throw exc;
                }
            }

            #endregion

            #region Constructor

            public CopyTableFunctionDependencies()
            {
            }

            /// <summary>
            /// SelectScript should contain {0} and {1} for the table schema and name that ToList
            /// supplies. The parameterless constructor leaves it null, and string.Format then
            /// throws ArgumentNullException in ToList.
            /// </summary>
            public CopyTableFunctionDependencies(string ConnectionString, string SelectScript)
            {
                _connectionString = ConnectionString;
                _selectScript = SelectScript;
            }

            #endregion

            #region Private Members

            private bool _isDisposed = false;

            private string _selectScript = null;
            private string _connectionString = null;
            /// <summary>
            /// IDs stay at -1 until a query, deserialization or a caller sets them.
            /// </summary>
            private long _tableFunctionDependencyID = -1;
            private long _tableSchemaID = -1;
            private string _tableSchema = null;
            private long _tableID = -1;
            private string _tableName = null;

            private long _functionSchemaID = -1;
            private string _functionSchema = null;
            private string _functionName = null;

            private bool _isFunctionExisting = false;

            #endregion

            #region Public Properties

            [JsonIgnore]
            [IgnoreDbField]
            public bool IsDisposed
            {
                get
                {
                    return _isDisposed;
                }

                private set
                {
                    _isDisposed = value;
                }
            }

            [JsonIgnore]
            [IgnoreDbField]
            List<DbFieldAttribute> IDbDefault.SelectFields
            {
                get { return SELECT_FIELDS; }
                set { SELECT_FIELDS = value; }
            }

            [JsonProperty("tfdid")]
            [DbFieldAttribute("TABLE_FUNCTION_DEPENDENCY_ID", DataType = System.Data.SqlDbType.Int, IsNullable = false)]
            public long TableFunctionDependencyID
            {
                get { return _tableFunctionDependencyID; }
                set { _tableFunctionDependencyID = value; }
            }

            /// <summary>
            /// Written to JSON but not mapped from the query, so after ToList it stays -1 unless a
            /// caller sets it.
            /// </summary>
            [JsonProperty("tsid")]
            [IgnoreDbField]
            public long TableSchemaID
            {
                get { return _tableSchemaID; }
                set { _tableSchemaID = value; }
            }

            /// <summary>
            /// Filled from the query but not written to JSON, so it is null after Load; the file
            /// name carries the table schema and name instead.
            /// </summary>
            [JsonIgnore]
            [DbFieldAttribute("TABLE_SCHEMA", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
            public string TableSchema
            {
                get { return _tableSchema; }
                set { _tableSchema = value; }
            }

            [JsonProperty("tid")]
            [IgnoreDbField]
            public long TableID
            {
                get { return _tableID; }
                set { _tableID = value; }
            }

            [JsonIgnore]
            [DbFieldAttribute("TABLE_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
            public string TableName
            {
                get { return _tableName; }
                set { _tableName = value; }
            }

            [JsonProperty("fsid")]
            [IgnoreDbField]
            public long FunctionSchemaID
            {
                get { return _functionSchemaID; }
                set { _functionSchemaID = value; }
            }

            [JsonIgnore]
            [DbFieldAttribute("FUNCTION_SCHEMA", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
            public string FunctionSchema
            {
                get { return _functionSchema; }
                set { _functionSchema = value; }
            }

            /// <summary>
            /// FunctionName is written to JSON but FunctionSchema is not. A loaded entry therefore
            /// has a name but a null schema, and its existence script compares against an empty
            /// schema.
            /// </summary>
            [JsonProperty("fn")]
            [DbFieldAttribute("FUNCTION_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
            public string FunctionName
            {
                get { return _functionName; }
                set { _functionName = value; }
            }

            [JsonIgnore]
            [IgnoreDbField]
            public string CheckFunctionExistingScript
            {
                // Rebuilt on every read from the current FunctionSchema and FunctionName, with
                // quotes doubled. A null value formats as an empty string.
                get { return string.Format(_checkFunctionExistingScript, FunctionSchema?.Replace("'", "''"), FunctionName?.Replace("'", "''")); }
                // Assigned values are discarded, and the getter always rebuilds the script.
                set { }
            }

            /// <summary>
            /// Nothing in this class sets this flag; a caller stores the result of running
            /// CheckFunctionExistingScript here. It is not saved to JSON.
            /// </summary>
            [JsonIgnore]
            public bool IsFunctionExisting
            {
                get { return _isFunctionExisting; }
                set { _isFunctionExisting = value; }
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Repeat calls do nothing once IsDisposed is true.
            /// </summary>
            public void Dispose()
            {
                if (!IsDisposed)
                {
                    GC.ReRegisterForFinalize(_tableFunctionDependencyID);
                    GC.ReRegisterForFinalize(_tableSchemaID);
                    if (_tableSchema != null) GC.ReRegisterForFinalize(_tableSchema);
                    GC.ReRegisterForFinalize(_tableID);
                    if (_tableName != null) GC.ReRegisterForFinalize(_tableName);
                    GC.ReRegisterForFinalize(_functionSchemaID);
                    if (_functionSchema != null) GC.ReRegisterForFinalize(_functionSchema);
                    if (FunctionName != null) GC.ReRegisterForFinalize(FunctionName);
                    if (_selectScript != null) GC.ReRegisterForFinalize(_selectScript);
                    if (_connectionString != null) GC.ReRegisterForFinalize(_connectionString);
                    GC.ReRegisterForFinalize(_isFunctionExisting);

                    GC.ReRegisterForFinalize(this);
                    IsDisposed = true;
                }
            }

            /// <summary>
            /// Returns null for a missing folder, an empty list for a missing file, and otherwise
            /// the deserialized list. Entries come back with TableSchema, TableName and
            /// FunctionSchema null, because those are not in the JSON.
            /// </summary>
            public static List<CopyTableFunctionDependencies> Load(string DestinationPath, string TableSchema, string TableName)
            {
                List<CopyTableFunctionDependencies> zReturn = null;
                string zFilePath = null;

                try
                {
                    if (string.IsNullOrEmpty(DestinationPath)) DestinationPath = Constants.TemporaryPath;
                    if (Directory.Exists(DestinationPath))
                    {
                        zFilePath = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
                        if (File.Exists(zFilePath))
                        {
                            // zFilePath now holds the file content rather than the path.
                            zFilePath = File.ReadAllText(zFilePath);

                            zReturn = JsonConvert.DeserializeObject<List<CopyTableFunctionDependencies>>(zFilePath);
                        }
                        else
                            zReturn = new List<CopyTableFunctionDependencies>();
                    }
                }
                catch(Exception exc)
                {
                    throw exc;
                }
                finally
                {
                    if (!string.IsNullOrEmpty(zFilePath)) GC.ReRegisterForFinalize(zFilePath);
                }

                return zReturn;
            }

            /// <summary>
            /// Overwrites the table's file and creates the folder if it is missing. An empty or
            /// null path falls back to Constants.TemporaryPath.
            /// </summary>
            public static void Save(List<CopyTableFunctionDependencies> List, string DestinationPath, string TableSchema, string TableName)
            {
                string zFilePath = null;

                try
                {
                    if (string.IsNullOrEmpty(DestinationPath)) DestinationPath = Constants.TemporaryPath;

                    if (!Directory.Exists(DestinationPath))
                        Directory.CreateDirectory(DestinationPath);

                    zFilePath = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));

                    File.WriteAllText(zFilePath, ToJson(List));
                }
                catch(Exception exc)
                {
                    throw exc;
                }
                finally
                {
                    if (!string.IsNullOrEmpty(zFilePath)) GC.ReRegisterForFinalize(zFilePath);
                }
            }

            /// <summary>
            /// Fills the script from the parameters, not from this instance's TableSchema and
            /// TableName. The DbController is disposed on both success and failure.
            /// </summary>
            public List<CopyTableFunctionDependencies> ToList(string TableSchema, string TableName)
            {
                List<CopyTableFunctionDependencies> zReturn = null;
                DbController zDBController = null;

                try
                {
                    zDBController = new DbController(_connectionString);
                    // As in the existence check, single quotes in the schema and table name are
                    // doubled before they are placed into the script.
                    zReturn = zDBController.ToList<CopyTableFunctionDependencies>(string.Format(_selectScript, TableSchema?.Replace("'", "''"), TableName?.Replace("'", "''")));
                }
                catch (Exception exc)
                {
                    throw exc;
                }
                finally
                {
                    if (zDBController != null) zDBController.Dispose();
                }

                return zReturn;
            }

            /// <summary>
            /// Serializes through the array overload. Each entry in the resulting JSON holds tfdid,
            /// tsid, tid, fsid and fn.
            /// </summary>
            private static string ToJson(List<CopyTableFunctionDependencies> List)
            {
                string zReturn = null;

                try
                {
                    zReturn = ToJson(List.ToArray());
                }
                catch (Exception exc)
                {
                    throw exc;
                }

                return zReturn;
            }

            private static string ToJson(CopyTableFunctionDependencies[] List)
            {
                string zReturn = null;

                try
                {
                    zReturn = JsonConvert.SerializeObject(List);
                }
                catch (Exception exc)
                {
                    throw exc;
                }

                return zReturn;
            }
            #endregion
        }
    }
}
