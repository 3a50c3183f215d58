/*
 * Describes foreign keys of one table, read from a database query and persisted as one JSON file
 * per table. ToList fills the query template's {0} and {1} slots with the table's schema and name
 * and maps the rows into instances. SELECT_FIELDS, built once by reflection over DbFieldAttribute
 * markers, is what IDbDefault.SelectFields exposes. Load, Save and IsCopyFileExisting all derive
 * the same per-table file name from the schema and name. The string properties turn each key's
 * flags into SQL fragments and an INSERT into #tblTablesToCheck that names the referenced table.
 */
using MireRex.SSMSTools2016.Components;
using MireRex.SSMSTools2016.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;

namespace MireRex.SSMSTools2016.SaveFiles.Data
{
    [JsonObject("CopyForeignKeys")]
    public class CopyForeignKeys : IDisposable, IDbDefault
    {
        #region " Constants "

        /// <summary>
        /// Placeholder 0 is the schema and 1 is the table. For example, dbo and Orders give
        /// "dbo.Orders.CopyForeignKeys.json".
        /// </summary>
        private const string _defaultFileName = @"{0}.{1}.CopyForeignKeys.json";

        #endregion

        #region " Fields "

        private bool _isDisposed = false;
        private string _selectScript = null;
        private string _connectionString = null;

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
        /// IsSelected starts true and is not stored in JSON, so every key returned by Load or
        /// ToList begins selected.
        /// </summary>
        private bool _isSelected = true;

        #endregion

        #region " Static "

        /// <summary>
        /// A separate static list from the other classes' lists, shared by all CopyForeignKeys
        /// instances and replaceable through IDbDefault.SelectFields.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;

        /// <summary>
        /// Runs once per type. It collects every attribute whose exact type is DbFieldAttribute
        /// from the public properties and tags each one with its property name. That yields nine
        /// entries, from ForeignKeyID through IsUpdateCascade, skipping the properties marked
        /// IgnoreDbField.
        /// </summary>
        static CopyForeignKeys()
        {
            List<PropertyInfo> tmpProperties = null;

            try
            {
                if (SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                tmpProperties = new List<PropertyInfo>();
                tmpProperties.AddRange(typeof(CopyForeignKeys).GetProperties());

                if (tmpProperties.Count > 0)
                {
                    foreach (PropertyInfo pi in tmpProperties)
                    {
                        Object[] attributes = pi.GetCustomAttributes(true);
                        if (attributes != null)
                        {
                            foreach (Object pa in attributes)
                            {
                                if (pa.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)pa);
                                    SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = pi.Name;
                                }
                            }
                        }

                        GC.ReRegisterForFinalize(tmpProperties);
                    }
                }

                GC.ReRegisterForFinalize(tmpProperties);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// A null or empty path falls back to Constants.TemporaryPath. If the directory is missing
        /// the method returns null, if the table's file is missing it returns an empty list, and
        /// otherwise it returns the deserialized keys.
        /// </summary>
        public static List<CopyForeignKeys> Load(string DestinationPath, string TableSchema, string TableName)
        {
            List<CopyForeignKeys> lRet = null;
            string jsonString = null;
            try
            {
                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (Directory.Exists(DestinationPath))
                {
                    // The schema and name go into the file name as they are, with no escaping; a
                    // null schema gives a name that starts with a dot.
                    jsonString = Path.Combine(DestinationPath, String.Format(_defaultFileName, TableSchema, TableName));
                    if (File.Exists(jsonString))
                    {
                        jsonString = File.ReadAllText(jsonString);

                        lRet = JsonConvert.DeserializeObject<List<CopyForeignKeys>>(jsonString);
                    }
                    else
                    {
                        lRet = new List<CopyForeignKeys>();
                    }
                }
            }
            catch (Exception E)
            {
                throw E;
            }
            finally
            {
                if (!String.IsNullOrEmpty(jsonString))
                    GC.ReRegisterForFinalize(jsonString);
            }

            return lRet;
        }

        /// <summary>
        /// Writes the list to the table's own file, creating the directory if needed and replacing
        /// any earlier file for the same schema and table.
        /// </summary>
        public static void Save(List<CopyForeignKeys> List, string DestinationPath, string TableSchema, string TableName)
        {
            string filePath = null;
            try
            {
                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (!Directory.Exists(DestinationPath))
                {
                    Directory.CreateDirectory(DestinationPath);
                }

                filePath = Path.Combine(DestinationPath, String.Format(_defaultFileName, TableSchema, TableName));

                File.WriteAllText(filePath, ToJson(List));
            }
            catch (Exception E)
            {
                throw E;
            }
            finally
            {
                if (!String.IsNullOrEmpty(filePath))
                    GC.ReRegisterForFinalize(filePath);
            }
        }

        #endregion

        #region " .Ctor "

        public CopyForeignKeys()
        {
        }

        public CopyForeignKeys(string ConnectionString, string SelectScript)
        {
            _connectionString = ConnectionString;
            _selectScript = SelectScript;
        }

        #endregion

        #region " Methods "

        /// <summary>
        /// The stored script must contain {0} and {1}, and any other braces in it must be doubled
        /// for String.Format. Single quotes in the arguments are doubled so they fit inside SQL
        /// string literals.
        /// </summary>
        public List<CopyForeignKeys> ToList(string TableSchema, string TableName)
        {
            List<CopyForeignKeys> lRet = null;
            DbController ctrlDB = null;

            try
            {
                ctrlDB = new DbController(_connectionString);

                // For example, schema dbo and table O'Brien are substituted as dbo and O''Brien. A
                // null argument stays null and String.Format renders it as empty text.
                lRet = ctrlDB.ToList<CopyForeignKeys>(String.Format(_selectScript, TableSchema?.Replace("'", "''"), TableName?.Replace("'", "''")));
            }
            catch (Exception E)
            {
                throw E;
            }
            finally
            {
                if (ctrlDB != null)
                {
                    ctrlDB.Dispose();
                }
            }

            return lRet;
        }

        /// <summary>
        /// Unlike Load, this method does not fall back to Constants.TemporaryPath: a null or empty
        /// path fails Directory.Exists and returns false. Any exception also yields false instead
        /// of propagating.
        /// </summary>
        internal static Boolean IsCopyFileExisting(string DestinationPath, string TableSchema, string TableName)
        {
            Boolean bRet = false;
            string jsonString = null;
            try
            {
                if (Directory.Exists(DestinationPath))
                {
                    jsonString = Path.Combine(DestinationPath, String.Format(_defaultFileName, TableSchema, TableName));

                    bRet = File.Exists(jsonString);
                }
            }
            catch (Exception)
            {
                bRet = false;
            }
            finally
            {
                if (!String.IsNullOrEmpty(jsonString))
                    GC.ReRegisterForFinalize(jsonString);
            }

            return bRet;
        }

        private static string ToJson(List<CopyForeignKeys> List)
        {
            string sRet = null;
            try
            {
                sRet = ToJson(List.ToArray());
            }
            catch (Exception E)
            {
                throw E;
            }

            return sRet;
        }

        private static string ToJson(CopyForeignKeys[] List)
        {
            string sRet = null;
            try
            {
                sRet = JsonConvert.SerializeObject(List);
            }
            catch (Exception E)
            {
                throw E;
            }

            return sRet;
        }

        #endregion

        #region " Properties "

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
            get
            {
                return SELECT_FIELDS;
            }
            set
            {
                SELECT_FIELDS = value;
            }
        }

