/*
 * Describes one source table picked for copying: its schema and name, whether its index,
 * foreign-key and check-constraint files exist, and what an import should do with it. The static
 * constructor collects the DbField attributes from the properties into SELECT_FIELDS, which
 * IDbDefault.SelectFields exposes to the data layer. ToList puts a batch of #tblSelectedTables
 * inserts, made by GetSelectedTableInserScript, into the select script given at construction and
 * runs it through DbController. Load and Save read and write the list as Tables.json in a folder,
 * falling back to Constants.TemporaryPath; the JSON holds only the properties with short
 * JsonProperty names.
 */
using System;
using System.IO;
using System.Data;
using System.Reflection;
using System.Collections.Generic;
using Newtonsoft.Json;
using MireRex.SSMSTools2012.DataAccess;

namespace MireRex.SSMSTools2012.SaveFiles.Data
{
   [JsonObject("CopyTables")]
   public class CopyTables : IDisposable, IDbDefault
   {

      #region Class Constructor

      /// <summary>
      /// Runs once, before the type is first used. For every public property it adds each attribute
      /// whose exact runtime type is DbFieldAttribute to SELECT_FIELDS and writes the property name
      /// onto it. Properties marked only IgnoreDbField add nothing, so the seven DbField properties
      /// give seven entries, in the order GetProperties returns them.
      /// </summary>
      static CopyTables()
      {
         SELECT_FIELDS = null;
         List<PropertyInfo> _list = null;

         try
         {
            // SELECT_FIELDS was set to null just above, so this branch always runs and each type
            // load starts from a fresh list.
            if (SELECT_FIELDS == null)
            {
               SELECT_FIELDS = new List<DbFieldAttribute>();
            }

            _list = new List<PropertyInfo>();
            _list.AddRange(typeof(CopyTables).GetProperties());

            if (_list.Count > 0)
            {
               foreach (PropertyInfo _property in _list)
               {
                  object[] _atrList = _property.GetCustomAttributes(true);
                  if (_atrList != null)
                  {
                     foreach (object _atr in _atrList)
                     {
                        // The type is compared exactly, so an attribute of a subclass of
                        // DbFieldAttribute would not be collected.
                        if (_atr.GetType() == typeof(DbFieldAttribute))
                        {
                           SELECT_FIELDS.Add((DbFieldAttribute)_atr);
                           // Writes the name onto the item just added, which ties the column
                           // metadata to the property that receives the value.
                           SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = _property.Name;
                        }
                     }
                  }

                  GC.ReRegisterForFinalize(_list);
               }
            }

            GC.ReRegisterForFinalize(_list);
         }
         catch (Exception ex)
         {
            throw ex;
         }
      }

      #endregion


      #region Private Variables

      private bool _isDisposed = false;
      private string _selectScript = null;
      private string _connectionString = null;
      private const string _defaultFileName = "Tables.json";

      /// <summary>
      /// -1 marks an ID that has not been loaded from the database or from JSON.
      /// </summary>
      private long _tableID = -1;
      private bool _isSelected = false;
      private long _tableSchemaID = -1;
      private string _tableSchema = null;
      private string _tableName = null;
      private bool _isIndexesExisting = false;
      private bool _isForeingKeyExisting = false;
      private bool _isCheckConstraintsExisting = false;

      private bool _includeIndex = false;
      private bool _includeForeignKeys = false;
      private bool _includeCheckConstraints = false;
      private bool _includeParentTables = false;

      private bool _isInsertRequired = false;
      private bool _isUpdateRequired = false;
      private bool _isDeleteRequired = false;
      private bool _isTableExisting = false;
      private bool _isSchemaExisting = false;

      /// <summary>
      /// Starts at long.MaxValue until an import order is assigned.
      /// </summary>
      private long _tableImportOrder = long.MaxValue;

      #endregion


      #region Public Variables

      /// <summary>
      /// Shared by every instance. Writing it through any instance's IDbDefault.SelectFields
      /// replaces it for the whole type.
      /// </summary>
      public static List<DbFieldAttribute> SELECT_FIELDS;

      #endregion


      #region Constructors


      public CopyTables() { }

