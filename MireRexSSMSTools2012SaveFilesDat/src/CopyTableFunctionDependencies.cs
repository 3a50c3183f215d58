/*
 * Holds rows that pair a table schema and name with a function schema and name, reads them from
 * the database through DbController, and keeps them per table in a JSON file. The static
 * constructor scans the public properties once. It records each DbField attribute with its
 * property name in the shared SELECT_FIELDS list, which IDbDefault.SelectFields exposes. ToList
 * formats the select script given to the constructor with the quote-escaped table schema and name.
 * CheckFunctionExistingScript builds a query that reports whether a scalar function with this
 * item's schema and name exists. Load and Save mirror each other on
 * "{schema}.{table}.CopyTableFunctionDependencies.json", with Constants.TemporaryPath as the
 * fallback directory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;

using Newtonsoft.Json;

using MireRex.SSMSTools2012.DataAccess;

namespace MireRex.SSMSTools2012.SaveFiles.Data
{
    [JsonObject("CopyTableFunctionDependencies")]
    public class CopyTableFunctionDependencies : IDisposable, IDbDefault
    {
        #region static fields

        /// <summary>
        /// One list is shared by every instance and can be replaced through
        /// IDbDefault.SelectFields. The static constructor fills it from the five DbField-marked
        /// properties: TableFunctionDependencyID, TableSchema, TableName, FunctionSchema and
        /// FunctionName.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS;

        private const String _defaultFileName = "{0}.{1}.CopyTableFunctionDependencies.json";
        /// <summary>
        /// The placeholders take the function schema and name after EscapeLiteral. Only objects of
        /// type 'FN' (SQL scalar functions) are counted, so a table-valued function of the same
        /// name yields 0. The result is one row with one bit column, bIsFunctionExisting.
        /// </summary>
        private const String _checkFunctionExistingScript =
            @"DECLARE @bIsFunctionExisting AS BIT;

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

        #endregion static fields

        #region static constructor

        /// <summary>
        /// GetProperties returns only public properties, so the explicitly implemented SelectFields
        /// is never scanned.
        /// </summary>
        static CopyTableFunctionDependencies()
        {
            SELECT_FIELDS = null;

            List<System.Reflection.PropertyInfo> propertyInfoList = null;

            try
            {
                if (SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                propertyInfoList = new List<System.Reflection.PropertyInfo>();
                propertyInfoList.AddRange(typeof(CopyTableFunctionDependencies).GetProperties());

                if (propertyInfoList.Count > 0)
                {
                    foreach (System.Reflection.PropertyInfo pi in propertyInfoList)
                    {
                        Object[] attribs = pi.GetCustomAttributes(true);

                        if (attribs != null)
                        {
                            foreach (Object obj in attribs)
                            {
                                // The exact type comparison skips IgnoreDbField as well as any
                                // attribute type derived from DbFieldAttribute.
                                if (obj.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)obj);
                                    // Stores the decorating property's name on the entry just
                                    // added; for example, the TABLE_NAME entry gets PropertyName
                                    // "TableName".
                                    SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = pi.Name;
                                }
                            }
                        }

                        GC.ReRegisterForFinalize(propertyInfoList);
                    }
                }

                GC.ReRegisterForFinalize(propertyInfoList);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion static constructor

        #region private fields

        private Boolean _isDisposed = false;

        /// <summary>
        /// Only the two-argument constructor sets this and the connection string. ToList uses both,
        /// so instances made otherwise cannot read from the database.
        /// </summary>
        private String _selectScript = null;

        private String _connectionString = null;

        /// <summary>
        /// All four ID fields default to -1. The table schema, table and function schema IDs are
        /// marked IgnoreDbField and so are left out of SELECT_FIELDS.
        /// </summary>
        private Int64 _tableFunctionDependencyID = -1;

        private Int64 _tableSchemaID = -1;
        private String _tableSchema = null;

        private Int64 _tableID = -1;
        private String _tableName = null;

        private Int64 _functionSchemaID = -1;
        private String _functionSchema = null;
        private String _functionName = null;

        private Boolean _isFunctionExisting = false;

        #endregion private fields

        #region constructors

        public CopyTableFunctionDependencies()
        {
            
        }

        public CopyTableFunctionDependencies(String ConnectionString, String SelectScript)
        {
            _connectionString = ConnectionString;
            _selectScript = SelectScript;
        }

        #endregion constructors

        #region public properties

        [JsonIgnore]
        [IgnoreDbField]
        public Boolean IsDisposed { get { return _isDisposed; } private set { _isDisposed = value; } }

        [JsonIgnore]
        [IgnoreDbField]
        List<DbFieldAttribute> IDbDefault.SelectFields { get { return SELECT_FIELDS; } set { SELECT_FIELDS = value; } }

        [JsonProperty("tfdid")]
        [DbField("TABLE_FUNCTION_DEPENDENCY_ID", DataType = SqlDbType.Int, IsNullable = false)]
        public Int64 TableFunctionDependencyID { get { return _tableFunctionDependencyID; } set { _tableFunctionDependencyID = value; } }

        [JsonProperty("tsid")]
        [IgnoreDbField]
        public Int64 TableSchemaID { get { return _tableSchemaID; } set { _tableSchemaID = value; } }

        /// <summary>
        /// TableSchema, TableName and FunctionSchema are JsonIgnore, so a list read back by Load
        /// has them null. The table is then known only from the schema and name passed to Load.
        /// </summary>
        [JsonIgnore]
        [DbField("TABLE_SCHEMA", DataType = SqlDbType.VarChar, IsNullable = false)]
        public String TableSchema { get { return _tableSchema; } set { _tableSchema = value; } }

        [JsonProperty("tid")]
        [IgnoreDbField]
        public Int64 TableID { get { return _tableID; } set { _tableID = value; } }

        [JsonIgnore]
        [DbField("TABLE_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public String TableName { get { return _tableName; } set { _tableName = value; } }

        [JsonProperty("fsid")]
        [IgnoreDbField]
        public Int64 FunctionSchemaID { get { return _functionSchemaID; } set { _functionSchemaID = value; } }

        [JsonIgnore]
        [DbField("FUNCTION_SCHEMA", DataType = SqlDbType.VarChar, IsNullable = false)]
        public String FunctionSchema { get { return _functionSchema; } set { _functionSchema = value; } }

        [JsonProperty("fn")]
        [DbField("FUNCTION_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public String FunctionName { get { return _functionName; } set { _functionName = value; } }

        /// <summary>
        /// The setter discards its value, so the script is rebuilt from the current FunctionSchema
        /// and FunctionName on every read. For schema dbo and name fn'x it compares against 'dbo'
        /// and 'fn''x'. A null part is formatted as empty text, so items from Load compare the
        /// schema against ''.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        public String CheckFunctionExistingScript { get { return String.Format(_checkFunctionExistingScript, EscapeLiteral(FunctionSchema), EscapeLiteral(FunctionName)); } set { } }

        /// <summary>
        /// Carries neither DbField nor IgnoreDbField and is not written to JSON. Nothing in this
        /// class assigns it beyond its false default.
        /// </summary>
        [JsonIgnore]
        public Boolean IsFunctionExisting { get { return _isFunctionExisting; } set { _isFunctionExisting = value; } }

        #endregion public properties

        #region public methods

        /// <summary>
        /// The IsDisposed flag set at the end makes repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                GC.ReRegisterForFinalize(_tableFunctionDependencyID);
                GC.ReRegisterForFinalize(_tableSchemaID);

                if (_tableSchema != null)
                {
                    GC.ReRegisterForFinalize(_tableSchema);
                }

                GC.ReRegisterForFinalize(_tableID);

                if (_tableName != null)
                {
                    GC.ReRegisterForFinalize(_tableName);
                }

                GC.ReRegisterForFinalize(_functionSchemaID);

                if (_functionSchema != null)
                {
                    GC.ReRegisterForFinalize(_functionSchema);
                }

                if (this.FunctionName != null)
                {
                    GC.ReRegisterForFinalize(this.FunctionName);
                }

                if (_selectScript != null)
                {
                    GC.ReRegisterForFinalize(_selectScript);
                }

                if (_connectionString != null)
                {
                    GC.ReRegisterForFinalize(_connectionString);
                }

                GC.ReRegisterForFinalize(_isFunctionExisting);

                GC.ReRegisterForFinalize(this);

                this.IsDisposed = true;
            }
        }

        #endregion public methods

        #region public static methods

        /// <summary>
        /// Returns null when the directory does not exist. Returns an empty list when the directory
        /// exists but the file does not, and otherwise the deserialized list.
        /// </summary>
        public static List<CopyTableFunctionDependencies> Load(String DestinationPath, String TableSchema, String TableName)
        {
            List<CopyTableFunctionDependencies> list = null;
            String json = null;

            try
            {
                //destination path
                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (Directory.Exists(DestinationPath))
                {
                    // The variable first holds the file path and is then overwritten with the
                    // file's content before deserializing.
                    json = Path.Combine(DestinationPath, String.Format(_defaultFileName, TableSchema, TableName));

                    if (File.Exists(json))
                    {
                        json = File.ReadAllText(json);

                        list = JsonConvert.DeserializeObject<List<CopyTableFunctionDependencies>>(json);
                    }
                    else
                    {
                        list = new List<CopyTableFunctionDependencies>();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!String.IsNullOrEmpty(json))
                {
                    GC.ReRegisterForFinalize(json);
                }
            }

            return list;
        }

        /// <summary>
        /// Creates the directory when missing and overwrites any earlier file for the same schema
        /// and table. A null List throws at ToArray inside ToJson.
        /// </summary>
        public static void Save(List<CopyTableFunctionDependencies> List, String DestinationPath, String TableSchema, String TableName)
        {
            String file = null;

            try
            {
                //destination path
                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (!Directory.Exists(DestinationPath))
                {
                    Directory.CreateDirectory(DestinationPath);
                }

                file = Path.Combine(DestinationPath, String.Format(_defaultFileName, TableSchema, TableName));

                File.WriteAllText(file, ToJson(List));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!String.IsNullOrEmpty(file))
                {
                    GC.ReRegisterForFinalize(file);
                }
            }
        }

        #endregion public static methods

        #region public methods

        /// <summary>
        /// The select script is formatted with schema in {0} and table in {1}; the values go in
        /// escaped, like CheckFunctionExistingScript.
        /// </summary>
        public List<CopyTableFunctionDependencies> ToList(String TableSchema, String TableName)
        {
            List<CopyTableFunctionDependencies> list = null;
            DbController dbc = null;

            try
            {
                dbc = new DbController(_connectionString);
                // Table schema and name are inlined into the script text, and an empty Object
                // array is passed as the argument list. The DbController is disposed in finally
                // whether or not the query throws.
                list = dbc.ToList<CopyTableFunctionDependencies>(String.Format(_selectScript, EscapeLiteral(TableSchema), EscapeLiteral(TableName)), new Object[0]);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbc != null)
                {
                    dbc.Dispose();
                }
            }

            return list;
        }

        #endregion public methods

        #region private static methods

        /// <summary>
        /// Doubles single quotes so a value stays one T-SQL string literal: O'Brien becomes
        /// O''Brien. Null stays null.
        /// </summary>
        private static String EscapeLiteral(String Value)
        {
            return Value == null ? null : Value.Replace("'", "''");
        }

        private static String ToJson(List<CopyTableFunctionDependencies> List)
        {
            String json = null;

            try
            {
                json = ToJson(List.ToArray());
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return json;
        }

        private static String ToJson(CopyTableFunctionDependencies[] List)
        {
            String json = null;

            try
            {
                // Default settings write the public properties not marked JsonIgnore, giving keys
                // tfdid, tsid, tid, fsid and fn. The table schema, table name, function schema and
                // existence flag are not written.
                json = JsonConvert.SerializeObject(List);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return json;
        }

        #endregion private static methods
    }
}
