/*
 * Reads a table's primary-key columns from a database, keeps them per table as
 * "{schema}.{table}.PrimaryKey.json", and builds a create script for the key. As in the
 * index-column data, the static constructor gathers the DbFieldAttribute properties into the
 * shared SELECT_FIELDS list before any query. An instance built with a connection string and
 * select script returns rows through ToList, and the static Save and Load write and read a list
 * under a folder. GetCreatePrimaryKeyScript takes such a list and fills a caller-supplied
 * template. Schema, table and column names are JsonIgnore, so the JSON holds the ids, the key name
 * and the ordinal position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using MireRex.SSMSTools2016.DataAccess;
using Newtonsoft.Json;

namespace MireRex.SSMSTools2016.SaveFiles.Data
{
    [JsonObject("CopyPrimaryKey")]
    public class CopyPrimaryKey : IDisposable, IDbDefault
    {
        #region Variables

        /// <summary>
        /// Static, so every instance shares one list, filled once by the static constructor;
        /// assigning IDbDefault.SelectFields replaces it for all instances.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS;
        /// <summary>
        /// {0} is the schema and {1} the table, inserted as given; "dbo" and "Orders" give
        /// "dbo.Orders.PrimaryKey.json".
        /// </summary>
        private const string _defaultFileName = "{0}.{1}.PrimaryKey.json";

        private bool _isDisposed = false;
        private string _selectScript = null;

        private string _connectionString = null;
        /// <summary>
        /// -1 marks an id that has not been set; these ids have IgnoreDbField and no
        /// DbFieldAttribute, so they have no SELECT_FIELDS entry.
        /// </summary>
        private long _schemaID = -1, _tableID = -1, _columnID = -1;
        private string _tableSchema = null, _tableName = null, _primaryKeyName = null, _columnName = null;
        private long _ordinalPosition = -1;

        #endregion Variables

        #region Constructor/Destructor

        /// <summary>
        /// Runs once, before the first use of the type; only public properties are scanned, so the
        /// explicit IDbDefault.SelectFields is never scanned.
        /// </summary>
        static CopyPrimaryKey()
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

                _newProps.AddRange(typeof(CopyPrimaryKey).GetProperties());

                if (_newProps.Count > 0)
                {
                    foreach (PropertyInfo _prop in _newProps)
                    {
                        Object[] _attributes = _prop.GetCustomAttributes(true);

                        if (_attributes != null)
                        {
                            foreach (Object _attribute in _attributes)
                            {
                                // Exact type match, so an attribute derived from DbFieldAttribute
                                // is skipped. Five entries result: schema, table, key name, column
                                // name and ordinal position.
                                if (_attribute.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)_attribute);

                                    // Records which property the just-added attribute came from,
                                    // linking a column such as PK_NAME to PrimaryKeyName.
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
        /// Used when Load rebuilds rows from JSON; such an instance has no connection string or
        /// script for ToList.
        /// </summary>
        public CopyPrimaryKey()
        { }

        public CopyPrimaryKey(string ConnectionString, string SelectScript)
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

        [JsonIgnore]
        [IgnoreDbField]
        List<DbFieldAttribute> IDbDefault.SelectFields
        {
            get { return SELECT_FIELDS; }

            set { SELECT_FIELDS = value; }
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

        /// <summary>
        /// PrimaryKeyName is the one name that is both mapped from the database and written to
        /// JSON, as "pkn".
        /// </summary>
        [JsonProperty("pkn")]
        [DbField("PK_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string PrimaryKeyName
        {
            get { return _primaryKeyName; }

            set { _primaryKeyName = value; }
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
        /// Mapped from an Int column but held as long, so any database value fits.
        /// </summary>
        [JsonProperty("op")]
        [DbField("ORDINAL_POSITION", DataType = SqlDbType.Int, IsNullable = false)]
        public long OrdinalPosition
        {
            get { return _ordinalPosition; }

            set { _ordinalPosition = value; }
        }

        #endregion Properties

        #region Functions

        /// <summary>
        /// Works only on the first call; later calls return at once. Field values remain, and only
        /// IsDisposed changes.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                GC.ReRegisterForFinalize(_schemaID);
                if (_tableSchema != null) { GC.ReRegisterForFinalize(_tableSchema); }
                GC.ReRegisterForFinalize(_tableID);
                if (_tableName != null) { GC.ReRegisterForFinalize(_tableName); }
                if (_primaryKeyName != null) { GC.ReRegisterForFinalize(_primaryKeyName); }
                GC.ReRegisterForFinalize(_columnID);
                if (_columnName != null) { GC.ReRegisterForFinalize(_columnName); }
                GC.ReRegisterForFinalize(_ordinalPosition);
                if (_selectScript != null) { GC.ReRegisterForFinalize(_selectScript); }
                if (_connectionString != null) { GC.ReRegisterForFinalize(_connectionString); }

                GC.ReRegisterForFinalize(this);

                IsDisposed = true;
            }
        }

        /// <summary>
        /// Returns null if the folder is missing, an empty list if the file is missing, and the
        /// deserialized list otherwise. Because names are not in the JSON, loaded rows have null
        /// schema, table and column names.
        /// </summary>
        public static List<CopyPrimaryKey> Load(string DestinationPath,
                                                string TableSchema,
                                                string TableName)
        {
            List<CopyPrimaryKey> _instance = null;
            String _json = null;

            try
            {
                if (string.IsNullOrEmpty(DestinationPath)) { DestinationPath = Constants.TemporaryPath; }

                if (Directory.Exists(DestinationPath))
                {
                    _json = Path.Combine(DestinationPath,
                                         string.Format(_defaultFileName, TableSchema, TableName));

                    if (File.Exists(_json))
                    {
                        // _json holds the path first and is then reused for the file contents.
                        _json = File.ReadAllText(_json);
                        _instance = JsonConvert.DeserializeObject<List<CopyPrimaryKey>>(_json);
                    }
                    else
                    {
                        _instance = new List<CopyPrimaryKey>();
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
        /// Keeps only rows whose schema and table equal the arguments exactly, and is
        /// case-sensitive. The key name comes from the first matching row, and columns are joined
        /// in list order, not by OrdinalPosition. The template gets {0} schema, {1} table, {2} key
        /// name and {3} the column list. With no match, {2} and {3} come out empty. A null list
        /// throws.
        /// </summary>
        public static String GetCreatePrimaryKeyScript(List<CopyPrimaryKey> PrimaryKeyColumns, string TableSchema, string TableName, String PrimaryKeyCreateScript)
        {
            String _createPkScript = null, _pkName = null;
            StringBuilder _columns = null;

            try
            {
                _columns = new StringBuilder();

                foreach (CopyPrimaryKey _cpk in PrimaryKeyColumns.FindAll(item => item.TableSchema == TableSchema && item.TableName == TableName))
                {
                    if (_pkName == null)
                    {
                        _pkName = _cpk.PrimaryKeyName;
                    }

                    // Adds a comma before every column except the first; each entry is at least
                    // "[]", so the builder is never empty once one column is in.
                    if (_columns.ToString().Trim().Length > 0)
                    {
                        _columns.Append(",");
                    }

                    // A null column name becomes "[]"; a "]" is doubled, so Id and Code]X give
                    // "[Id],[Code]]X]".
                    _columns.AppendFormat("[{0}]", (_cpk.ColumnName ?? string.Empty).Replace("]", "]]"));
                }

                // Schema, table and key name go into the template as given; only the column names
                // are bracketed and escaped here.
                _createPkScript = string.Format(PrimaryKeyCreateScript,
                                                TableSchema,
                                                TableName,
                                                _pkName,
                                                _columns.ToString());
            }
            catch (Exception _ex)
            {
                throw _ex;
            }
            finally
            {
                if (_columns != null) { GC.ReRegisterForFinalize(_columns); }
                if (_pkName != null) { GC.ReRegisterForFinalize(_pkName); }
            }

            return _createPkScript;
        }

        /// <summary>
        /// Creates the folder when missing and overwrites the file; a null List throws in ToJson.
        /// </summary>
        public static void Save(List<CopyPrimaryKey> List,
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
        /// Fills {0} schema and {1} table, single quotes doubled, into the select script and
        /// maps the rows through SELECT_FIELDS.
        /// </summary>
        public List<CopyPrimaryKey> ToList(string TableSchema, string TableName)
        {
            List<CopyPrimaryKey> _fullList = null;
            DbController _db = null;

            try
            {
                // Each call gets its own controller, which the finally block disposes even if the
                // query fails.
                _db = new DbController(_connectionString);

                // Nulls render as empty text in string.Format; a quote is doubled, so O'Brien is
                // sent as O''Brien. A script with a placeholder above {1} throws FormatException.
                _fullList = _db.ToList<CopyPrimaryKey>(string.Format(_selectScript, TableSchema?.Replace("'", "''"), TableName?.Replace("'", "''")));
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
        /// Converts the list to an array; both overloads yield the same JSON array.
        /// </summary>
        private static string ToJson(List<CopyPrimaryKey> List)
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

        private static string ToJson(CopyPrimaryKey[] List)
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