      /// <summary>
      /// SelectScript is a format string whose {0} receives the insert batch in ToList, which also
      /// uses the connection string. Instances made by the parameterless constructor, such as those
      /// from JSON, have neither, so ToList needs this constructor.
      /// </summary>
      public CopyTables(string ConnectionString, string SelectScript)
      {
         this._connectionString = ConnectionString;
         this._selectScript = SelectScript;
      }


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
      /// Implemented explicitly, so it is reached only through an IDbDefault reference; both
      /// accessors work on the static list.
      /// </summary>
      [JsonIgnore]
      [IgnoreDbField]
      List<DbFieldAttribute> IDbDefault.SelectFields
      {
         get { return CopyTables.SELECT_FIELDS; }
         set { CopyTables.SELECT_FIELDS = value; }
      }


      [JsonProperty("tid")]
      [DbField("TABLE_ID", DataType = SqlDbType.Int, IsNullable = false)]
      public long TableID
      {
         get { return this._tableID; }
         set { this._tableID = value; }
      }

      /// <summary>
      /// Filled from the database but never written to JSON, so every object returned by Load has
      /// this at false.
      /// </summary>
      [JsonIgnore]
      [DbField("IS_SELECTED", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = true)]
      public bool IsSelected
      {
         get { return this._isSelected; }
         set { this._isSelected = value; }
      }

      /// <summary>
      /// Saved to JSON but not mapped from any query column, so it stays -1 unless code or a loaded
      /// file sets it.
      /// </summary>
      [JsonProperty("tsid")]
      [IgnoreDbField]
      public long TableSchemaID
      {
         get { return this._tableSchemaID; }
         set { this._tableSchemaID = value; }
      }

      /// <summary>
      /// Read from the database but not written to JSON, so after Load it stays null until it is
      /// set again; GetSelectScript, CompareToDBInfo and ReCheckDependentFiles all read it.
      /// </summary>
      [JsonIgnore]
      [DbField("TABLE_SCHEMA", DataType = SqlDbType.VarChar, IsNullable = false)]
      public string TableSchema
      {
         get { return this._tableSchema; }
         set { this._tableSchema = value; }
      }

