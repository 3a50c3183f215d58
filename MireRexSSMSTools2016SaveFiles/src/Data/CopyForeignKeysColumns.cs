/*
 * Describes one column of a foreign key together with the schema, table and column it references,
 * and moves lists of these between a SQL query, JSON files on disk and generated script text. The
 * static constructor gathers the DbField attributes of the properties into SELECT_FIELDS, which
 * other code reaches through IDbDefault.SelectFields. An instance built with a connection string
 * and a select script runs that query in ToList. Load and Save read and write one file per source
 * schema and table, named from the same pattern, so they only find each other's file when given
 * the same pair.
 */
using MireRex.SSMSTools2016.DataAccess;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;


namespace MireRex.SSMSTools2016.SaveFiles.Data
{
    /// <summary>
    /// Only members marked JsonProperty are written, under short keys. The source schema, table and
    /// column names are left out, so after Load they are null and the file name alone records the
    /// source schema and table.
    /// </summary>
    [JsonObject("CopyForeignKeysColumns")]
    public class CopyForeignKeysColumns : IDisposable, IDbDefault
    {
        #region  ATTRIBUTES

        /// <summary>
        /// The static constructor fills this with one DbFieldAttribute per DbField-marked property,
        /// each tagged with its property name. It is public and can also be replaced through
        /// IDbDefault.SelectFields, so a replacement affects every instance.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;

        #endregion


        #region  GLOBAL VARIABLES

        [JsonIgnore]
        [IgnoreDbField]
        public bool IsDisposed { get; private set; } = false;


        /// <summary>
        /// Format pattern shared by Load and Save: {0} is the schema and {1} the table, so dbo and
        /// Orders give dbo.Orders.CopyForeignKeysColumns.json.
        /// </summary>
        private const string _defaultFileName = "{0}.{1}.CopyForeignKeysColumns.json";


        /// <summary>
        /// Set only by the two-argument constructor. ToList relies on both, and the parameterless
        /// constructor leaves them null.
        /// </summary>
        private string _selectScript = null;
        private string _connectionString = null;

        /// <summary>
        /// The numeric IDs are not read from the query (IgnoreDbField) and start at -1. Whatever
        /// value they hold is written to the JSON file and restored from it.
        /// </summary>
        [JsonProperty("sid")]
        [IgnoreDbField]
        public long SchemaID { get; set; } = -1;

        [JsonIgnore]
        [IgnoreDbField]
        List<DbFieldAttribute> IDbDefault.SelectFields { get { return SELECT_FIELDS; } set { SELECT_FIELDS = value; } }


