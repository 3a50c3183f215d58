/*
 * Reads a table's index-column rows from a database and keeps them per table as a JSON file whose
 * name is built from schema and table. The static constructor runs first and collects every
 * property carrying DbFieldAttribute into the shared SELECT_FIELDS list, which
 * IDbDefault.SelectFields exposes. An instance built with a connection string and select script
 * fetches rows through ToList. The static Save writes a list to
 * "{schema}.{table}.IndexesColumns.json" and Load reads that same name back. The name properties
 * are JsonIgnore, so the file holds only the numeric ids and the two flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using MireRex.SSMSTools2016.DataAccess;
using Newtonsoft.Json;

namespace MireRex.SSMSTools2016.SaveFiles.Data
{
    /// <summary>
    /// One row per index column, carrying the names used in queries and the numeric ids used in
    /// JSON; the JsonObject title is the only JSON naming set at class level.
    /// </summary>
    [JsonObject("CopyIndexesColumns")]
    public class CopyIndexesColumns : IDisposable, IDbDefault
    {
        #region Variables

        /// <summary>
        /// Static, so one list is shared by every instance; it is filled once by the static
        /// constructor and replaced for all instances if IDbDefault.SelectFields is assigned.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS;
        /// <summary>
        /// {0} is the schema and {1} the table, inserted as given; "dbo" and "Orders" give
        /// "dbo.Orders.IndexesColumns.json".
        /// </summary>
        private const string _defaultFileName = "{0}.{1}.IndexesColumns.json";

        private bool _isDisposed = false;
        private string _selectScript = null;

        private string _connectionString = null;
        /// <summary>
        /// -1 marks an id that has not been set; these ids carry IgnoreDbField and no
        /// DbFieldAttribute, so SELECT_FIELDS has no entry for them.
        /// </summary>
        private long _indexID = -1, _schemaID = -1, _tableID = -1, _columnID = -1;
        private string _tableSchema = null, _tableName = null, _indexName = null, _columnName = null;
        private bool _isDescending = false, _isIncludedColumn = false;

        #endregion Variables

        #region Constructor/Destructor

        /// <summary>
        /// Runs once, before the first use of the type, so SELECT_FIELDS is ready before any ToList
        /// or IDbDefault access.
        /// </summary>
        static CopyIndexesColumns()
        {
            SELECT_FIELDS = null;

            List<PropertyInfo> _newProps = null;

            try
            {
                if (SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                _newProps = new List<PropertyInfo>();

                // Only public properties are returned here, so the explicit
                // IDbDefault.SelectFields, which is not public, is never scanned.
                _newProps.AddRange(typeof(CopyIndexesColumns).GetProperties());

                if (_newProps.Count > 0)
                {
                    foreach (PropertyInfo _prop in _newProps)
                    {
                        Object[] _attributes = _prop.GetCustomAttributes(true);

                        if (_attributes != null)
                        {
                            foreach (Object _attribute in _attributes)
                            {
                                // Exact type comparison: an attribute of a type derived from
                                // DbFieldAttribute would not be added. With the properties below,
                                // the list ends up with six entries: schema, table, index and
                                // column names, plus the two flags.
                                if (_attribute.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)_attribute);

                                    // Stamps the owning property's name on the attribute just
                                    // added, so each entry links a column name such as TABLE_NAME
                                    // to the property TableName.
                                    SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = _prop.Name;
                                }
                            }
                        }

                        GC.ReRegisterForFinalize(_newProps);
                    }
                }

                GC.ReRegisterForFinalize(_newProps);
            }
            catch (Exception _ex)
            {
                throw _ex;
            }
        }

        /// <summary>
        /// Needed when Load rebuilds objects from JSON; an instance made this way has no connection
        /// string or script, so ToList cannot be used on it.
        /// </summary>
        public CopyIndexesColumns()
        { }

        /// <summary>
        /// Both values are stored only; nothing is opened until ToList is called.
        /// </summary>
        public CopyIndexesColumns(string ConnectionString, string SelectScript)
        {
            _connectionString = ConnectionString;
            _selectScript = SelectScript;
        }

        #endregion Constructor/Destructor

        #region Properties

        [JsonIgnore]
        [IgnoreDbField]
        public bool IsDisposed
        {
            get { return _isDisposed; }

            private set { _isDisposed = value; }
        }

        /// <summary>
        /// Explicit interface implementation, so the shared field list is reachable only through an
        /// IDbDefault reference.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        List<DbFieldAttribute> IDbDefault.SelectFields
        {
            get { return SELECT_FIELDS; }

            set { SELECT_FIELDS = value; }
        }

        [JsonProperty("iid")]
        [IgnoreDbField]
        public long IndexID
        {
            get { return _indexID; }

            set { _indexID = value; }
        }

        [JsonProperty("sid")]
        [IgnoreDbField]
        public long SchemaID
        {
            get { return _schemaID; }

            set { _schemaID = value; }
        }

        [JsonIgnore]
        [DbField("TABLE_SCHEMA", DataType = SqlDbType.VarChar, IsNullable = false)]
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
        [DbField("TABLE_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string TableName
        {
            get { return _tableName; }

            set { _tableName = value; }
        }

        [JsonIgnore]
        [DbField("INDEX_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string IndexName
        {
            get { return _indexName; }

            set { _indexName = value; }
        }

        [JsonProperty("cid")]
        [IgnoreDbField]
        public long ColumnID
        {
            get { return _columnID; }

            set { _columnID = value; }
        }

        [JsonIgnore]
        [DbField("COLUMN_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string ColumnName
        {
            get { return _columnName; }

            set { _columnName = value; }
        }

        /// <summary>
        /// Nullable in the database with a default of false; written to JSON as "isdsc".
        /// </summary>
        [JsonProperty("isdsc")]
        [DbField("IS_DESCENDING", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsDescending
        {
            get { return _isDescending; }

            set { _isDescending = value; }
        }

        [JsonProperty("isic")]
        [DbField("IS_INCLUDED_COLUMN", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsIncludedColumn
        {
            get { return _isIncludedColumn; }

            set { _isIncludedColumn = value; }
        }

        #endregion Properties

        #region Functions

        /// <summary>
        /// Only the first call does anything; later calls see IsDisposed and return. The field
        /// values stay in place afterward, and IsDisposed is the only state this method changes.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                GC.ReRegisterForFinalize(_indexID);
                GC.ReRegisterForFinalize(_schemaID);
                if (_tableSchema != null) { GC.ReRegisterForFinalize(_tableSchema); }
                GC.ReRegisterForFinalize(_tableID);
                if (_tableName != null) { GC.ReRegisterForFinalize(_tableName); }
                if (_indexName != null) { GC.ReRegisterForFinalize(_indexName); }
                GC.ReRegisterForFinalize(_columnID);
                if (_columnName != null) { GC.ReRegisterForFinalize(_columnName); }
                GC.ReRegisterForFinalize(_isDescending);
                GC.ReRegisterForFinalize(_isIncludedColumn);
                if (_selectScript != null) { GC.ReRegisterForFinalize(_selectScript); }
                if (_connectionString != null) { GC.ReRegisterForFinalize(_connectionString); }

                GC.ReRegisterForFinalize(this);

                IsDisposed = true;
            }
        }

        /// <summary>
        /// Returns null if the folder does not exist, an empty list if the folder exists but the
        /// file does not, and otherwise the deserialized list. Because names are not in the JSON,
        /// the loaded rows carry ids and flags but null names.
        /// </summary>
        public static List<CopyIndexesColumns> Load(string DestinationPath,
                                                    string TableSchema,
                                                    string TableName)
        {
            List<CopyIndexesColumns> _instance = null;
            String _json = null;

            try
            {
                // An empty or null path falls back to Constants.TemporaryPath, matching Save so
                // both use the same folder.
                if (string.IsNullOrEmpty(DestinationPath)) { DestinationPath = Constants.TemporaryPath; }

                if (Directory.Exists(DestinationPath))
                {
                    _json = Path.Combine(DestinationPath,
                                         string.Format(_defaultFileName, TableSchema, TableName));

                    if (File.Exists(_json))
                    {
                        // _json first holds the file path and is then reused for the file's text.
                        _json = File.ReadAllText(_json);
                        _instance = JsonConvert.DeserializeObject<List<CopyIndexesColumns>>(_json);
                    }
                    else
                    {
                        _instance = new List<CopyIndexesColumns>();
                    }
                }
            }
            catch (Exception _ex)
            {
                throw _ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(_json)) { GC.ReRegisterForFinalize(_json); }
            }

            return _instance;
        }

        /// <summary>
        /// Creates the folder when needed and overwrites any existing file of the same name. A null
        /// List throws when ToJson calls ToArray.
        /// </summary>
        public static void Save(List<CopyIndexesColumns> List,
                                string DestinationPath,
                                string TableSchema,
                                string TableName)
        {
            String _jsonFile = null;

            try
            {
                if (string.IsNullOrEmpty(DestinationPath)) { DestinationPath = Constants.TemporaryPath; }

                if (!Directory.Exists(DestinationPath)) { Directory.CreateDirectory(DestinationPath); }

                _jsonFile = Path.Combine(DestinationPath,
                                              string.Format(_defaultFileName, TableSchema, TableName));

                File.WriteAllText(_jsonFile, ToJson(List));
            }
            catch (Exception _ex)
            {
                throw _ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(_jsonFile)) { GC.ReRegisterForFinalize(_jsonFile); }
            }
        }

        /// <summary>
        /// Runs the select script given to the constructor, with {0} schema, {1} table and {2}
        /// index filled in as text with single quotes doubled, and maps the rows through SELECT_FIELDS.
        /// </summary>
        public List<CopyIndexesColumns> ToList(string TableSchema, string TableName, string IndexName)
        {
            List<CopyIndexesColumns> _fullList = null;
            DbController _db = null;

            try
            {
                // A new controller is made for each call and disposed in the finally block, even
                // when the query throws.
                _db = new DbController(_connectionString);

                // Null arguments stay null and string.Format renders them as empty text; a name
                // such as O'Brien is sent as O''Brien.
                _fullList = _db.ToList<CopyIndexesColumns>(string.Format(_selectScript, TableSchema?.Replace("'", "''"), TableName?.Replace("'", "''"), IndexName?.Replace("'", "''")));
            }
            catch (Exception _ex)
            {
                throw _ex;
            }
            finally
            {
                if (_db != null) { _db.Dispose(); }
            }

            return _fullList;
        }

        /// <summary>
        /// The list is turned into an array before serializing; both forms produce the same JSON
        /// array.
        /// </summary>
        private static string ToJson(List<CopyIndexesColumns> List)
        {
            String _json = null;

            try
            {
                _json = ToJson(List.ToArray());
            }
            catch (Exception _ex)
            {
                throw _ex;
            }

            return _json;
        }

        private static string ToJson(CopyIndexesColumns[] List)
        {
            String _json = null;

            try
            {
                _json = JsonConvert.SerializeObject(List);
            }
            catch (Exception _ex)
            {
                throw _ex;
            }

            return _json;
        }

        #endregion Functions
    }
}