      [JsonProperty("tn")]
      [DbField("TABLE_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
      public string TableName
      {
         get { return this._tableName; }
         set { this._tableName = value; }
      }

      [JsonProperty("isie")]
      [DbField("IS_INDEX_EXISTING", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
      public bool IsIndexesExisting
      {
         get { return this._isIndexesExisting; }
         set { this._isIndexesExisting = value; }
      }

      [JsonProperty("isfke")]
      [DbField("IS_FOREINGKEY_EXISTING", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
      public bool IsForeingKeyExisting
      {
         get { return this._isForeingKeyExisting; }
         set { this._isForeingKeyExisting = value; }
      }

      [JsonProperty("iscce")]
      [DbField("IS_CHECK_CONSTRAINTS_EXISTING", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
      public bool IsCheckConstraintsExisting
      {
         get { return this._isCheckConstraintsExisting; }
         set { this._isCheckConstraintsExisting = value; }
      }


      /// <summary>
      /// The four Include flags are runtime choices only: they are neither stored in JSON nor read
      /// from the database.
      /// </summary>
      [JsonIgnore]
      [IgnoreDbField]
      public bool IncludeIndex
      {
         get { return this._includeIndex; }
         set { this._includeIndex = value; }
      }

      [JsonIgnore]
      [IgnoreDbField]
      public bool IncludeForeignKeys
      {
         get { return this._includeForeignKeys; }
         set { this._includeForeignKeys = value; }
      }

      [JsonIgnore]
      [IgnoreDbField]
      public bool IncludeCheckConstraints
      {
         get { return this._includeCheckConstraints; }
         set { this._includeCheckConstraints = value; }
      }

      [JsonIgnore]
      [IgnoreDbField]
      public bool IncludeParentTables
      {
         get { return this._includeParentTables; }
         set { this._includeParentTables = value; }
      }



      /// <summary>
      /// Returns null unless IsTableExisting is true. The temp table name is #MM_ followed by the
      /// schema and table name with no separator, so schema dbo and table Orders give "DROP TABLE
      /// #MM_dboOrders;". The setter discards its value.
      /// </summary>
      [JsonIgnore]
      [IgnoreDbField]
      public string DropTableScript
      {
         get
         {
            string _script = null;

            try
            {
               if (this.IsTableExisting == true)
               {
                  _script = string.Format("DROP TABLE {0};", "#MM_" + this.TableSchema + this.TableName);
               }
            }
            catch (Exception ex)
            {
               throw ex;
            }

            return _script;
         }
         set
         {
         }
      }

      [JsonIgnore]
      [IgnoreDbField]
      public bool IsDeleteRequired
      {
         get { return this._isDeleteRequired; }
         set { this._isDeleteRequired = value; }
      }

      [JsonIgnore]
      [IgnoreDbField]
      public bool IsInsertRequired
      {
         get { return this._isInsertRequired; }
         set { this._isInsertRequired = value; }
      }

      [JsonIgnore]
      [IgnoreDbField]
      public bool IsSchemaExisting
      {
         get { return this._isSchemaExisting; }
         set { this._isSchemaExisting = value; }
      }

      [JsonIgnore]
      [IgnoreDbField]
      public bool IsTableExisting
      {
         get { return this._isTableExisting; }
         set { this._isTableExisting = value; }
      }

      /// <summary>
      /// The negated AND is an OR, so this is true when any of insert, update, delete,
      /// IncludeForeignKeys, IncludeIndex or IncludeCheckConstraints is set. For example, only
      /// IncludeCheckConstraints true gives true, and all six false gives false.
      /// IncludeParentTables and the existing-file flags play no part, and the setter ignores
      /// assignments.
      /// </summary>
      [JsonIgnore]
      [IgnoreDbField]
      public bool IsTableUsedToImport
      {
         get
         {
            bool _isSet = false;

            if (!(this._isInsertRequired == false &&
               this._isUpdateRequired == false &&
               this._isDeleteRequired == false &&
               this._includeForeignKeys == false &&
               this._includeIndex == false) ||
               this._includeCheckConstraints == true)
            {
               _isSet = true;
            }

            return _isSet;
         }
         set
         {

         }
      }

      [JsonIgnore]
      [IgnoreDbField]
      public bool IsUpdateRequired
      {
         get { return this._isUpdateRequired; }
         set { this._isUpdateRequired = value; }
      }

      [JsonIgnore]
      [IgnoreDbField]
      public long TableImportOrder
      {
         get { return this._tableImportOrder; }
         set { this._tableImportOrder = value; }
      }


      #endregion


      #region Schema and Table Stuff

      /// <summary>
      /// Compare the current object values to the values returned from the MS Sql System Views
      /// </summary>
      public bool CompareToDBInfo(object TableSchema, object TableName)
      {
         // Returns true only when both arguments are non-null, not DBNull, and non-empty as text,
         // and their trimmed text equals this object's trimmed schema and name. The comparison is
         // ordinal and case-sensitive, so " dbo " matches "dbo" but "DBO" does not.
         bool rtn = false;

         try
         {
            if (!(TableSchema == DBNull.Value || TableName == DBNull.Value))
            {
               if (TableSchema != null && TableName != null)
               {
                  if (TableSchema.ToString().Length > 0 && TableName.ToString().Length > 0)
                  {
                     if (this.TableSchema.Trim() == TableSchema.ToString().Trim() && this.TableName.Trim() == TableName.ToString().Trim())
                     {
                        rtn = true;
                     }
                  }
               }
            }
         }
         catch (Exception ex)
         {
            throw ex;
         }

         return rtn;
      }

      #endregion


      #region IDisposable Pattern Methods

      /// <summary>
      /// Close and release all Variables associated with this object.
      /// </summary>
      public void Dispose()
      {
         // The IsDisposed guard makes repeat calls do nothing. The object holds only strings and
         // values and no open connection, and setting IsDisposed is the only change to its own
         // state.
         if (!this.IsDisposed)
         {
            GC.ReRegisterForFinalize(this._tableID);
            GC.ReRegisterForFinalize(this._isSelected);
            GC.ReRegisterForFinalize(this._tableSchemaID);

            if (this._tableSchema != null)
            {
               GC.ReRegisterForFinalize(this._tableSchema);
            }

            if (this._tableName != null)
            {
               GC.ReRegisterForFinalize(this._tableName);
            }

            GC.ReRegisterForFinalize(this._isIndexesExisting);
            GC.ReRegisterForFinalize(this._isForeingKeyExisting);
            GC.ReRegisterForFinalize(this._isCheckConstraintsExisting);

            if (this._selectScript != null)
            {
               GC.ReRegisterForFinalize(this._selectScript);
            }

            if (this._connectionString != null)
            {
               GC.ReRegisterForFinalize(this._connectionString);
            }

            GC.ReRegisterForFinalize(this._includeIndex);
            GC.ReRegisterForFinalize(this._includeForeignKeys);
            GC.ReRegisterForFinalize(this._includeCheckConstraints);
            GC.ReRegisterForFinalize(this._includeParentTables);

            GC.ReRegisterForFinalize(this._isInsertRequired);
            GC.ReRegisterForFinalize(this._isUpdateRequired);
            GC.ReRegisterForFinalize(this._isDeleteRequired);
            GC.ReRegisterForFinalize(this._isTableExisting);
            GC.ReRegisterForFinalize(this._isSchemaExisting);

            GC.ReRegisterForFinalize(this._tableImportOrder);

            GC.ReRegisterForFinalize(this);

            this.IsDisposed = true;
         }
      }

      #endregion


      #region Public Methods

      /// <summary>
      /// Gets the script to create the Temorary Selected Tables for the given Table Schema and Table Name
      /// </summary>
      public static string GetSelectedTableInserScript(string TableSchema, string TableName)
      {
         string _script = null;

         try
         {
            // Builds one INSERT row. Single quotes are doubled to keep each literal closed, a null
            // or empty schema becomes dbo, and a null or empty name becomes ''. For example,
            // schema null and name O'Hara give "INSERT INTO #tblSelectedTables (TABLE_SCHEMA,
            // TABLE_NAME) VALUES ('dbo', 'O''Hara');".
            _script = string.Format("INSERT INTO #tblSelectedTables " +
               "(TABLE_SCHEMA, TABLE_NAME) VALUES " +
               "('{0}', '{1}');",
               (string.IsNullOrEmpty(TableSchema)) ? "dbo" : TableSchema.Replace("'", "''"),
               (string.IsNullOrEmpty(TableName)) ? "" : TableName.Replace("'", "''"));
         }
         catch (Exception ex)
         {
            throw ex;
         }

         return _script;
      }

      /// <summary>
      /// Gets the script to select the Table Data for the given list of columns
      /// </summary>
      public string GetSelectScript(string ColumnList)
      {
         string _script = null;

         try
         {
            // Produces two result sets: the row count in column QTY, then the data. Schema and
            // name are escaped for brackets, but ColumnList is inserted exactly as given, so the
            // caller must pass it already quoted. For example, dbo, Order]s and "[ID]" give
            // "SELECT COUNT(*) AS [QTY] FROM [dbo].[Order]]s]; SELECT [ID] FROM
            // [dbo].[Order]]s];".
            _script = string.Format("SELECT COUNT(*) AS [QTY] FROM [{0}].[{1}]; " +
               "SELECT {2} FROM [{0}].[{1}];",
               CopyTables.EscapeIdentifier(this.TableSchema), CopyTables.EscapeIdentifier(this.TableName), ColumnList);
         }
         catch (Exception ex)
         {
            throw ex;
         }

         return _script;
      }



      public static List<CopyTables> Load(string DestinationPath)
      {
         List<CopyTables> rtn = null;
         string targetFilePath = null;

         try
         {
            // A null or empty path falls back to the shared temporary folder, the same folder Save
            // uses.
            if (string.IsNullOrEmpty(DestinationPath))
            {
               DestinationPath = Constants.TemporaryPath;
            }

            // A missing folder leaves the result null, while a folder without Tables.json gives an
            // empty list, so callers must handle both.
            if (Directory.Exists(DestinationPath))
            {
               targetFilePath = Path.Combine(DestinationPath, CopyTables._defaultFileName);
               if (File.Exists(targetFilePath))
               {
                  // The same variable now holds the file's JSON text, so the finally block
                  // receives the text rather than the path.
                  targetFilePath = File.ReadAllText(targetFilePath);
                  rtn = JsonConvert.DeserializeObject<List<CopyTables>>(targetFilePath);
               }
               else
               {
                  rtn = new List<CopyTables>();
               }
            }
         }
         catch (Exception ex)
         {
            throw ex;
         }
         finally
         {
            if (!string.IsNullOrEmpty(targetFilePath))
            {
               GC.ReRegisterForFinalize(targetFilePath);
            }
         }

         return rtn;
      }

      public static void Save(List<CopyTables> List, string DestinationPath)
      {
         string targetFilePath = null;

         try
         {
            if (string.IsNullOrEmpty(DestinationPath))
            {
               DestinationPath = Constants.TemporaryPath;
            }

            // Creates the folder when it is missing, so Save works on a fresh path. The file is
            // then overwritten whole, and a null list throws inside ToJson.
            if (!Directory.Exists(DestinationPath))
            {
               Directory.CreateDirectory(DestinationPath);
            }

            targetFilePath = Path.Combine(DestinationPath, CopyTables._defaultFileName);
            File.WriteAllText(targetFilePath, CopyTables.ToJson(List));
         }
         catch (Exception ex)
         {
            throw ex;
         }
         finally
         {
            if (!string.IsNullOrEmpty(targetFilePath))
            {
               GC.ReRegisterForFinalize(targetFilePath);
            }
         }
      }

      /// <summary>
      /// Re-Check if the dependent data files exist in the destination directory, and update the internal variables
      /// </summary>
      public void ReCheckDependentFiles(string DestinationPath)
      {
         try
         {
            // The three checks run in this order: check constraints, foreign keys, then indexes.
            // If one throws, the error is swallowed; flags set before it keep their new values and
            // the later ones keep their old values.
            this.IsCheckConstraintsExisting = CopyCheckConstraints.IsCopyFileExisting(DestinationPath, this.TableSchema, this.TableName);
            this.IsForeingKeyExisting = CopyForeignKeys.IsCopyFileExisting(DestinationPath, this.TableSchema, this.TableName);
            this.IsIndexesExisting = CopyIndexes.IsCopyFileExisting(DestinationPath, this.TableSchema, this.TableName);
         }
         catch (Exception)
         {
            //do nothing on Error
         }
      }

      /// <summary>
      /// Gets a List of Table Data from the Source Database
      /// </summary>
      public List<CopyTables> ToList(string SelectedTablesInsertScript)
      {
         List<CopyTables> rtn = null;
         DbController db = null;

         try
         {
            db = new DbController(this._connectionString);

            // string.Format fills {0} of the select script with the insert batch, so any literal
            // braces in that script must be doubled. The query runs with no parameters, and the
            // objects come back from DbController; this instance only supplies the connection and
            // the script.
            rtn = db.ToList<CopyTables>(string.Format(this._selectScript, SelectedTablesInsertScript), new object[0]);
         }
         catch (Exception ex)
         {
            throw ex;
         }
         finally
         {
            if (db != null)
            {
               // Runs whether the query succeeds or throws, so the controller is always disposed
               // once it has been created.
               db.Dispose();
            }
         }

         return rtn;
      }

      #endregion


      #region Private Methods

      /// <summary>
      /// Escape a name to be used inside square brackets
      /// </summary>
      private static string EscapeIdentifier(string Name)
      {
         // Doubles each closing bracket, so "a]b" becomes "a]]b". Null passes through, and
         // string.Format then writes it as empty text, giving "[]".
         return (Name == null) ? null : Name.Replace("]", "]]");
      }

      /// <summary>
      /// Convert a List of CopyTables to Json
      /// </summary>
      private static string ToJson(List<CopyTables> List)
      {
         string rtn = null;

         try
         {
            // Converts the list to an array and delegates to the array overload. The result is a
            // JSON array, which Load reads back as a List.
            rtn = CopyTables.ToJson(List.ToArray());
         }
         catch (Exception ex)
         {
            throw ex;
         }

         return rtn;
      }

      /// <summary>
      /// Convert a Array of CopyTables to Json
      /// </summary>
      private static string ToJson(CopyTables[] List)
      {
         string rtn = null;

         try
         {
            rtn = JsonConvert.SerializeObject(List);
         }
         catch (Exception ex)
         {
            throw ex;
         }

         return rtn;
      }

      #endregion

   }
}
