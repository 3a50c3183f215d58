/*
 * Describes one index of a table, with its uniqueness and optional filter, and moves lists of
 * these between a SQL query, per-table JSON files and script text. The static constructor gathers
 * the DbField attributes of the properties into SELECT_FIELDS, which other code reaches through
 * IDbDefault.SelectFields. An instance built with a connection string and a select script runs
 * that query in ToList. Load, Save and IsCopyFileExisting derive the same file name from schema
 * and table, so they only agree when given the same pair.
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
    /// Schema and table names and IsSelected are not written to JSON. After Load they keep their
    /// defaults: the names are null and IsSelected is true.
    /// </summary>
    [JsonObject("CopyIndexes")]
    public class CopyIndexes : IDisposable, IDbDefault
    {
        #region  ATTRIBUTES

        /// <summary>
        /// The static constructor fills this with one DbFieldAttribute per DbField-marked property,
        /// each tagged with its property name. It is shared by every instance and can be replaced
        /// through IDbDefault.SelectFields.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;

        #endregion


        #region  GLOBAL VARIABLES
        
        [JsonIgnore]
        [IgnoreDbField]
        public bool IsDisposed { get; private set; } = false;


        /// <summary>
        /// Format pattern used by Load, Save and IsCopyFileExisting: {0} is the schema and {1} the
        /// table, so dbo and Orders give dbo.Orders.Indexes.json.
        /// </summary>
        private const string _defaultFileName = "{0}.{1}.Indexes.json";


        /// <summary>
        /// Set only by the two-argument constructor. ToList relies on both, and the parameterless
        /// constructor leaves them null.
        /// </summary>
        private string _selectScript = null;
        private string _connectionString = null;


        [JsonIgnore]
        [IgnoreDbField]
        List<DbFieldAttribute> IDbDefault.SelectFields { get { return SELECT_FIELDS; } set { SELECT_FIELDS = value; } }


        /// <summary>
        /// Read from INDEX_ID and also stored in the JSON under iid, so the ID survives a save and
        /// load round trip.
        /// </summary>
        [JsonProperty("iid")]
        [DbField("INDEX_ID", DataType = SqlDbType.Int, IsNullable = false)]
        public long IndexID { get; set; } = -1;

        /// <summary>
        /// Not taken from the query or the file, so every new or loaded instance starts selected.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        public bool IsSelected { get; set; } = true;


        /// <summary>
        /// Not read from the query and starts at -1, but it is kept in the JSON like TableID.
        /// </summary>
        [JsonProperty("sid")]
        [IgnoreDbField]
        public long SchemaID { get; set; } = -1;

        [JsonIgnore]
        [DbField("TABLE_SCHEMA", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string TableSchema { get; set; } = null;


        [JsonProperty("tid")]
        [IgnoreDbField]
        public long TableID { get; set; } = -1;

        [JsonIgnore]
        [DbField("TABLE_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string TableName { get; set; } = null;


        [JsonProperty("in")]
        [DbField("INDEX_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string IndexName { get; set; } = null;


        /// <summary>
        /// IS_UNIQUE and HAS_FILTER are marked nullable in the mapping, with a declared default of
        /// false.
        /// </summary>
        [JsonProperty("iu")]
        [DbField("IS_UNIQUE", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsUnique { get; set; } = false;

        [JsonIgnore]
        [IgnoreDbField]
        public string IsUniqueText
        {
            // true gives YES and false gives NO. Assignments through the setter are discarded.
            get
            {
                return ((IsUnique) ? "YES" : "NO");
            }
            set
            {

            }
        }


        [JsonProperty("isfe")]
        [DbField("HAS_FILTER", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsFilterExisting { get; set; } = false;

        /// <summary>
        /// Raw filter text as read from the query; FilterDefinitionScript gives its quote-escaped
        /// form.
        /// </summary>
        [JsonProperty("fd")]
        [DbField("FILTER_DEFINITION", DataType = SqlDbType.VarChar, IsNullable = true, DefaultValue = "")]
        public string FilterDefinition { get; set; } = null;

        /// <summary>
        /// Turns the filter text into a form usable inside a single-quoted SQL literal: single
        /// quotes are doubled, so "x = 'a'" becomes "x = ''a''". Null or empty gives "".
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        public string FilterDefinitionScript
        {
            get
            {
                string l_Script = null;

                if (!string.IsNullOrEmpty(FilterDefinition))
                    l_Script = FilterDefinition.Replace("'", "''");
                else
                    l_Script = "";

                return l_Script;
            }
            // Assignments are discarded; the value is always derived from FilterDefinition.
            set
            {

            }
        }


        #endregion


        #region  CONSTRUCTORS

        /// <summary>
        /// Runs once, before the type is first used. It scans every public property and keeps only
        /// attributes whose exact type is DbFieldAttribute, so a subclass of it would be skipped.
        /// PropertyName is set right after each Add, so every entry records its property.
        /// </summary>
        static CopyIndexes()
        {
            List<PropertyInfo> l_PropertyInfo = null;

            try
            {
                if(SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                l_PropertyInfo = new List<PropertyInfo>();
                l_PropertyInfo.AddRange(typeof(CopyIndexes).GetProperties());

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
        /// JsonConvert uses this in Load to create each item. Such an instance has no connection
        /// string or script for ToList.
        /// </summary>
        public CopyIndexes()
        {

        }

        /// <summary>
        /// The select script must contain {0} for the schema and {1} for the table.
        /// </summary>
        public CopyIndexes(string ConnectionString,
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
                GC.ReRegisterForFinalize(this.IndexID);
                GC.ReRegisterForFinalize(this.IsSelected);
                if (this.TableSchema != null)
                    GC.ReRegisterForFinalize(this.TableSchema);
                if (this.TableName != null)
                    GC.ReRegisterForFinalize(this.TableName);
                if (this.IndexName != null)
                    GC.ReRegisterForFinalize(this.IndexName);
                if (this._selectScript != null)
                    GC.ReRegisterForFinalize(this._selectScript);
                if (this._connectionString != null)
                    GC.ReRegisterForFinalize(this._connectionString);

                GC.ReRegisterForFinalize(this.IsUnique);
                GC.ReRegisterForFinalize(this.IsFilterExisting);
                if (this.FilterDefinition != null)
                    GC.ReRegisterForFinalize(this.FilterDefinition);

                GC.ReRegisterForFinalize(this);

                this.IsDisposed = true;
            }
        }

        #endregion


        #region  PUBLIC METHODS

        /// <summary>
        /// An empty path falls back to Constants.TemporaryPath. Returns null when the directory
        /// does not exist, but an empty list when only the file is missing.
        /// </summary>
        public static List<CopyIndexes> Load(string DestinationPath,
                                                        string TableSchema,
                                                        string TableName)
        {
            List<CopyIndexes> l_Objects = null;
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
                        // From here on l_FileName holds the JSON text, not the path.
                        l_FileName = File.ReadAllText(l_FileName);

                        l_Objects = JsonConvert.DeserializeObject<List<CopyIndexes>>(l_FileName);
                    }
                    else
                        l_Objects = new List<CopyIndexes>();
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
        /// Creates the directory if needed and overwrites any earlier file for the same schema and
        /// table. A null list throws in ToJson before the file is written.
        /// </summary>
        public static void Save(List<CopyIndexes> List,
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
        /// Opens a DbController for this call only and disposes it in finally, even when the query
        /// throws. Schema and table fill {0} and {1} with single quotes doubled, so Order'Lines
        /// becomes Order''Lines and must sit inside a quoted literal in the script.
        /// </summary>
        public List<CopyIndexes> ToList(string TableSchema, string TableName)
        {
            List<CopyIndexes> l_Result = null;
            DbController l_DbController = null;

            try
            {
                l_DbController = new DbController(this._connectionString);
                l_Result = l_DbController.ToList<CopyIndexes>(string.Format(this._selectScript, TableSchema?.Replace("'", "''"), TableName?.Replace("'", "''")));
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

        /// <summary>
        /// Unlike Load and Save, an empty path is not replaced by Constants.TemporaryPath;
        /// Directory.Exists then returns false, so the result is false. Any exception also yields
        /// false instead of propagating.
        /// </summary>
        internal static bool IsCopyFileExisting(string DestinationPath,
                                                        string TableSchema,
                                                        string TableName)
        {
            bool l_Exist = false;
            string l_FileName = null;

            try
            {
                if (Directory.Exists(DestinationPath))
                {
                    l_FileName = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));

                    l_Exist = File.Exists(l_FileName);
                }
            }
            catch (Exception)
            {
                l_Exist = false;
            }
            finally
            {
                if (!string.IsNullOrEmpty(l_FileName))
                    GC.ReRegisterForFinalize(l_FileName);
            }

            return l_Exist;
        }

        #endregion


        #region  PRIVATE METHODS

        /// <summary>
        /// Serializes through an array, so the file holds a plain JSON array that Load reads back
        /// as a list.
        /// </summary>
        private static string ToJson(List<CopyIndexes> List)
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

        private static string ToJson(CopyIndexes[] List)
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