        [JsonIgnore]
        [DbField("TABLE_SCHEMA", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string TableSchema { get; set; } = null;

        [JsonProperty("tid")]
        [IgnoreDbField]
        public long TableID { get; set; } = -1;

        [JsonIgnore]
        [DbField("TABLE_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string TableName { get; set; } = null;


        [JsonProperty("cid")]
        [IgnoreDbField]
        public long ColumnID { get; set; } = -1;

        [JsonIgnore]
        [DbField("COLUMN_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string ColumnName { get; set; } = null;


        [JsonProperty("rsid")]
        [IgnoreDbField]
        public long ReferentiedSchemaID { get; set; } = -1;

        /// <summary>
        /// The referenced side is both filled from the query and kept in the JSON, unlike the
        /// source schema, table and column names.
        /// </summary>
        [JsonProperty("rts")]
        [DbField("REFERENTIED_TABLE_SCHEMA", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string ReferentiedTableSchema { get; set; } = null;


        [JsonProperty("rtid")]
        [IgnoreDbField]
        public long ReferentiedTableID { get; set; } = -1L;

        [JsonProperty("rtn")]
        [DbField("REFERENTIED_TABLE_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string ReferentiedTableName { get; set; } = null;


        [JsonProperty("rcid")]
        [IgnoreDbField]
        public long ReferentiedColumnID { get; set; } = -1;

        [JsonProperty("rcn")]
        [DbField("REFERENTIED_COLUMN_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string ReferentiedColumnName { get; set; } = null;

        
        [JsonProperty("fkid")]
        [IgnoreDbField]
        public long ForeignKeyID { get; set; } = -1;

        [JsonProperty("fkn")]
        [DbField("FOREIGN_KEY_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string ForeignKeyName { get; set; } = null;


        private long _ordinalPosition = -1;



        /// <summary>
        /// Builds one INSERT row for the temporary table #tblColumnToCheck from the referenced
        /// schema, table and column, doubling single quotes. For example, dbo, Order'Lines and Id
        /// give VALUES('dbo', 'Order''Lines', 'Id'); followed by CRLF, so rows from several objects
        /// can be appended one after another. A null name becomes an empty literal ''.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        public string CheckReferentiedTableScript
        {
            get
            {
                string l_Script = null;

                try
                {
                    l_Script = string.Format("INSERT INTO #tblColumnToCheck (TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME) VALUES('{0}', '{1}', '{2}');\r\n",
                                ReferentiedTableSchema?.Replace("'", "''"), ReferentiedTableName?.Replace("'", "''"), ReferentiedColumnName?.Replace("'", "''"));
                }
                catch (Exception ex)
                {
                    throw ex;
                }


                return l_Script;
            }
            // Assignments are discarded; the getter always rebuilds the text from the referenced
            // names.
            set
            {

            }
        }

        #endregion


        #region  CONSTRUCTORS

        /// <summary>
        /// Runs once, before the type is first used. It scans every public property and keeps only
        /// attributes whose exact type is DbFieldAttribute, so a subclass of it would be skipped.
        /// PropertyName is set right after each Add, so every entry records which property it came
        /// from.
        /// </summary>
        static CopyForeignKeysColumns()
        {
            List<PropertyInfo> l_PropertyInfo = null;

            try
            {
                if(SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                l_PropertyInfo = new List<PropertyInfo>();
                l_PropertyInfo.AddRange(typeof(CopyForeignKeysColumns).GetProperties());

                if (l_PropertyInfo.Count > 0)
                {
                    foreach (PropertyInfo l_ProInfo in l_PropertyInfo)
                    {
                        object[] l_CustomAttributes = l_ProInfo.GetCustomAttributes(true);

                        if (l_CustomAttributes != null)
                        {
                            foreach (object l_Attr in l_CustomAttributes)
                            {
                                if (l_Attr.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)l_Attr);
                                    SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = l_ProInfo.Name;
                                }
                            }
                        }

                        GC.ReRegisterForFinalize(l_PropertyInfo);
                    }
                }

                GC.ReRegisterForFinalize(l_PropertyInfo);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// JsonConvert uses this in Load to create each item. An instance made this way has no
        /// connection string or script for ToList.
        /// </summary>
        public CopyForeignKeysColumns()
        {

        }

        /// <summary>
        /// Stores what ToList needs. The select script must contain the placeholders {0}, {1} and
        /// {2} for schema, table and foreign key name.
        /// </summary>
        public CopyForeignKeysColumns(string ConnectionString,
                                  string SelectScript)
        {
            this._connectionString = ConnectionString;
            this._selectScript = SelectScript;
        }

        #endregion


        #region  DESTRUCTORS

        /// <summary>
        /// The body runs only while IsDisposed is false, and IsDisposed is set at the end, so later
        /// calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                GC.ReRegisterForFinalize(this.SchemaID);

                if (this.TableSchema != null)
                    GC.ReRegisterForFinalize(this.TableSchema);

                GC.ReRegisterForFinalize(this.TableID);
                if (this.TableName != null)
                    GC.ReRegisterForFinalize(this.TableName);

                GC.ReRegisterForFinalize(this.ColumnID);
                if (this.ColumnName != null)
                    GC.ReRegisterForFinalize(this.ColumnName);

                GC.ReRegisterForFinalize(this.ReferentiedSchemaID);
                if (this.ReferentiedTableSchema != null)
                    GC.ReRegisterForFinalize(this.ReferentiedTableSchema);

                GC.ReRegisterForFinalize(this.ReferentiedTableID);
                if (this.ReferentiedTableName != null)
                    GC.ReRegisterForFinalize(this.ReferentiedTableName);

                GC.ReRegisterForFinalize(this.ReferentiedColumnID);
                if (this.ReferentiedColumnName != null)
                    GC.ReRegisterForFinalize(this.ReferentiedColumnName);

                GC.ReRegisterForFinalize(this.ForeignKeyID);
                if (this.ForeignKeyName != null)
                    GC.ReRegisterForFinalize(this.ForeignKeyName);

                if (this._selectScript != null)
                    GC.ReRegisterForFinalize(this._selectScript);
                if (this._connectionString != null)
                    GC.ReRegisterForFinalize(this._connectionString);

                GC.ReRegisterForFinalize(this);

                this.IsDisposed = true;
            }
        }

        #endregion


        #region  PUBLIC METHODS

        /// <summary>
        /// An empty path falls back to Constants.TemporaryPath, as in Save. Returns null when the
        /// directory does not exist, but an empty list when only the file is missing, so callers
        /// must handle both results.
        /// </summary>
        public static List<CopyForeignKeysColumns> Load(string DestinationPath,
                                                        string TableSchema,
                                                        string TableName)
        {
            List<CopyForeignKeysColumns> l_Objects = null;
            string l_FileName = null;

            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                    DestinationPath = Constants.TemporaryPath;

                if (Directory.Exists(DestinationPath))
                {
                    l_FileName = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));

                    if (File.Exists(l_FileName))
                    {
                        // From here on l_FileName holds the file's JSON text, not its path.
                        l_FileName = File.ReadAllText(l_FileName);

                        // Items come back with the IDs and referenced names from the file.
                        // TableSchema, TableName and ColumnName stay null because they are not
                        // serialized.
                        l_Objects = JsonConvert.DeserializeObject<List<CopyForeignKeysColumns>>(l_FileName);
                    }
                    else
                        l_Objects = new List<CopyForeignKeysColumns>();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(l_FileName))
                    GC.ReRegisterForFinalize(l_FileName);
            }


            return l_Objects;
        }

        /// <summary>
        /// Creates the directory if needed and overwrites any existing file for the same schema and
        /// table. A null list throws in ToJson before the file is written, though the directory may
        /// already have been created by then.
        /// </summary>
        public static void Save(List<CopyForeignKeysColumns> List,
                                string DestinationPath,
                                string TableSchema,
                                string TableName)
        {
            string l_FileName = null;

            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                    DestinationPath = Constants.TemporaryPath;

                if (!Directory.Exists(DestinationPath))
                    Directory.CreateDirectory(DestinationPath);

                l_FileName = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
                File.WriteAllText(l_FileName, ToJson(List));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(l_FileName))
                    GC.ReRegisterForFinalize(l_FileName);
            }
        }


        /// <summary>
        /// Opens a DbController for this call only and always disposes it, even when the query
        /// throws. The arguments are put into the select script as text with single quotes doubled,
        /// so the script is expected to place them inside quoted literals.
        /// </summary>
        public List<CopyForeignKeysColumns> ToList(string TableSchema, string TableName, string ForeignKeyName)
        {
            List<CopyForeignKeysColumns> l_Result = null;
            DbController l_DbController = null;

            try
            {
                l_DbController = new DbController(this._connectionString);
                // The three values fill {0}, {1} and {2} of the select script, in that order.
                l_Result = l_DbController.ToList<CopyForeignKeysColumns>(string.Format(this._selectScript, TableSchema?.Replace("'", "''"), TableName?.Replace("'", "''"), ForeignKeyName?.Replace("'", "''")));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (l_DbController != null)
                    l_DbController.Dispose();
            }

            return l_Result;
        }

        #endregion


        #region  PRIVATE METHODS

        /// <summary>
        /// Serializes through an array, so the file holds a plain JSON array that Load reads back
        /// as a list.
        /// </summary>
        private static string ToJson(List<CopyForeignKeysColumns> List)
        {
            string l_JSON = null;

            try
            {
                l_JSON = ToJson(List.ToArray());
            }
            catch (Exception ex)
            {
                throw ex;
            }


            return l_JSON;
        }

        private static string ToJson(CopyForeignKeysColumns[] List)
        {
            string l_JSON = null;

            try
            {
                l_JSON = JsonConvert.SerializeObject(List);
            }
            catch (Exception ex)
            {
                throw ex;
            }


            return l_JSON;
        }

        #endregion
    }
}
