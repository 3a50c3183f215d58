/*
 * Keeps one row per index column of a table, read from SQL Server through a select script the
 * caller supplies, and stores those rows as one JSON file per schema and table. A static
 * constructor gathers the DbField attributes of the properties into a shared list that IDbDefault
 * exposes. ToList formats the script and passes it to DbController, which fills the instances.
 * Save and Load round-trip a list through a file named from the schema and table. Only the numeric
 * ids and the two flags reach the JSON, because the name properties are marked JsonIgnore.
 */
using MireRex.SSMSTools2012.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;

namespace MireRex.SSMSTools2012.SaveFiles.Data
{
    [JsonObject("CopyIndexesColumns")]
    public class CopyIndexesColumns : IDisposable, IDbDefault
    {
        #region Constructors
        /// <summary>
        /// Every instance shares this list, and the static constructor fills it once. Assigning
        /// through IDbDefault.SelectFields replaces it for all instances at once.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;

        /// <summary>
        /// Scans the public properties and keeps each attribute whose runtime type is exactly
        /// DbFieldAttribute, so a subclass of it would be skipped. Here that gives six entries:
        /// TableSchema, TableName, IndexName, ColumnName, IsDescending and IsIncludedColumn. The id
        /// properties carry IgnoreDbField instead.
        /// </summary>
        static CopyIndexesColumns()
        {
            List<PropertyInfo> _propertyInfo = null;
            try
            {
                if (SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                _propertyInfo = new List<PropertyInfo>();
                _propertyInfo.AddRange(typeof(CopyIndexesColumns).GetProperties());
                if (_propertyInfo.Count > 0)
                {
                    foreach (PropertyInfo _property in _propertyInfo)
                    {
                        object[] _customAttributes = _property.GetCustomAttributes(true);
                        if (_customAttributes != null)
                        {
                            foreach (object _customAttribute in _customAttributes)
                            {
                                if (_customAttribute.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)_customAttribute);
                                    // The attribute does not record which property it decorates,
                                    // so the property name is written onto the entry that was just
                                    // added.
                                    SELECT_FIELDS[SELECT_FIELDS.Count-1].PropertyName = _property.Name;
                                }
                            }
                        }
                        GC.ReRegisterForFinalize(_propertyInfo);
                    }
                }
                GC.ReRegisterForFinalize(_propertyInfo);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// {0} is the schema and {1} the table, so schema "dbo" and table "Orders" give
        /// "dbo.Orders.IndexesColumns.json".
        /// </summary>
        private const string _defaultFileName = "{0}.{1}.IndexesColumns.json";
        public CopyIndexesColumns() { }
        /// <summary>
        /// Only instances built with this constructor have the script and connection string that
        /// ToList needs. The parameterless constructor leaves both null and is the one JsonConvert
        /// can use when reading a file.
        /// </summary>
        public CopyIndexesColumns(string ConnectionString, string SelectScript) 
        {
            this._connectionString = ConnectionString;
            this._selectScript = SelectScript;
        }
        #endregion
        #region Members
        private bool _isDisposed = false;
        private String _selectScript = null;
        private String _connectionString = null;
        /// <summary>
        /// The ids start at -1 and keep that value until they are set. In JSON they appear under
        /// short keys such as "iid", "sid", "tid" and "cid".
        /// </summary>
        private long _indexID = -1;
        private long _schemaID = -1;
        private String _tableSchema = null;
        private long _tableID = -1;
        private String _tableName = null;
        private String _indexName = null;
        private long _columnID = -1;
        private String _columnName = null;
        private bool _isDescending = false;
        private bool _isIncludedColumn = false;
        #endregion
        #region Properties
        [JsonIgnore]
        [IgnoreDbField]
        public bool IsDisposed
        {
            get { return this._isDisposed; }
            private set { this._isDisposed = value; }
        }
        /// <summary>
        /// This is an explicit implementation, so it is not public and the property scan in the
        /// static constructor never sees it.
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
            get { return this._indexID; }
            set { this._indexID = value; }
        }
        [JsonProperty("sid")]
        [IgnoreDbField]
        public long SchemaID
        {
            get { return this._schemaID; }
            set { this._schemaID = value; }
        }
        /// <summary>
        /// This property is left out of the JSON. In a list read back by Load it and the other name
        /// properties are null, and only the ids and flags are filled.
        /// </summary>
        [JsonIgnore]
        [DbField("TABLE_SCHEMA", DataType = SqlDbType.VarChar, IsNullable = false)]
        public String TableSchema
        {
            get { return this._tableSchema; }
            set { this._tableSchema = value; }
        }
        [JsonProperty("tid")]
        [IgnoreDbField]
        public long TableID
        {
            get { return this._tableID; }
            set { this._tableID = value; }
        }
        [JsonIgnore]
        [DbField("TABLE_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public String TableName
        {
            get { return this._tableName; }
            set { this._tableName = value; }
        }
        [JsonIgnore]
        [DbField("INDEX_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public String IndexName
        {
            get { return this._indexName; }
            set { this._indexName = value; }
        }
        [JsonProperty("cid")]
        [IgnoreDbField]
        public long ColumnID
        {
            get { return this._columnID; }
            set { this._columnID = value; }
        }
        [JsonIgnore]
        [DbField("COLUMN_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public String ColumnName
        {
            get { return this._columnName; }
            set { this._columnName = value; }
        }
        /// <summary>
        /// For the database mapping it is declared nullable with a default of false. In the file it
        /// is stored as "isdsc", and IsIncludedColumn below as "isic".
        /// </summary>
        [JsonProperty("isdsc")]
        [DbField("IS_DESCENDING", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsDescending
        {
            get { return this._isDescending; }
            set { this._isDescending = value; }
        }
        [JsonProperty("isic")]
        [DbField("IS_INCLUDED_COLUMN", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsIncludedColumn
        {
            get { return this._isIncludedColumn; }
            set { this._isIncludedColumn = value; }
        }
        #endregion
        #region Methods
        public void Dispose()
        {
            // The flag makes every call after the first do nothing.
            if (!(this.IsDisposed))
            {
                GC.ReRegisterForFinalize(this._indexID);
                GC.ReRegisterForFinalize(this._schemaID);
                if (this._tableSchema != null) { GC.ReRegisterForFinalize(this._tableSchema); }
                GC.ReRegisterForFinalize(this._tableID);
                if (this._tableName != null) { GC.ReRegisterForFinalize(this._tableName); }
                if (this._indexName != null) { GC.ReRegisterForFinalize(this._indexName); }
                GC.ReRegisterForFinalize(this._columnID);
                if (this._columnName != null) { GC.ReRegisterForFinalize(this._columnName); }
                GC.ReRegisterForFinalize(this._isDescending);
                GC.ReRegisterForFinalize(this._isIncludedColumn);

                if (this._selectScript != null) { GC.ReRegisterForFinalize(this._selectScript); }
                if (this._connectionString != null) { GC.ReRegisterForFinalize(this._connectionString); }

                GC.ReRegisterForFinalize(this);
                this.IsDisposed = true;
            }
        }

        /// <summary>
        /// Returns null when the folder does not exist. Returns an empty list when the folder
        /// exists but the file does not. Otherwise it returns the deserialized contents of the
        /// file.
        /// </summary>
        public static List<CopyIndexesColumns> Load(String DestinationPath, String TableSchema, String TableName)
        {
            List<CopyIndexesColumns> _result = null;
            String _json = null;

            try
            {
                // A null or empty path falls back to Constants.TemporaryPath, the same rule Save
                // uses, so both methods reach the same file.
                if (String.IsNullOrEmpty(DestinationPath)) { DestinationPath = Constants.TemporaryPath; }
                if (Directory.Exists(DestinationPath))
                {
                    // _json first holds the file path, and the file text then overwrites it.
                    _json = Path.Combine(DestinationPath, String.Format(_defaultFileName, TableSchema, TableName));
                    if (File.Exists(_json))
                    {
                        _json = File.ReadAllText(_json);
                        _result = JsonConvert.DeserializeObject<List<CopyIndexesColumns>>(_json);
                    }
                    else
                    {
                        _result = new List<CopyIndexesColumns>();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally { if (!(String.IsNullOrEmpty(_json))) { GC.ReRegisterForFinalize(_json); } }

            return _result;
        }
        /// <summary>
        /// Creates the folder when it is missing and overwrites any existing file with the same
        /// name. A null List throws from ToArray inside ToJson.
        /// </summary>
        public static void Save(List<CopyIndexesColumns> List, String DestinationPath, String TableSchema, String TableName)
        {
            String _fileName = null;

            try
            {
                if (String.IsNullOrEmpty(DestinationPath)) { DestinationPath = Constants.TemporaryPath; }
                if (!(Directory.Exists(DestinationPath)))
                {
                    Directory.CreateDirectory(DestinationPath);
                }

                _fileName = Path.Combine(DestinationPath, String.Format(_defaultFileName, TableSchema, TableName));
                File.WriteAllText(_fileName, CopyIndexesColumns.ToJson(List));
            }
            catch (Exception)
            {
                throw;
            }
            finally { if (!(String.IsNullOrEmpty(_fileName))) { GC.ReRegisterForFinalize(_fileName); } }
        }

        /// <summary>
        /// The select script is a format string: {0} is the schema, {1} the table and {2} the index
        /// name, inserted as text with single quotes doubled.
        /// </summary>
        public List<CopyIndexesColumns> ToList(String TableSchema, String TableName, String IndexName)
        {
            List<CopyIndexesColumns> _result = null;
            DbController _dbController = null;

            try
            {
                // The finally block disposes the controller whether the query succeeds or throws.
                _dbController = new DbController(this._connectionString);
                // Because the script is a format string, any literal braces in it must be doubled,
                // and a placeholder above {2} makes String.Format throw. A null argument passes
                // through ?. as null and becomes empty text. A name such as O'Brien is inserted as
                // O''Brien.
                _result = _dbController.ToList<CopyIndexesColumns>(String.Format(this._selectScript, TableSchema?.Replace("'", "''"), TableName?.Replace("'", "''"), IndexName?.Replace("'", "''")));
            }
            catch (Exception)
            {
                throw;
            }
            finally { if (_dbController != null) { _dbController.Dispose(); } }

            return _result;
        }

        /// <summary>
        /// Converts the list to an array and serializes that, so the file holds a plain JSON array
        /// of objects.
        /// </summary>
        private static String ToJson(List<CopyIndexesColumns> List)
        {
            String _result = null;

            try
            {
                _result = CopyIndexesColumns.ToJson(List.ToArray());
            }
            catch (Exception)
            {

                throw;
            }
            return _result;
        }
        private static String ToJson(CopyIndexesColumns[] List)
        {
            String _result = null;

            try
            {
                _result = JsonConvert.SerializeObject(List);
            }
            catch (Exception)
            {

                throw;
            }
            return _result;
        }
        #endregion
    }
}
