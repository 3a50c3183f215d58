/*
 * Holds one check constraint of a table and moves lists of them between a SQL query and a
 * per-table JSON file. The static constructor collects the DbFieldAttribute marks into
 * SELECT_FIELDS, which all instances share through IDbDefault. ToList fills the select script's
 * {0} and {1} with the quote-escaped schema and table name, runs it on the stored connection and
 * maps each row to a new instance. Save and Load name the file from schema and table, so each
 * table gets its own file in the folder. IsCopyFileExisting tests for that file without reading
 * it.
 */
using MireRex.SSMSTools2016.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace MireRex.SSMSTools2016.SaveFiles.Data
{

    [JsonObject("CopyCheckConstraints")]
    public class CopyCheckConstraints : IDisposable, IDbDefault
    {

        #region Class definition 

        /// <summary>
        /// Shared by all instances; set once by the static constructor and replaceable through
        /// IDbDefault.SelectFields.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;

        /// <summary>
        /// Adds each attribute on a public property whose runtime type is exactly DbFieldAttribute
        /// and stamps it with the property name. This yields five entries: CHECK_CONSTRAINT_ID,
        /// TABLE_SCHEMA, TABLE_NAME, CHECK_CONSTRAINT_NAME and CHECK_CONSTRAINT_DEFINITION. The
        /// other public properties carry no DbFieldAttribute and are left out.
        /// </summary>
        static CopyCheckConstraints()
        {

            try
            {


                if (SELECT_FIELDS == null)
                {

                    SELECT_FIELDS = new List<DbFieldAttribute>();

                }

                List<System.Reflection.PropertyInfo> _propertyInfos = null;

                try
                {

                    _propertyInfos = new List<System.Reflection.PropertyInfo>();
                    _propertyInfos.AddRange(typeof(CopyCheckConstraints).GetProperties());


                    if (_propertyInfos.Count > 0)
                    {

                        foreach (System.Reflection.PropertyInfo _propertyInfo in _propertyInfos)
                        {
                            object[] _attributes = _propertyInfo.GetCustomAttributes(true);

                            if (_attributes != null)
                            {

                                foreach (object _attribute in _attributes)
                                {

                                    if (_attribute.GetType() == typeof(DbFieldAttribute))
                                    {

                                        SELECT_FIELDS.Add((DbFieldAttribute)_attribute);
                                        // Fills PropertyName from the reflected property; the
                                        // CHECK_CONSTRAINT_NAME mark gets CheckConstraintName.
                                        SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = _propertyInfo.Name;

                                    }

                                }

                            }

                            GC.ReRegisterForFinalize(_propertyInfos);

                        }

                    }

                    GC.ReRegisterForFinalize(_propertyInfos);

                }
                catch (Exception _exception)
                {
                    throw _exception;
                }
            }
            catch (Exception _exception)
            {
                throw _exception;
            }

        }

        private bool _isDisposed = false;
        private string _selectScript = null;
        private string _connectionString = null;

        public CopyCheckConstraints() { }

        /// <summary>
        /// The select script is formatted with {0} for the schema and {1} for the table name in
        /// ToList. The parameterless form leaves both fields null and is the one used when JSON is
        /// read back.
        /// </summary>
        public CopyCheckConstraints(string ConnectionString, string SelectScript)
        {

            this._connectionString = ConnectionString;
            this._selectScript = SelectScript;

        }


        [IgnoreDbField]
        [JsonIgnore]
        public bool IsDisposed
        {
            get
            {
                return this._isDisposed;
            }

            private set
            {
                this._isDisposed = value;
            }

        }

        /// <summary>
        /// Explicit implementation over the static field, so a set through any instance replaces
        /// the list for the whole class.
        /// </summary>
        [IgnoreDbField]
        [JsonIgnore]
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


        private long _checkConstraintID = -1;
        private long _schemaID = -1;
        private string _tableSchema = null;
        private long _tableID = -1;
        private string _tableName = null;
        private string _checkConstraintName = null;
        private string _checkConstraintDefinition = null;
        private bool _isSelected = true;

        /// <summary>
        /// The short JSON keys are the file format. Renaming one leaves that property unset when an
        /// existing file is loaded.
        /// </summary>
        [JsonProperty("ccid")]
        [DbFieldAttribute("CHECK_CONSTRAINT_ID", IsNullable = false, DataType = SqlDbType.Int)]
        public long CheckConstraintID
        {

            get
            {
                return this._checkConstraintID;
            }

            set
            {
                this._checkConstraintID = value;
            }

        }

        /// <summary>
        /// Has a JSON key but no DbFieldAttribute, so it is left out of SELECT_FIELDS and keeps -1
        /// unless something sets it.
        /// </summary>
        [JsonProperty("sid")]
        [IgnoreDbField]
        public long SchemaID
        {

            get
            {
                return this._schemaID;
            }

            set
            {
                this._schemaID = value;
            }

        }


        /// <summary>
        /// Filled from the query but not written to JSON, so entries read back by Load have a null
        /// schema. The schema and table are carried in the file name instead.
        /// </summary>
        [JsonIgnore]
        [DbFieldAttribute("TABLE_SCHEMA", IsNullable = false, DataType = SqlDbType.VarChar)]
        public string TableSchema
        {

            get
            {
                return this._tableSchema;
            }

            set
            {
                this._tableSchema = value;
            }

        }

        [JsonProperty("tid")]
        [IgnoreDbField]
        public long TableID
        {

            get
            {
                return this._tableID;
            }

            set
            {
                this._tableID = value;
            }

        }


        /// <summary>
        /// Like TableSchema, it is read from the query but kept out of the JSON, so loaded entries
        /// leave it null.
        /// </summary>
        [JsonIgnore]
        [DbFieldAttribute("TABLE_NAME", IsNullable = false, DataType = SqlDbType.VarChar)]
        public string TableName
        {

            get
            {
                return this._tableName;
            }

            set
            {
                this._tableName = value;
            }

        }

        [JsonProperty("ccn")]
        [DbFieldAttribute("CHECK_CONSTRAINT_NAME", IsNullable = false, DataType = SqlDbType.VarChar)]
        public string CheckConstraintName
        {

            get
            {
                return this._checkConstraintName;
            }

            set
            {
                this._checkConstraintName = value;
            }

        }

        [JsonProperty("ccd")]
        [DbFieldAttribute("CHECK_CONSTRAINT_DEFINITION", IsNullable = false, DataType = SqlDbType.VarChar)]
        public string CheckConstraintDefinition
        {

            get
            {
                return this._checkConstraintDefinition;
            }

            set
            {
                this._checkConstraintDefinition = value;
            }

        }


        /// <summary>
        /// Neither saved nor mapped from the query. Every instance, including each one Load
        /// creates, starts selected.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        public bool IsSelected
        {

            get
            {
                return this._isSelected;
            }

            set
            {
                this._isSelected = value;
            }

        }


        /// <summary>
        /// Returns the definition ready to sit inside a single-quoted SQL literal. Every single
        /// quote is doubled, so a'b becomes a''b. A null or empty definition gives "". The setter
        /// discards its value.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        public string CheckConstraintDefinitionScript
        {

            get
            {

                string _result = null;

                if (!String.IsNullOrEmpty(this.CheckConstraintDefinition))
                {
                    _result = this.CheckConstraintDefinition.Replace("'", "''");
                }
                else
                {
                    _result = "";
                }

                return _result;
            }

            set { }

        }

        #endregion

        #region Dispose
        /// <summary>
        /// Runs once; IsDisposed becomes true at the end, so repeat calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (!this.IsDisposed)
            {
                GC.ReRegisterForFinalize(this._checkConstraintID);
                GC.ReRegisterForFinalize(this._schemaID);
                if (this._tableSchema != null) { GC.ReRegisterForFinalize(this._tableSchema); }
                GC.ReRegisterForFinalize(this._tableID);
                if (this._tableName != null) { GC.ReRegisterForFinalize(this._tableName); }
                if (this._checkConstraintName != null) { GC.ReRegisterForFinalize(this._checkConstraintName); }
                if (this._selectScript != null) { GC.ReRegisterForFinalize(this._selectScript); }
                if (this._connectionString != null) { GC.ReRegisterForFinalize(this._connectionString); }
                if (this._checkConstraintDefinition != null) { GC.ReRegisterForFinalize(this._checkConstraintDefinition); }
                GC.ReRegisterForFinalize(this._isSelected);
                GC.ReRegisterForFinalize(this);
                this.IsDisposed = true;
            }
        }

        #endregion

        #region Save, Load and ToJson

        /// <summary>
        /// Format takes the schema, then the table name; dbo and Orders give
        /// dbo.Orders.CopyCheckConstraints.json. Load, Save and IsCopyFileExisting all build the
        /// name this way, so they must receive the same pair.
        /// </summary>
        private const string _defaultFileName = "{0}.{1}.CopyCheckConstraints.json";

        /// <summary>
        /// An empty path means Constants.TemporaryPath. A missing folder returns null. A missing
        /// file returns an empty list, so a table with no saved file looks the same as a table with
        /// no constraints.
        /// </summary>
        public static List<CopyCheckConstraints> Load(string DestinationPath, string TableSchema, string TableName)
        {

            List<CopyCheckConstraints> _result = null;
            string _tmpFilePath = null;

            try
            {

                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (Directory.Exists(DestinationPath) == true)
                {

                    _tmpFilePath = Path.Combine(DestinationPath, String.Format(_defaultFileName, TableSchema, TableName));

                    if (File.Exists(_tmpFilePath) == true)
                    {

                        // Reuses the path variable to hold the file text before parsing.
                        _tmpFilePath = File.ReadAllText(_tmpFilePath);
                        _result = JsonConvert.DeserializeObject<List<CopyCheckConstraints>>(_tmpFilePath);                       

                    }
                    else
                    {
                        _result = new List<CopyCheckConstraints>();
                    }


                }
            }
            catch (Exception _exception)
            {
                throw _exception;
            }
            finally
            {
                if (!String.IsNullOrEmpty(_tmpFilePath)) { GC.ReRegisterForFinalize(_tmpFilePath); }
            }

            return _result;

        }

        /// <summary>
        /// Creates the folder if needed and overwrites only this table's file; other tables' files
        /// in the same folder are untouched. A null list throws at ToArray inside ToJson.
        /// </summary>
        public static void Save(List<CopyCheckConstraints> List, string DestinationPath, string TableSchema, string TableName)
        {

            string _tmpDestinationFilePath = null;

            try
            {

                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (Directory.Exists(DestinationPath) == false)
                {
                    Directory.CreateDirectory(DestinationPath);
                }

                _tmpDestinationFilePath = Path.Combine(DestinationPath, String.Format(_defaultFileName, TableSchema, TableName));

                
                File.WriteAllText(_tmpDestinationFilePath, CopyCheckConstraints.ToJson(List));

            }
            catch (Exception _exception)
            {
                throw _exception;
            }
            finally
            {

                if (!String.IsNullOrEmpty(_tmpDestinationFilePath)) { GC.ReRegisterForFinalize(_tmpDestinationFilePath); }

            }

        }

        /// <summary>
        /// Goes through an array. Json.NET writes either one as a JSON array, matching what Load
        /// parses back into a list.
        /// </summary>
        private static string ToJson(List<CopyCheckConstraints> List)
        {

            string _result = null;

            try
            {

                _result = ToJson(List.ToArray());

            }
            catch (Exception _exception)
            {
                throw _exception;
            }

            return _result;

        }

        private static string ToJson(CopyCheckConstraints[] List)
        {

            string _result = null;

            try
            {

                _result = JsonConvert.SerializeObject(List);

            }
            catch (Exception _exception)
            {
                throw _exception;
            }

            return _result;

        }

        /// <summary>
        /// Escapes both names for single-quoted SQL literals before formatting them into the
        /// script; O'Brien becomes O''Brien. A null name stays null, and String.Format writes it as
        /// an empty string. Literal braces in the script other than {0} and {1} must be doubled, or
        /// String.Format throws FormatException. The controller is disposed in finally even when
        /// the query fails.
        /// </summary>
        public List<CopyCheckConstraints> ToList(string TableSchema, string TableName)
        {

            List<CopyCheckConstraints> _result = null;
            DataAccess.DbController _dbController = null;

            try
            {

                string _safeTableSchema = (TableSchema != null) ? TableSchema.Replace("'", "''") : null;
                string _safeTableName = (TableName != null) ? TableName.Replace("'", "''") : null;

                _dbController = new DataAccess.DbController(this._connectionString);
                _result = _dbController.ToList<CopyCheckConstraints>(String.Format(this._selectScript, _safeTableSchema, _safeTableName));
                

            }
            catch (Exception _exception)
            {
                throw _exception;
            }
            finally
            {
                if (_dbController != null) { _dbController.Dispose(); }
            }

            return _result;

        }


        /// <summary>
        /// Unlike Load and Save, it does not fall back to Constants.TemporaryPath. A null or empty
        /// path makes Directory.Exists return false, so the result is false. Any exception while
        /// checking also yields false instead of propagating.
        /// </summary>
        internal static bool IsCopyFileExisting(string DestinationPath, string TableSchema, string TableName)
        {
            bool _result = false;
            string _tmpDestinationFilePath = null;

            try
            {

                if (Directory.Exists(DestinationPath) == true)
                {

                    _tmpDestinationFilePath = Path.Combine(DestinationPath, String.Format(_defaultFileName, TableSchema, TableName));
                    _result = File.Exists(_tmpDestinationFilePath);                   

                }

            }
            catch (Exception)
            {
                _result = false;
            }
            finally
            {
                if (!String.IsNullOrEmpty(_tmpDestinationFilePath)) { GC.ReRegisterForFinalize(_tmpDestinationFilePath); }
            }

            return _result;

        }

        #endregion

    }
}
