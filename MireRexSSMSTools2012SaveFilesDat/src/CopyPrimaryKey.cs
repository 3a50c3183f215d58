/*
 * Keeps one row per primary key column of a table, read through a select script the caller
 * supplies. It saves these rows as one JSON file per schema and table and turns them into a
 * statement that creates the key. A static constructor collects the DbField attributes of the
 * properties into a shared list that IDbDefault exposes, and ToList formats the script and passes
 * it to DbController to fill the instances. In the saved file the key name, the ids and the
 * ordinal are kept, but the schema, table and column names are dropped because they are
 * JsonIgnore. GetCreatePrimaryKeyScript joins the column names of one table into a bracketed list
 * and puts that list into a template the caller provides.
 */
using MireRex.SSMSTools2012.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;

namespace MireRex.SSMSTools2012.SaveFiles.Data
{
    [JsonObject("CopyPrimaryKey")]
    public class CopyPrimaryKey : IDisposable, IDbDefault
    {
        #region Constructors
        /// <summary>
        /// Every instance shares this list, and the static constructor fills it once. Assigning
        /// through IDbDefault.SelectFields replaces it for all instances.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;

        /// <summary>
        /// Keeps each attribute whose runtime type is exactly DbFieldAttribute. That gives five
        /// entries: TableSchema, TableName, PrimaryKeyName, ColumnName and OrdinalPosition. The id
        /// properties are marked IgnoreDbField.
        /// </summary>
        static CopyPrimaryKey()
        {
            List<PropertyInfo> _propertyInfo = null;
            try
            {
                if (SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                _propertyInfo = new List<PropertyInfo>();
                _propertyInfo.AddRange(typeof(CopyPrimaryKey).GetProperties());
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
        /// Schema "dbo" and table "Orders" give "dbo.Orders.PrimaryKey.json".
        /// </summary>
        private const string _defaultFileName = "{0}.{1}.PrimaryKey.json";
        public CopyPrimaryKey() { }
        /// <summary>
        /// Only instances built with this constructor have the script and connection string that
        /// ToList needs. The parameterless constructor is the one JsonConvert can use.
        /// </summary>
        public CopyPrimaryKey(string ConnectionString, string SelectScript) 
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
        /// The ids start at -1 and keep that value until they are set. In JSON they appear as
        /// "sid", "tid" and "cid".
        /// </summary>
        private long _schemaID = -1;
        private String _tableSchema = null;
        private long _tableID = -1;
        private String _tableName = null;
        private String _primaryKeyName = null;
        private long _columnID = -1;
        private String _columnName = null;
        private long _ordinalPosition = -1;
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
        /// This is an explicit implementation, so it is not public and the static constructor's
        /// property scan skips it.
        /// </summary>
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
            get { return this._schemaID; }
            set { this._schemaID = value; }
        }
        /// <summary>
        /// This property is left out of the JSON. In a list read back by Load it is null, and so
        /// are TableName and ColumnName.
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
        /// <summary>
        /// Unlike the other names, the key name is both mapped to the database and kept in the
        /// file, under "pkn".
        /// </summary>
        [JsonProperty("pkn")]
        [DbField("PK_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public String PrimaryKeyName
        {
            get { return this._primaryKeyName; }
            set { this._primaryKeyName = value; }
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
        /// Mapped as SQL Int for the database and stored in the file as "op".
        /// </summary>
        [JsonProperty("op")]
        [DbField("ORDINAL_POSITION", DataType = SqlDbType.Int, IsNullable = false)]
        public long OrdinalPosition
        {
            get { return this._ordinalPosition; }
            set { this._ordinalPosition = value; }
        }
        #endregion
        #region Methods
        public void Dispose()
        {
            // The flag makes every call after the first do nothing.
            if (!(this.IsDisposed))
            {
                GC.ReRegisterForFinalize(this._schemaID);
                if (this._tableSchema != null) { GC.ReRegisterForFinalize(this._tableSchema); }
                GC.ReRegisterForFinalize(this._tableID);
                if (this._tableName != null) { GC.ReRegisterForFinalize(this._tableName); }
                if (this._primaryKeyName != null) { GC.ReRegisterForFinalize(this._primaryKeyName); }
                GC.ReRegisterForFinalize(this._columnID);
                if (this._columnName != null) { GC.ReRegisterForFinalize(this._columnName); }
                GC.ReRegisterForFinalize(this._ordinalPosition);

                if (this._selectScript != null) { GC.ReRegisterForFinalize(this._selectScript); }
                if (this._connectionString != null) { GC.ReRegisterForFinalize(this._connectionString); }

                GC.ReRegisterForFinalize(this);
                this.IsDisposed = true;
            }
        }

        /// <summary>
        /// Returns null when the folder does not exist, and an empty list when only the file is
        /// missing. A null or empty path means Constants.TemporaryPath.
        /// </summary>
        public static List<CopyPrimaryKey> Load(String DestinationPath, String TableSchema, String TableName)
        {
            List<CopyPrimaryKey> _result = null;
            String _json = null;

            try
            {
                if (String.IsNullOrEmpty(DestinationPath)) { DestinationPath = Constants.TemporaryPath; }
                if (Directory.Exists(DestinationPath))
                {
                    // _json first holds the file path, and the file text then overwrites it.
                    _json = Path.Combine(DestinationPath, String.Format(_defaultFileName, TableSchema, TableName));
                    if (File.Exists(_json))
                    {
                        _json = File.ReadAllText(_json);
                        _result = JsonConvert.DeserializeObject<List<CopyPrimaryKey>>(_json);
                    }
                    else
                    {
                        _result = new List<CopyPrimaryKey>();
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally { if (!(String.IsNullOrEmpty(_json))) { GC.ReRegisterForFinalize(_json); } }

            return _result;
        }

        /// <summary>
        /// The template takes {0} as the schema, {1} as the table, {2} as the key name and {3} as
        /// the column list. Schema, table and key name are inserted as given, and only the column
        /// names are escaped.
        /// </summary>
        public static String GetCreatePrimaryKeyScript(List<CopyPrimaryKey> PrimaryKeyColumns, String TableSchema, String TableName, string PrimaryKeyCreateScript)
        {
            String _primaryKeyName = null;
            StringBuilder _temporaryStringBuilder = null;
            String _result = null;

            try
            {
                _temporaryStringBuilder = new StringBuilder();
                // The == operator compares strings ordinally and case-sensitively. Matching rows
                // are used in list order, and OrdinalPosition is never read here.
                foreach (CopyPrimaryKey _primaryKeyColumn in PrimaryKeyColumns.FindAll(item => (item.TableSchema == TableSchema) && (item.TableName == TableName)))
                {
                    // The key name comes from the first matching row. When no row matches it stays
                    // null, so the template gets empty text at {2} and an empty list at {3}.
                    if (_primaryKeyName == null) { _primaryKeyName = _primaryKeyColumn.PrimaryKeyName; }
                    // A comma goes before every entry except the first. Each entry adds at least
                    // "[]", so after the first entry the builder is never empty.
                    if (_temporaryStringBuilder.ToString().Trim().Length > 0) { _temporaryStringBuilder.Append(","); }
                    // Closing brackets are doubled, so columns Id and Line]No become
                    // "[Id],[Line]]No]". A null column name gives "[]".
                    _temporaryStringBuilder.AppendFormat("[{0}]", (_primaryKeyColumn.ColumnName ?? String.Empty).Replace("]", "]]"));
                }
                _result = String.Format(PrimaryKeyCreateScript, TableSchema, TableName, _primaryKeyName, _temporaryStringBuilder.ToString());
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (_temporaryStringBuilder != null) { GC.ReRegisterForFinalize(_temporaryStringBuilder); }
                if (_primaryKeyName != null) { GC.ReRegisterForFinalize(_primaryKeyName); }
            }

            return _result;
        }

        /// <summary>
        /// Creates the folder when it is missing and overwrites any existing file with the same
        /// name. A null List throws from ToArray inside ToJson.
        /// </summary>
        public static void Save(List<CopyPrimaryKey> List, String DestinationPath, String TableSchema, String TableName)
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
                File.WriteAllText(_fileName, CopyPrimaryKey.ToJson(List));
            }
            catch (Exception ex)
            {
                throw;
            }
            finally { if (!(String.IsNullOrEmpty(_fileName))) { GC.ReRegisterForFinalize(_fileName); } }
        }

        /// <summary>
        /// The select script is a format string with {0} as the schema and {1} as the table,
        /// inserted as text with single quotes doubled.
        /// </summary>
        public List<CopyPrimaryKey> ToList(String TableSchema, String TableName)
        {
            List<CopyPrimaryKey> _result = null;
            DbController _dbController = null;

            try
            {
                // The finally block disposes the controller even when the query throws.
                _dbController = new DbController(this._connectionString);
                // Any literal braces in the script must be doubled, and a placeholder above {1}
                // makes String.Format throw. A null argument becomes empty text. O'Brien is
                // inserted as O''Brien.
                _result = _dbController.ToList<CopyPrimaryKey>(String.Format(this._selectScript, TableSchema?.Replace("'", "''"), TableName?.Replace("'", "''")));
            }
            catch (Exception)
            {
                throw;
            }
            finally { if (_dbController != null) { _dbController.Dispose(); } }

            return _result;
        }

        /// <summary>
        /// Converts the list to an array and serializes that, so the file holds a plain JSON array.
        /// </summary>
        private static String ToJson(List<CopyPrimaryKey> List)
        {
            String _result = null;

            try
            {
                _result = CopyPrimaryKey.ToJson(List.ToArray());
            }
            catch (Exception)
            {

                throw;
            }
            return _result;
        }
        private static String ToJson(CopyPrimaryKey[] List)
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
