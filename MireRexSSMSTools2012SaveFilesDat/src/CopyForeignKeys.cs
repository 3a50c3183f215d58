/*
 * Describes one foreign key of a table: the owning schema and table, the table it points to, the
 * key's name, and its NOCHECK and cascade options. It is loaded from a database and kept in a JSON
 * file per table. As in the other copy classes, a static constructor gathers the DbFieldAttribute
 * entries of the public properties into SELECT_FIELDS, which is exposed through
 * IDbDefault.SelectFields. ToList fills a select script template with the escaped schema and table
 * name and runs it through DbController. Load, Save and IsCopyFileExisting all build the file name
 * from the same schema-and-table template, so a list saved for one table is read back only with
 * that same pair.
 */
using MireRex.SSMSTools2012.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace MireRex.SSMSTools2012.SaveFiles.Data
{
    /// <summary>
    /// CopyForeignKeys : FK setup file.
    /// </summary>
    [JsonObject("CopyForeignKeys")]
    public class CopyForeignKeys : IDisposable, IDbDefault
    {
        /// <summary>
        /// Collects nine entries: ForeignKeyID, TableSchema, TableName, ReferentiedTableSchema,
        /// ReferentiedTableName, ForeignKeyName and the three flag properties. The display and
        /// script properties carry no DbFieldAttribute, so they never enter the list. The order
        /// follows whatever order reflection returns.
        /// </summary>
        static CopyForeignKeys()
        {
            SELECT_FIELDS = null;
            List<PropertyInfo> vProperties = null;
            try
            {
                if (SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                vProperties = new List<PropertyInfo>();
                vProperties.AddRange(typeof(CopyForeignKeys).GetProperties());
                if (vProperties.Count > 0)
                {
                    foreach (PropertyInfo vPropertyInfo in vProperties)
                    {
                        var vCustomAttributes = vPropertyInfo.GetCustomAttributes(true);
                        if (vCustomAttributes != null)
                        {
                            foreach (object oCustomAttribute in vCustomAttributes)
                            {
                                if (oCustomAttribute.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)oCustomAttribute);

                                    // Each entry records which property it decorates right after
                                    // it is appended, so the last item is always the one just
                                    // added.
                                    SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = vPropertyInfo.Name;

                                }
                            }
                        }
                        GC.ReRegisterForFinalize(vProperties);
                    }
                }
                GC.ReRegisterForFinalize(vProperties);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// One list for this class, shared by all its instances and separate from the list of the
        /// other copy classes.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS;

        #region Variables

        private bool _isDisposed = false;
        private string _selectScript = null;
        private string _connectionString = null;

        /// <summary>
        /// A format template: {0} is the table schema and {1} the table name. Example: dbo and
        /// Orders give dbo.Orders.CopyForeignKeys.json.
        /// </summary>
        private const string _defaultFileName = "{0}.{1}.CopyForeignKeys.json";

        /// <summary>
        /// IDs default to -1 until they are set by a caller, by the database read or by Load.
        /// </summary>
        private long _foreignKeyID = -1;

        private long _schemaID = -1;
        private string _tableSchema = null;

        private long _tableID = -1;
        private string _tableName = null;

        private long _referentiedSchemaID = -1;
        private string _referentiedTableSchema = null;

        private long _referentiedTableID = -1;
        private string _referentiedTableName = null;

        private string _foreignKeyName = null;

        private bool _isNoCheck = false;
        private bool _isDeleteCascade = false;
        private bool _isUpdateCascade = false;

        /// <summary>
        /// New rows start selected in the grid.
        /// </summary>
        private bool _isSelected = true;

        #endregion

        public CopyForeignKeys()
        {

        }

        /// <summary>
        /// SelectScript is a format string; ToList puts the escaped schema into {0} and the escaped
        /// table name into {1}.
        /// </summary>
        public CopyForeignKeys(string ConnectionString, string SelectScript)
        {
            _connectionString = ConnectionString;
            _selectScript = SelectScript;
        }

        #region Declarations

        [JsonIgnore]
        #region Properties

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

        #endregion

        #endregion


        #region IDbDefault

        [JsonIgnore]
        [IgnoreDbField]
        List<DbFieldAttribute> IDbDefault.SelectFields
        {
            get
            {
                return SELECT_FIELDS;
            }
            set
            {
                SELECT_FIELDS = value;
            }
        }

        #endregion
        #region Properties

        /// <summary>
        /// Kept in the JSON file as "fkid" and also mapped to a column declared Int, although the
        /// property is a long.
        /// </summary>
        [JsonProperty("fkid")]
        [DbField("FOREIGN_KEY_ID", DataType = System.Data.SqlDbType.Int, IsNullable = false)]
        public long ForeignKeyID
        {
            get
            {
                return _foreignKeyID;
            }
            set
            {
                _foreignKeyID = value;
            }
        }

        [JsonProperty("sid")]
        [IgnoreDbField]
        public long SchemaID
        {
            get
            {
                return _schemaID;
            }
            set
            {
                _schemaID = value;
            }
        }
        /// <summary>
        /// TableSchema and TableName are not written to JSON, because the file is already named
        /// after them. After Load they stay null.
        /// </summary>
        [JsonIgnore]
        [DbField("TABLE_SCHEMA", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
        public string TableSchema
        {
            get
            {
                return _tableSchema;
            }
            set
            {
                _tableSchema = value;
            }
        }

        [JsonProperty("tid")]
        [IgnoreDbField]
        public long TableID
        {
            get
            {
                return _tableID;
            }
            set
            {
                _tableID = value;
            }
        }
        [JsonIgnore]
        [DbField("TABLE_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
        public string TableName
        {
            get
            {
                return _tableName;
            }
            set
            {
                _tableName = value;
            }
        }

        [JsonProperty("rsid")]
        [IgnoreDbField]
        public long ReferentiedSchemaID
        {
            get
            {
                return _referentiedSchemaID;
            }
            set
            {
                _referentiedSchemaID = value;
            }
        }
        /// <summary>
        /// Unlike the owning table's schema and name, the referenced table's schema and name are
        /// kept in the JSON file.
        /// </summary>
        [JsonProperty("rts")]
        [DbField("REFERENTIED_TABLE_SCHEMA", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
        public string ReferentiedTableSchema
        {
            get
            {
                return _referentiedTableSchema;
            }
            set
            {
                _referentiedTableSchema = value;
            }
        }

        [JsonProperty("rtid")]
        [IgnoreDbField]
        public long ReferentiedTableID
        {
            get
            {
                return _referentiedTableID;
            }
            set
            {
                _referentiedTableID = value;
            }
        }
        [JsonProperty("rtn")]
        [DbField("REFERENTIED_TABLE_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
        public string ReferentiedTableName
        {
            get
            {
                return _referentiedTableName;
            }
            set
            {
                _referentiedTableName = value;
            }
        }

        [JsonProperty("fkn")]
        [DbField("FOREIGN_KEY_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
        public string ForeignKeyName
        {
            get
            {
                return _foreignKeyName;
            }
            set
            {
                _foreignKeyName = value;
            }
        }

        /// <summary>
        /// The JsonProperty attribute lets Json.NET use the private setter, so the flag survives
        /// Load, while other code cannot change it.
        /// </summary>
        [JsonProperty("isnc")]
        [DbField("IS_NO_CHECK", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsNoCheck
        {
            get
            {
                return _isNoCheck;
            }

            private set
            {
                _isNoCheck = value;
            }
        }

        /// <summary>
        /// Returns "NO" when the key is NOCHECK and "YES" otherwise, and the empty setter drops any
        /// assignment. This property and the two action properties below have no JsonIgnore, so
        /// they are written to the JSON file under their own names and discarded when read back.
        /// </summary>
        public string CheckNocheck
        {
            get
            {
                return IsNoCheck ? "NO" : "YES";
            }
            set { }
        }

        [JsonProperty("isdc")]
        [DbField("IS_DELETE_CASCADE", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsDeleteCascade
        {
            get
            {
                return _isDeleteCascade;
            }
            private set
            {
                _isDeleteCascade = value;
            }
        }
        /// <summary>
        /// Returns "CASCADE" when IsDeleteCascade is true and "NO ACTION" otherwise.
        /// </summary>
        public string OnDeleteAction
        {
            get
            {
                return IsDeleteCascade ? "CASCADE" : "NO ACTION";
            }
            set { }
        }

        [JsonProperty("isuc")]
        [DbField("IS_UPDATE_CASCADE", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsUpdateCascade
        {
            get
            {
                return _isUpdateCascade;
            }
            private set
            {
                _isUpdateCascade = value;
            }
        }
        /// <summary>
        /// Returns "CASCADE" when IsUpdateCascade is true and "NO ACTION" otherwise.
        /// </summary>
        public string OnUpdateAction
        {
            get
            {
                return IsUpdateCascade ? "CASCADE" : "NO ACTION";
            }
            set { }

        }

        /// <summary>
        /// Property to select/unselect rows in GridView.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
            }
        }

        /// <summary>
        /// Builds one INSERT into the #tblTablesToCheck temp table, ending with CRLF. Example:
        /// schema dbo and table Sales'Old give VALUES ('dbo', 'Sales''Old'), with the quote doubled
        /// so the name stays inside its literal.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        public string CheckReferentiedTableScript
        {
            get
            {
                string vResult = null;
                try
                {
                    vResult = string.Format("INSERT INTO #tblTablesToCheck (TABLE_SCHEMA, TABLE_NAME) VALUES ('{0}', '{1}');\r\n",
                        EscapeSqlLiteral(ReferentiedTableSchema), EscapeSqlLiteral(ReferentiedTableName));
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return vResult;
            }
            set { }
        }
        /// <summary>
        /// Returns " WITH NOCHECK ", padded with spaces on both sides, or an empty string, so it
        /// can be concatenated into a statement whichever way the flag is set.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        public string NoCheckScript
        {
            get
            {
                string vResult = null;
                try
                {
                    if (IsNoCheck)
                    {
                        vResult = " WITH NOCHECK ";
                    }
                    else
                    {
                        vResult = "";
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return vResult;
            }
            set { }
        }
        /// <summary>
        /// Returns " ON DELETE CASCADE ", padded with spaces, or an empty string when the flag is
        /// false.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        public string DeleteCascadeScript
        {
            get
            {
                string vResult = null;
                try
                {
                    if (IsDeleteCascade)
                    {
                        vResult = " ON DELETE CASCADE ";
                    }
                    else
                    {
                        vResult = "";
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return vResult;
            }
            set { }
        }
        /// <summary>
        /// Returns " ON UPDATE CASCADE ", padded with spaces, or an empty string when the flag is
        /// false.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        public string UpdateCascadeScript
        {
            get
            {
                string vResult = null;
                try
                {
                    if (IsUpdateCascade)
                    {
                        vResult = " ON UPDATE CASCADE ";
                    }
                    else
                    {
                        vResult = "";
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return vResult;
            }
            set { }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Release the objects and free memory.
        /// </summary>
        public void Dispose()
        {
            // The body runs only once: IsDisposed is set last, so later calls return at once.
            if (IsDisposed == false)
            {
                GC.ReRegisterForFinalize(_foreignKeyID);
                GC.ReRegisterForFinalize(_schemaID);

                if (_tableSchema != null)
                {
                    GC.ReRegisterForFinalize(_tableSchema);
                }

                GC.ReRegisterForFinalize(_tableID);
                if (_tableName != null)
                {
                    GC.ReRegisterForFinalize(_tableName);
                }

                GC.ReRegisterForFinalize(_referentiedSchemaID);
                if (_referentiedTableSchema != null)
                {
                    GC.ReRegisterForFinalize(_referentiedTableSchema);
                }

                GC.ReRegisterForFinalize(_referentiedTableID);

                if (_referentiedTableName != null)
                {
                    GC.ReRegisterForFinalize(_referentiedTableName);
                }

                if (_foreignKeyName != null)
                {
                    GC.ReRegisterForFinalize(_foreignKeyName);
                }

                if (_selectScript != null)
                {
                    GC.ReRegisterForFinalize(_selectScript);
                }

                if (_connectionString != null)
                {
                    GC.ReRegisterForFinalize(_connectionString);
                }

                GC.ReRegisterForFinalize(_isNoCheck);

                GC.ReRegisterForFinalize(_isDeleteCascade);

                GC.ReRegisterForFinalize(_isUpdateCascade);

                GC.ReRegisterForFinalize(_isSelected);

                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Follows the same result rules as the other Load methods: null for a missing folder and
        /// an empty list for a missing file. Example: Load(null, "dbo", "Orders") reads
        /// dbo.Orders.CopyForeignKeys.json under Constants.TemporaryPath.
        /// </summary>
        public static List<CopyForeignKeys> Load(string DestinationPath, string TableSchema, string TableName)
        {
            List<CopyForeignKeys> vResult = null;
            string vFileName = null;
            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (Directory.Exists(DestinationPath))
                {
                    vFileName = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
                    if (File.Exists(vFileName))
                    {
                        // From here on, vFileName holds the file's text, not its path.
                        vFileName = File.ReadAllText(vFileName);
                        vResult = JsonConvert.DeserializeObject<List<CopyForeignKeys>>(vFileName);
                    }
                    else
                    {
                        vResult = new List<CopyForeignKeys>();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(vFileName))
                {
                    GC.ReRegisterForFinalize(vFileName);
                }
            }

            return vResult;
        }

        /// <summary>
        /// Overwrites the file for the given schema and table. TableSchema and TableName come from
        /// the parameters, not from the list items.
        /// </summary>
        public static void Save(List<CopyForeignKeys> List, string DestinationPath, string TableSchema, string TableName)
        {
            string vDummy = null;
            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }
                if (!Directory.Exists(DestinationPath))
                {
                    Directory.CreateDirectory(DestinationPath);
                }

                vDummy = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));

                File.WriteAllText(vDummy, ToJson(List));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(vDummy))
                {
                    GC.ReRegisterForFinalize(vDummy);
                }
            }
        }

        /// <summary>
        /// Method to load object list from database.
        /// </summary>
        /// <returns>List<CopyForeignKeys></returns>
        public List<CopyForeignKeys> ToList(string TableSchema, string TableName)
        {
            List<CopyForeignKeys> vResult = null;
            DbController vConn = null;
            try
            {
                vConn = new DbController(_connectionString);
                // Example: schema Sales'Old becomes Sales''Old before it is placed in {0}. Any
                // other braces in the script must be doubled, or string.Format throws
                // FormatException.
                vResult = vConn.ToList<CopyForeignKeys>(string.Format(_selectScript, EscapeSqlLiteral(TableSchema), EscapeSqlLiteral(TableName)));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (vConn != null)
                {
                    vConn.Dispose();
                }
            }
            return vResult;
        }

        /// <summary>
        /// Unlike Load and Save, this does not replace an empty or null path with
        /// Constants.TemporaryPath; Directory.Exists then returns false, and so does this method.
        /// Any exception also yields false.
        /// </summary>
        internal static bool IsCopyFileExisting(string DestinationPath, string TableSchema, string TableName)
        {
            bool vResult = false;
            string vDummy = null;
            try
            {
                if (Directory.Exists(DestinationPath))
                {
                    vDummy = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
                    vResult = File.Exists(vDummy);
                }
            }
            catch (Exception)
            {
                vResult = false;
            }
            finally
            {
                if (!string.IsNullOrEmpty(vDummy))
                {
                    GC.ReRegisterForFinalize(vDummy);
                }
            }
            return vResult;
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a SQL string literal.
        /// </summary>
        private static string EscapeSqlLiteral(string Value)
        {
            // Example: Sales'Old becomes Sales''Old, and null stays null.
            return Value == null ? null : Value.Replace("'", "''");
        }

        /// <summary>
        /// Parse List of CopyForeignKeys
        /// </summary>
        /// <param name="List">List of CopyForeignKeys.</param>
        /// <returns>Object in JSON format : string</returns>
        private static string ToJson(List<CopyForeignKeys> List)
        {
            string vResult = null;
            try
            {
                // A null list throws NullReferenceException here, and it is rethrown to Save.
                vResult = ToJson(List.ToArray());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return vResult;
        }

        /// <summary>
        ///  Parse Array of CopyForeignKeys
        /// </summary>
        /// <param name="List">Array of CopyForeignKeys.</param>
        /// <returns>Object in JSON format : string</returns>
        private static string ToJson(CopyForeignKeys[] List)
        {
            string vResult = null;
            try
            {
                // Produces a JSON array whose elements use the short names such as "fkid" and
                // "rtn", plus the three text properties under their own names.
                vResult = JsonConvert.SerializeObject(List);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return vResult;
        }
        #endregion
    }
}
