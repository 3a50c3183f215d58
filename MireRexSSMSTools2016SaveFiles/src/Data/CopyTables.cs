/*
 * Describes one table in a table-copy selection and moves lists of such entries between a SQL
 * query, a JSON file and the caller. A static constructor runs once before first use and fills
 * SELECT_FIELDS, the column-to-property map that every instance shares. To read from a database,
 * create an entry with the two-argument constructor and then call ToList, which fills the select
 * script with a batch of INSERT rows. Save and Load write and read the list as Tables.json in a
 * destination folder. Per-entry flags record which dependent copy files exist and which import
 * actions apply, and IsTableUsedToImport combines them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using MireRex.SSMSTools2016.DataAccess;
using Newtonsoft.Json;

namespace MireRex.SSMSTools2016.SaveFiles.Data
{
  /// <summary>
  /// Newtonsoft serializes public properties unless they carry JsonIgnore, so only six values reach
  /// the file: tid, tsid, tn, isie, isfke and iscce. TableSchema, IsSelected and every import flag
  /// are left out.
  /// </summary>
  [JsonObject("CopyTables")]
  public class CopyTables : IDisposable, IDbDefault
  {
    /// <summary>
    /// Holds one entry per property that carries DbFieldAttribute, each with PropertyName set to
    /// that property. Because it is static, assigning it through IDbDefault.SelectFields replaces
    /// the map for every instance.
    /// </summary>
    public static List<DbFieldAttribute> SELECT_FIELDS;
    /// <summary>
    /// Load and Save combine this name with the destination folder, so each folder holds at most
    /// one table list.
    /// </summary>
    const string _defaultFileName = "Tables.json";
    private bool _isDisposed = false;

    /// <summary>
    /// Seven properties carry DbField (TableID, IsSelected, TableSchema, TableName and the three
    /// *Existing flags), so seven entries are added, in the order GetProperties returns them.
    /// </summary>
    static CopyTables()
    {
      SELECT_FIELDS = null;

      List<System.Reflection.PropertyInfo> properties = null;
      try
      {
        if (SELECT_FIELDS == null)
        {
          SELECT_FIELDS = new List<DbFieldAttribute>();
        }

        properties = new List<System.Reflection.PropertyInfo>();
        properties.AddRange(typeof(CopyTables).GetProperties());
        if (properties.Count > 0)
        {
          foreach (System.Reflection.PropertyInfo pi in properties)
          {
            var attrs = pi.GetCustomAttributes(true);
            if (attrs != null)
            {
              foreach (var attr in attrs)
              {
                // The check is an exact type match, so an attribute that derives from
                // DbFieldAttribute is not added.
                if (attr.GetType() == typeof(DbFieldAttribute))
                {
                  SELECT_FIELDS.Add((DbFieldAttribute)attr);
                  // PropertyName is stored on the entry that was just added, which links the
                  // column named in the attribute back to the property that receives its value.
                  SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = pi.Name;
                }
              }
            }
            GC.ReRegisterForFinalize(properties);
          }
        }
        GC.ReRegisterForFinalize(properties);
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    #region constructors

    public CopyTables()
    {
    }

    /// <summary>
    /// ToList needs both values, so use this constructor for database reads. JSON deserialization
    /// uses the parameterless one, which leaves both values null.
    /// </summary>
    public CopyTables(string ConnectionString, string SelectScript)
    {
      _connectionString = ConnectionString;
      _selectScript = SelectScript;
    }

    #endregion

    #region private members

    private string _selectScript = null;
    private string _connectionString = null;

    // ---------------------------------------

    long _tableID = -1;
    bool _isSelected = false;
    long _tableSchemaID = -1;
    string _tableSchema = null;
    string _tableName = null;
    bool _isIndexesExisting = false;
    bool _isForeingKeyExisting = false;
    bool _isCheckConstraintsExisting = false;

    // ---------------------------------------

    bool _includeIndex = false;
    bool _includeForeignKeys = false;
    bool _includeCheckConstraints = false;
    bool _includeParentTables = false;

    // ---------------------------------------

    bool _isInsertRequired = false;
    bool _isUpdateRequired = false;
    bool _isDeleteRequired = false;
    bool _isTableExisting = false;
    bool _isSchemaExisting = false;

    /// <summary>
    /// Starts at long.MaxValue until a caller assigns an import position.
    /// </summary>
    long _tableImportOrder = long.MaxValue;

    #endregion

    #region public properties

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

    /// <summary>
    /// The getter and setter both use the shared static list, so the instance they are called on
    /// makes no difference.
    /// </summary>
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
    /// The property is a long, but the mapped TABLE_ID column is declared as Int.
    /// </summary>
    [JsonProperty("tid")]
    [DbField("TABLE_ID", DataType = SqlDbType.Int, IsNullable = false)]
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

    /// <summary>
    /// Filled from IS_SELECTED when reading from the database but not written to JSON, so entries
    /// returned by Load start out false.
    /// </summary>
    [JsonIgnore]
    [DbField("IS_SELECTED", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = true)]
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

    [JsonProperty("tsid")]
    [IgnoreDbField]
    public long TableSchemaID
    {
      get
      {
        return _tableSchemaID;
      }
      set
      {
        _tableSchemaID = value;
      }
    }

    /// <summary>
    /// Not written to JSON, so entries returned by Load have a null schema unless the caller sets
    /// it.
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

    [JsonProperty("tn")]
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

    [JsonProperty("isie")]
    [DbField("IS_INDEX_EXISTING", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
    public bool IsIndexesExisting
    {
      get
      {
        return _isIndexesExisting;
      }
      set
      {
        _isIndexesExisting = value;
      }
    }

    [JsonProperty("isfke")]
    [DbField("IS_FOREINGKEY_EXISTING", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
    public bool IsForeingKeyExisting
    {
      get
      {
        return _isForeingKeyExisting;
      }
      set
      {
        _isForeingKeyExisting = value;
      }
    }

    [JsonProperty("iscce")]
    [DbField("IS_CHECK_CONSTRAINTS_EXISTING", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
    public bool IsCheckConstraintsExisting
    {
      get
      {
        return _isCheckConstraintsExisting;
      }
      set
      {
        _isCheckConstraintsExisting = value;
      }
    }

    [JsonIgnore]
    [IgnoreDbField]
    public bool IncludeIndex
    {
      get
      {
        return _includeIndex;
      }
      set
      {
        _includeIndex = value;
      }
    }

    [JsonIgnore]
    [IgnoreDbField]
    public bool IncludeForeignKeys
    {
      get
      {
        return _includeForeignKeys;
      }
      set
      {
        _includeForeignKeys = value;
      }
    }

    [JsonIgnore]
    [IgnoreDbField]
    public bool IncludeCheckConstraints
    {
      get
      {
        return _includeCheckConstraints;
      }
      set
      {
        _includeCheckConstraints = value;
      }
    }

    [JsonIgnore]
    [IgnoreDbField]
    public bool IncludeParentTables
    {
      get
      {
        return _includeParentTables;
      }
      set
      {
        _includeParentTables = value;
      }
    }

    /// <summary>
    /// Returns null unless IsTableExisting is set. The name has no separator between schema and
    /// table, so schema "dbo" and table "Orders" give "DROP TABLE #MM_dboOrders;". The setter
    /// ignores its value.
    /// </summary>
    [JsonIgnore]
    [IgnoreDbField]
    public string DropTableScript
    {
      get
      {
        string retVal = null;
        try
        {
          if (IsTableExisting)
          {
            retVal = string.Format("DROP TABLE {0};", "#MM_" + TableSchema + TableName);
          }
        }
        catch (Exception ex)
        {
          throw ex;
        }
        return retVal;
      }
      set
      {
        // not used here
      }
    }

    [JsonIgnore]
    [IgnoreDbField]
    public bool IsDeleteRequired
    {
      get
      {
        return _isDeleteRequired;
      }
      set
      {
        _isDeleteRequired = value;
      }
    }

    [JsonIgnore]
    [IgnoreDbField]
    public bool IsInsertRequired
    {
      get
      {
        return _isInsertRequired;
      }
      set
      {
        _isInsertRequired = value;
      }
    }

    [JsonIgnore]
    [IgnoreDbField]
    public bool IsSchemaExisting
    {
      get
      {
        return _isSchemaExisting;
      }
      set
      {
        _isSchemaExisting = value;
      }
    }

    [JsonIgnore]
    [IgnoreDbField]
    public bool IsTableExisting
    {
      get
      {
        return _isTableExisting;
      }
      set
      {
        _isTableExisting = value;
      }
    }

    /// <summary>
    /// True when any of the three *Required flags or any of IncludeIndex, IncludeForeignKeys or
    /// IncludeCheckConstraints is set. IncludeParentTables does not count, so an entry with only
    /// that flag set returns false. The setter ignores its value.
    /// </summary>
    [JsonIgnore]
    [IgnoreDbField]
    public bool IsTableUsedToImport
    {
      get
      {
        bool retVal = false;

        if (_isInsertRequired == true || _isUpdateRequired == true || _isDeleteRequired == true || _includeForeignKeys == true || _includeIndex == true || _includeCheckConstraints == true)
        {
          retVal = true;
        }

        return retVal;
      }
      set
      {
        // do nothing
      }
    }

    [JsonIgnore]
    [IgnoreDbField]
    public bool IsUpdateRequired
    {
      get
      {
        return _isUpdateRequired;
      }
      set
      {
        _isUpdateRequired = value;
      }
    }

    [JsonIgnore]
    [IgnoreDbField]
    public long TableImportOrder
    {
      get
      {
        return _tableImportOrder;
      }
      set
      {
        _tableImportOrder = value;
      }
    }

    #endregion

    #region public functions

    /// <summary>
    /// Takes object values so that raw reader values can be passed in. Returns false for DBNull,
    /// null or empty arguments. Otherwise it compares trimmed values case-sensitively: " dbo " and
    /// "Orders " match dbo.Orders, but "DBO" does not. This entry's own TableSchema and TableName
    /// must not be null, or Trim throws.
    /// </summary>
    public bool CompareToDBInfo(object TableSchema, object TableName)
    {
      bool retVal = false;
      try
      {
        if (TableSchema is DBNull == false && TableName is DBNull == false)
        {
          if (TableSchema != null && TableName != null)
          {
            if (TableSchema.ToString().Length > 0 && TableName.ToString().Length > 0)
            {
              if (this.TableSchema.Trim() == TableSchema.ToString().Trim() && this.TableName.Trim() == TableName.ToString().Trim())
              {
                retVal = true;
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        throw ex;
      }
      return retVal;
    }

    /// <summary>
    /// The IsDisposed flag makes a second call do nothing. Null strings are skipped because
    /// GC.ReRegisterForFinalize throws ArgumentNullException on null.
    /// </summary>
    public void Dispose()
    {
      if (IsDisposed == false)
      {
        GC.ReRegisterForFinalize(_tableID);
        GC.ReRegisterForFinalize(_isSelected);
        GC.ReRegisterForFinalize(_tableSchemaID);
        if (_tableSchema != null)
        {
          GC.ReRegisterForFinalize(_tableSchema);
        }

        if (_tableName != null)
        {
          GC.ReRegisterForFinalize(_tableName);
        }
        GC.ReRegisterForFinalize(_isIndexesExisting);
        GC.ReRegisterForFinalize(_isForeingKeyExisting);
        GC.ReRegisterForFinalize(_isCheckConstraintsExisting);

        if (_selectScript != null)
        {
          GC.ReRegisterForFinalize(_selectScript);
        }
        if (_connectionString != null)
        {
          GC.ReRegisterForFinalize(_connectionString);
        }
        GC.ReRegisterForFinalize(_includeIndex);
        GC.ReRegisterForFinalize(_includeForeignKeys);
        GC.ReRegisterForFinalize(_includeCheckConstraints);
        GC.ReRegisterForFinalize(_includeParentTables);

        GC.ReRegisterForFinalize(_isInsertRequired);
        GC.ReRegisterForFinalize(_isUpdateRequired);
        GC.ReRegisterForFinalize(_isDeleteRequired);
        GC.ReRegisterForFinalize(_isTableExisting);
        GC.ReRegisterForFinalize(_isSchemaExisting);

        GC.ReRegisterForFinalize(_tableImportOrder);

        GC.ReRegisterForFinalize(this);
        IsDisposed = true;
      }
    }

    /// <summary>
    /// Builds one row for the #tblSelectedTables temporary table. A null or empty schema becomes
    /// "dbo", a null table name becomes "", and single quotes are doubled for the SQL literal. For
    /// example, schema null and table "O'Brien" give VALUES ('dbo', 'O''Brien');.
    /// </summary>
    public static string GetSelectedTableInserScript(string TableSchema, string TableName)
    {
      string retVal = null;

      try
      {
        retVal = string.Format("INSERT INTO #tblSelectedTables (TABLE_SCHEMA, TABLE_NAME) VALUES ('{0}', '{1}');",
           string.IsNullOrEmpty(TableSchema) ? "dbo" : TableSchema.Replace("'", "''"),
           string.IsNullOrEmpty(TableName) ? "" : TableName.Replace("'", "''"));
      }
      catch (Exception ex)
      {
        throw ex;
      }
      return retVal;
    }

    /// <summary>
    /// Returns two statements in one batch, a row count aliased QTY and then the rows. A "]" in a
    /// name is doubled so it stays inside the bracket quoting, and ColumnList is inserted
    /// unchanged. For example, schema "dbo", table "a]b" and columns "*" give "SELECT COUNT(*) AS
    /// [QTY] FROM [dbo].[a]]b]; SELECT * FROM [dbo].[a]]b];".
    /// </summary>
    public string GetSelectScript(string ColumnList)
    {
      string retVal = null;

      try
      {
        retVal = string.Format("SELECT COUNT(*) AS [QTY] FROM [{0}].[{1}]; SELECT {2} FROM [{0}].[{1}];",
          TableSchema == null ? null : TableSchema.Replace("]", "]]"),
          TableName == null ? null : TableName.Replace("]", "]]"),
          ColumnList);
      }
      catch (Exception ex)
      {
        throw ex;
      }
      return retVal;
    }

    /// <summary>
    /// There are three outcomes: null if the folder does not exist, an empty list if the folder
    /// exists but Tables.json does not, and otherwise the deserialized list. A null or empty path
    /// falls back to Constants.TemporaryPath. The json variable holds the file path first and the
    /// file text after the read.
    /// </summary>
    public static List<CopyTables> Load(string DestinationPath)
    {
      List<CopyTables> retVal = null;
      string json = null;
      try
      {
        // is dest path set?
        if (string.IsNullOrEmpty(DestinationPath))
        {
          DestinationPath = Constants.TemporaryPath;
        }

        // does the destination path exist?
        if (Directory.Exists(DestinationPath))
        {
          json = Path.Combine(DestinationPath, _defaultFileName);
          // does Tables.json exist?
          if (File.Exists(json))
          {
            // load json from file
            json = File.ReadAllText(json);
            retVal = JsonConvert.DeserializeObject<List<CopyTables>>(json);
          }
          else
          {
            // create empty list
            retVal = new List<CopyTables>();
          }
        }
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        if (string.IsNullOrEmpty(json) == false)
        {
          GC.ReRegisterForFinalize(json);
        }
      }
      return retVal;
    }

    /// <summary>
    /// Creates the folder if needed and overwrites Tables.json with the whole list as a JSON array.
    /// A null list throws in ToJson when it calls ToArray.
    /// </summary>
    public static void Save(List<CopyTables> List, string DestinationPath)
    {
      string jsonFile = null;
      try
      {
        // is dest path set?
        if (string.IsNullOrEmpty(DestinationPath))
        {
          DestinationPath = Constants.TemporaryPath;
        }

        // does the destination path exist?
        if (Directory.Exists(DestinationPath) == false)
        {
          // no, create it
          Directory.CreateDirectory(DestinationPath);
        }

        // write list to file
        jsonFile = Path.Combine(DestinationPath, _defaultFileName);
        File.WriteAllText(jsonFile, ToJson(List));
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        if (string.IsNullOrEmpty(jsonFile) == false)
        {
          GC.ReRegisterForFinalize(jsonFile);
        }
      }
    }

    /// <summary>
    /// Refreshes the three existence flags in order: check constraints, foreign keys, then indexes.
    /// Any exception is swallowed, so flags set before a failure keep their new values and later
    /// flags keep their old ones.
    /// </summary>
    public void ReCheckDependentFiles(string DestinationPath)
    {
      try
      {
        IsCheckConstraintsExisting = CopyCheckConstraints.IsCopyFileExisting(DestinationPath, TableSchema, TableName);
        IsForeingKeyExisting = CopyForeignKeys.IsCopyFileExisting(DestinationPath, TableSchema, TableName);
        IsIndexesExisting = CopyIndexes.IsCopyFileExisting(DestinationPath, TableSchema, TableName);
      }
      catch (Exception)
      {

      }
    }

    /// <summary>
    /// _selectScript is used as a format string with the argument at {0}, so literal braces in the
    /// script must be written as {{ and }}, or string.Format throws FormatException. A null script,
    /// which is what the parameterless constructor leaves, also throws. The DbController is
    /// disposed in finally whether or not the query succeeds.
    /// </summary>
    public List<CopyTables> ToList(string SelectedTablesInsertScript)
    {
      List<CopyTables> retVal = null;
      DbController dbc = null;
      try
      {
        dbc = new DbController(_connectionString);
        retVal = dbc.ToList<CopyTables>(
          string.Format(_selectScript, SelectedTablesInsertScript), new object[0]);
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        if (dbc != null)
        {
          dbc.Dispose();
        }
      }
      return retVal;
    }
    #endregion

    #region private functions

    /// <summary>
    /// Copies the list to an array and serializes that, which produces the JSON array shape Load
    /// reads back into a List&lt;CopyTables&gt;.
    /// </summary>
    static string ToJson(List<CopyTables> List)
    {
      string retVal = null;
      try
      {
        retVal = ToJson(List.ToArray());
      }
      catch (Exception ex)
      {
        throw ex;
      }
      return retVal;
    }

    /// <summary>
    /// Writes only the members not marked JsonIgnore, under their JsonProperty keys where one is
    /// given.
    /// </summary>
    static string ToJson(CopyTables[] List)
    {
      string retVal = null;
      try
      {
        retVal = JsonConvert.SerializeObject(List);
      }
      catch (Exception ex)
      {
        throw ex;
      }
      return retVal;
    }

    #endregion
  }
}