        /// <summary>
        /// ForeignKeyID is both read from the query and saved under "fkid".
        /// </summary>
        [JsonProperty("fkid")]
        [DbField("FOREIGN_KEY_ID", DataType = SqlDbType.Int, IsNullable = false)]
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
        /// TableSchema and TableName come only from the query; they are JsonIgnore, so after Load
        /// they are null. The caller supplies them separately through the file name.
        /// </summary>
        [JsonIgnore]
        [DbField("TABLE_SCHEMA", DataType = SqlDbType.VarChar, IsNullable = false)]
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
        [DbField("TABLE_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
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
        
        [JsonProperty("rts")]
        [DbField("REFERENTIED_TABLE_SCHEMA", DataType = SqlDbType.VarChar, IsNullable = false)]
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
        [DbField("REFERENTIED_TABLE_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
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
        [DbField("FOREIGN_KEY_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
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
        /// The setter is private; Json.NET still assigns it on load because the property carries
        /// JsonProperty. IsDeleteCascade and IsUpdateCascade follow the same pattern.
        /// </summary>
        [JsonProperty("isnc")]
        [DbField("IS_NO_CHECK", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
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
        /// Gives "NO" when the key is marked NOCHECK and "YES" otherwise. It has neither JsonIgnore
        /// nor JsonProperty, so Json.NET writes it to the file, and the empty setter discards it on
        /// load.
        /// </summary>
        public string CheckNocheck
        {
            get
            {
                return (IsNoCheck ? "NO" : "YES");
            }
            set
            {
            }
        }

        [JsonProperty("isdc")]
        [DbField("IS_DELETE_CASCADE", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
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
        /// Gives "CASCADE" or "NO ACTION" from IsDeleteCascade. Like CheckNocheck, it is serialized
        /// and its setter ignores assigned values; OnUpdateAction below does the same for
        /// IsUpdateCascade.
        /// </summary>
        public string OnDeleteAction
        {
            get
            {
                return (IsDeleteCascade ? "CASCADE" : "NO ACTION");
            }
            set
            {
            }
        }

        [JsonProperty("isuc")]
        [DbField("IS_UPDATE_CASCADE", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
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
        public string OnUpdateAction
        {
            get
            {
                return (IsUpdateCascade ? "CASCADE" : "NO ACTION");
            }
            set
            {
            }
        }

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
        /// Builds one INSERT row naming the referenced table, with null parts treated as empty and
        /// quotes doubled. For example, dbo and O'Reilly give VALUES ('dbo', 'O''Reilly'). The
        /// trailing CRLF lets several keys' rows be concatenated into one batch.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        public string CheckReferentiedTableScript
        {
            get
            {
                string sRet = null;
                try
                {
                    sRet = String.Format("INSERT INTO #tblTablesToCheck (TABLE_SCHEMA, TABLE_NAME) VALUES ('{0}', '{1}');\r\n", 
                                            (ReferentiedTableSchema ?? String.Empty).Replace("'", "''"),
                                            (ReferentiedTableName ?? String.Empty).Replace("'", "''"));
                }
                catch (Exception E)
                {
                    throw E;
                }

                return sRet;
            }
            set
            {
            }
        }

        /// <summary>
        /// Returns " WITH NOCHECK " padded with spaces so it can be placed between other clauses
        /// without extra separators, or an empty string so the clause drops out when the flag is
        /// false.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        public string NoCheckScript
        {
            get
            {
                string sRet = null;
                try
                {
                    if (IsNoCheck)
                    {
                        sRet = " WITH NOCHECK ";
                    }
                    else
                    {
                        sRet = String.Empty; ;
                    }
                }
                catch (Exception E)
                {
                    throw E;
                }

                return sRet;
            }
            set
            {
            }
        }

        /// <summary>
        /// Returns " ON DELETE CASCADE " or an empty string, using the same padding rule as
        /// NoCheckScript; UpdateCascadeScript below does the same for updates.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        public string DeleteCascadeScript
        {
            get
            {
                string sRet = null;
                try
                {
                    if (IsDeleteCascade)
                    {
                        sRet = " ON DELETE CASCADE ";
                    }
                    else
                    {
                        sRet = String.Empty; ;
                    }
                }
                catch (Exception E)
                {
                    throw E;
                }

                return sRet;
            }
            set
            {
            }
        }

        [JsonIgnore]
        [IgnoreDbField]
        public string UpdateCascadeScript
        {
            get
            {
                string sRet = null;
                try
                {
                    if (IsUpdateCascade)
                    {
                        sRet = " ON UPDATE CASCADE ";
                    }
                    else
                    {
                        sRet = String.Empty; ;
                    }
                }
                catch (Exception E)
                {
                    throw E;
                }

                return sRet;
            }
            set
            {
            }
        }
        #endregion

        #region " IDisposable Support "

        /// <summary>
        /// Runs its body once; after IsDisposed is set, further calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                GC.ReRegisterForFinalize(_foreignKeyID);

                GC.ReRegisterForFinalize(_schemaID);
                if (_tableSchema != null)
                    GC.ReRegisterForFinalize(_tableSchema);
                GC.ReRegisterForFinalize(_tableID);
                if (_tableName != null)
                    GC.ReRegisterForFinalize(_tableName);

                GC.ReRegisterForFinalize(_referentiedSchemaID);
                if (_referentiedTableSchema != null)
                    GC.ReRegisterForFinalize(_referentiedTableSchema);
                GC.ReRegisterForFinalize(_referentiedTableID);
                if (_referentiedTableName != null)
                    GC.ReRegisterForFinalize(_referentiedTableName);

                if (_foreignKeyName != null)
                    GC.ReRegisterForFinalize(_foreignKeyName);

                if (_selectScript != null)
                    GC.ReRegisterForFinalize(_selectScript);
                if (_connectionString != null)
                    GC.ReRegisterForFinalize(_connectionString);

                GC.ReRegisterForFinalize(_isNoCheck);
                GC.ReRegisterForFinalize(_isDeleteCascade);
                GC.ReRegisterForFinalize(_isUpdateCascade);

                GC.ReRegisterForFinalize(_isSelected);

                GC.ReRegisterForFinalize(this);

                IsDisposed = true;
            }
        }
        #endregion
    }
}
