/*
 * Describes one source-table column for a table copy: the column's schema, type, nullability, key,
 * identity, default and computed details, plus how its data is to be read. Column lists are filled
 * from the database by ToList, or restored from a per-table JSON file by Load, and written back by
 * Save. Static helpers then turn a column list into T-SQL text: a SELECT column list, a
 * collation-discovery query, a CREATE TABLE statement and a parameterised INSERT. Attribute
 * metadata on the properties is collected once in the static constructor into the shared
 * SELECT_FIELDS list.
 */
using MireRex.SSMSTools2016.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace MireRex.SSMSTools2016.SaveFiles.Data
{

    /// <summary>
    /// The JSON attributes decide which properties reach the saved file; the DbField and
    /// IgnoreDbField attributes decide which ones appear in SELECT_FIELDS.
    /// </summary>
    [JsonObject("CopyTablesColumns")]
    public class CopyTablesColumns : IDisposable, IDbDefault
    {

        #region Static Fields and Constants

        /// <summary>
        /// This list is shared by every instance and is filled by the static constructor; the
        /// IDbDefault.SelectFields setter replaces it for all instances at once.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;

        /// <summary>
        /// The file name is built from schema and table joined by dots, so schema "dbo" and table
        /// "Orders" give "dbo.Orders.Columns.json"; Load and Save must use the same format to find
        /// each other's files.
        /// </summary>
        private const string _defaultFileName = "{0}.{1}.Columns.json";

        #endregion

        #region Private Fields

        private bool _isDisposed = false;

        /// <summary>
        /// The select script is used as a format string by ToList, with {0} taking the schema name
        /// and {1} the table name.
        /// </summary>
        private string _selectScript = null;
        private string _connectionString = null;

        /// <summary>
        /// The numeric ids start at -1, and JSON round-trips keep them under short keys such as
        /// "sid" and "tid".
        /// </summary>
        private long _schemaID = -1;
        private string _tableSchema = null;

        private long _tableID = -1;
        private string _tableName = null;

        private long _columnID = -1;
        private string _columnName = null;

        private long _dataTypeSchemaID = -1;
        private string _dataTypeSchemaName = null;

        private long _dataTypeID = -1;
        /// <summary>
        /// This code chooses how GetSelectColumn reads the column: 'y', the starting value, or any
        /// unknown code wraps it in CONVERT(VARBINARY(MAX), ...). The property is JsonIgnore, so
        /// columns restored by Load always come back as 'y'.
        /// </summary>
        private char _copyDataType = 'y';
        private string _dataTypeName = null;
        private string _dataTypeLength = null;
        private bool _isNullable = false;
        private bool _isKey = false;
        private bool _isIdentity = false;
        private bool _isComputed = false;
        private string _defaultValue = null;
        private long _ordinalPosition = 0;
        private string _computedColumnDefinition = null;
        private string _columnCollation = null;
        private bool _isColumnDataTypeUserDefined = false;
        private bool _isColumnDataTypeAssemblyTypeNonMicrosoft = false;

        #endregion

        #region Constructor Methods

        public CopyTablesColumns()
        {

        }

        /// <summary>
        /// ToList needs both values, so build instances that will query the database with this
        /// constructor; the parameterless one leaves both null.
        /// </summary>
        public CopyTablesColumns(string ConnectionString, string SelectScript)
        {
            _connectionString = ConnectionString;
            _selectScript = SelectScript;
        }

        /// <summary>
        /// Runs once per AppDomain before first use and fills SELECT_FIELDS with one
        /// DbFieldAttribute for each property that carries one, tagging each with the property's
        /// name.
        /// </summary>
        static CopyTablesColumns()
        {
            List<PropertyInfo> lPropertyInfo = null;

            try
            {

                if (SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                lPropertyInfo = new List<PropertyInfo>();

                // GetProperties returns only public properties, so the explicitly implemented
                // IDbDefault.SelectFields is never inspected; the order it returns is not
                // guaranteed, so SELECT_FIELDS order should not be relied on.
                lPropertyInfo.AddRange(typeof(CopyTablesColumns).GetProperties());
                if (lPropertyInfo.Count > 0)
                {
                    foreach (PropertyInfo piItem in lPropertyInfo)
                    {
                        object[] oAttribs = piItem.GetCustomAttributes(true);
                        if (oAttribs != null)
                        {
                            foreach (object oAttribute in oAttribs)
                            {
                                // The test is exact type equality, so IgnoreDbFieldAttribute and
                                // any subclass of DbFieldAttribute are not added.
                                if (oAttribute.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)oAttribute);
                                    // The attribute is tagged with the property name right after
                                    // it is added, by indexing the last element of the list.
                                    SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = piItem.Name;
                                }
                            }
                        }
                        GC.ReRegisterForFinalize(lPropertyInfo);
                    }
                }

                GC.ReRegisterForFinalize(lPropertyInfo);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region Public Properties, Contructors and Methods

        [JsonIgnore]
        [IgnoreDbField()]
        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }

        /// <summary>
        /// Hidden from JSON and from the field scan, this exposes the shared static list through
        /// the IDbDefault interface rather than a per-instance copy.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField()]
        List<DbFieldAttribute> IDbDefault.SelectFields
        {
            get { return SELECT_FIELDS; }
            set { SELECT_FIELDS = value; }
        }

        [JsonProperty("sid")]
        [IgnoreDbField()]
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
        /// Schema, table, data-type schema and data-type names are JsonIgnore, so after Load they
        /// are null; GetCreateTableScript and GetInsertTableScript read them for table and type
        /// names.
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
        [IgnoreDbField()]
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

        /// <summary>
        /// The database column is declared as SqlDbType.Int, but the property is a long, so ids up
        /// to the Int range fit with room to spare.
        /// </summary>
        [JsonProperty("cid")]
        [DbField("COLUMN_ID", DataType = System.Data.SqlDbType.Int, IsNullable = false)]
        public long ColumnID
        {
            get
            {
                return _columnID;
            }
            set
            {
                _columnID = value;
            }
        }

        [JsonProperty("cn")]
        [DbField("COLUMN_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
        public string ColumnName
        {
            get
            {
                return _columnName;
            }
            set
            {
                _columnName = value;
            }
        }

        [JsonProperty("dtsid")]
        [IgnoreDbField()]
        public long DataTypeSchemaID
        {
            get
            {
                return _dataTypeSchemaID;
            }
            set
            {
                _dataTypeSchemaID = value;
            }
        }

        [JsonIgnore]
        [DbField("DATA_TYPE_SCHEMA", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
        public string DataTypeSchemaName
        {
            get
            {
                return _dataTypeSchemaName;
            }
            set
            {
                _dataTypeSchemaName = value;
            }
        }

        [JsonProperty("dtid")]
        [IgnoreDbField()]
        public long DataTypeID
        {
            get
            {
                return _dataTypeID;
            }
            set
            {
                _dataTypeID = value;
            }
        }


        /// <summary>
        /// Recognised codes are 'b', 'n', 'd', 's' and 'y' in GetSelectColumn; GetCreateTableScript
        /// also checks for 's' to choose a length over a precision and scale for user-defined
        /// types.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField()]
        public char CopyDataType
        {
            get
            {
                return _copyDataType;
            }
            set
            {
                _copyDataType = value;
            }
        }

        [JsonIgnore]
        [DbField("DATA_TYPE", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
        public string DataTypeName
        {
            get
            {
                return _dataTypeName;
            }
            set
            {
                _dataTypeName = value;
            }
        }

        /// <summary>
        /// Stored as text so the script can place it between parentheses as is, for example "50"
        /// giving [sys].[varchar](50), or "18, 2".
        /// </summary>
        [JsonProperty("dtl")]
        [DbField("DATA_TYPE_LENGTH", DataType = System.Data.SqlDbType.VarChar, IsNullable = true, DefaultValue = "")]
        public string DataTypeLength
        {
            get
            {
                return _dataTypeLength;
            }
            set
            {
                _dataTypeLength = value;
            }
        }

        [JsonProperty("in")]
        [DbField("IS_NULLABLE", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsNullable
        {
            get
            {
                return _isNullable;
            }
            set
            {
                _isNullable = value;
            }
        }

        [JsonProperty("ik")]
        [DbField("IS_KEY", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsKey
        {
            get
            {
                return _isKey;
            }
            set
            {
                _isKey = value;
            }
        }

        [JsonProperty("iid")]
        [DbField("IS_IDENTITY", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsIdentity
        {
            get
            {
                return _isIdentity;
            }
            set
            {
                _isIdentity = value;
            }
        }

        [JsonProperty("ic")]
        [DbField("IS_COMPUTED", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsComputed
        {
            get
            {
                return _isComputed;
            }
            set
            {
                _isComputed = value;
            }
        }

        [JsonProperty("dv")]
        [DbField("COLUMN_DEFAULT", DataType = System.Data.SqlDbType.VarChar, IsNullable = true, DefaultValue = "")]
        public string DefaultValue
        {
            get
            {
                return _defaultValue;
            }
            set
            {
                _defaultValue = value;
            }
        }

        /// <summary>
        /// Kept and saved with each column, but the script builders here emit columns in list
        /// order, not by this position.
        /// </summary>
        [JsonProperty("op")]
        [DbField("ORDINAL_POSITION", DataType = System.Data.SqlDbType.Int, IsNullable = true, DefaultValue = 0)]
        public long OrdinalPosition
        {
            get
            {
                return _ordinalPosition;
            }
            set
            {
                _ordinalPosition = value;
            }
        }

        [JsonProperty("ccd")]
        [DbField("COMPUTED_COLUMN_DEFINITION", DataType = System.Data.SqlDbType.VarChar, IsNullable = true, DefaultValue = "")]
        public string ComputedColumnDefinition
        {
            get
            {
                return _computedColumnDefinition;
            }
            set
            {
                _computedColumnDefinition = value;
            }
        }

        [JsonIgnore]
        [IgnoreDbField()]
        public string ColumnCollation
        {
            get
            {
                return _columnCollation;
            }
            set
            {
                _columnCollation = value;
            }
        }

        /// <summary>
        /// Gives the COLLATE clause that GetCreateTableScript uses for a new permanent table; the
        /// setter discards any value so the getter always derives it.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField()]
        public string ColumnCollationScript
        {
            get
            {
                string sReturn = null;

                // The clause is left out for an empty collation, an XML column or a user-defined
                // type. For example, collation "Latin1_General_CI_AS" on a varchar column gives "
                // COLLATE Latin1_General_CI_AS". DataTypeName must be set whenever a collation is
                // present, because it is upper-cased here.
                if (!string.IsNullOrEmpty(_columnCollation) && DataTypeName.ToUpper().Trim() != "XML" && !IsColumnDataTypeUserDefined)
                {
                    sReturn = $" COLLATE {_columnCollation}";
                }
                else
                {
                    sReturn = "";
                }
                return sReturn;
            }
            set { }
        }

        /// <summary>
        /// When the target is a temporary table, this flag makes GetCreateTableScript swap the type
        /// for its base type from the DataTypes list.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField()]
        public bool IsColumnDataTypeUserDefined
        {
            get
            {
                return _isColumnDataTypeUserDefined;
            }
            set
            {
                _isColumnDataTypeUserDefined = value;
            }
        }

        [JsonIgnore]
        [IgnoreDbField()]
        public bool IsColumnDataTypeAssemblyTypeNonMicrosoft
        {
            get
            {
                return _isColumnDataTypeAssemblyTypeNonMicrosoft;
            }
            set
            {
                _isColumnDataTypeAssemblyTypeNonMicrosoft = value;
            }
        }

        /// <summary>
        /// Runs its body only once, guarded by IsDisposed.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                // Value-type fields are boxed for this call and so are never null, which is why
                // only the reference fields are null-checked; GC.ReRegisterForFinalize throws
                // ArgumentNullException when given null.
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

                GC.ReRegisterForFinalize(_columnID);

                if (_columnName != null)
                {
                    GC.ReRegisterForFinalize(_columnName);
                }

                GC.ReRegisterForFinalize(_dataTypeID);
                GC.ReRegisterForFinalize(_copyDataType);

                if (_dataTypeName != null)
                {
                    GC.ReRegisterForFinalize(_dataTypeName);
                }

                if (_dataTypeLength != null)
                {
                    GC.ReRegisterForFinalize(_dataTypeLength);
                }

                GC.ReRegisterForFinalize(_isNullable);
                GC.ReRegisterForFinalize(_isKey);
                GC.ReRegisterForFinalize(_isIdentity);
                GC.ReRegisterForFinalize(_isComputed);

                if (_defaultValue != null)
                {
                    GC.ReRegisterForFinalize(_defaultValue);
                }

                GC.ReRegisterForFinalize(_ordinalPosition);

                if (_computedColumnDefinition != null)
                {
                    GC.ReRegisterForFinalize(_computedColumnDefinition);
                }

                if (_selectScript != null)
                {
                    GC.ReRegisterForFinalize(_selectScript);
                }

                if (_connectionString != null)
                {
                    GC.ReRegisterForFinalize(_connectionString);
                }

                if (_columnCollation != null)
                {
                    GC.ReRegisterForFinalize(_columnCollation);
                }

                GC.ReRegisterForFinalize(_dataTypeSchemaID);

                if (_dataTypeSchemaName != null)
                {
                    GC.ReRegisterForFinalize(_dataTypeSchemaName);
                }

                GC.ReRegisterForFinalize(_isColumnDataTypeUserDefined);
                GC.ReRegisterForFinalize(_isColumnDataTypeAssemblyTypeNonMicrosoft);

                // The instance itself is passed last, after each field has been handled.
                GC.ReRegisterForFinalize(this);

                // Setting the flag last means a second Dispose call does nothing.
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Joins the select expressions for all columns with commas and no spaces. For example, A
        /// with 'y' and B with 'd' give "CONVERT(VARBINARY(MAX), [A]) AS [A],CONVERT(DATETIME2,
        /// [B]) AS [B]". An empty list gives "".
        /// </summary>
        public static string GetColumnList(List<CopyTablesColumns> Columns)
        {
            StringBuilder sbColumnsList = null;

            try
            {
                sbColumnsList = new StringBuilder();
                foreach (CopyTablesColumns ctcItem in Columns)
                {
                    // A comma goes in only once the builder already holds text, so the first
                    // column has no leading separator.
                    if (sbColumnsList.ToString().Trim().Length > 0)
                    {
                        sbColumnsList.Append(",");
                    }
                    // Because CopyDataType is not saved to JSON, a list from Load produces
                    // VARBINARY(MAX) conversions for every column.
                    sbColumnsList.Append(GetSelectColumn(ctcItem.ColumnName, ctcItem.CopyDataType));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (sbColumnsList == null)
                {
                    sbColumnsList = new StringBuilder();
                }
            }

            return sbColumnsList.ToString();
        }

        public static string[] GetCollationDiscoveryColumnScript(List<CopyTablesColumns> Columns)
        {
            string[] lsReturn = null;
            StringBuilder sbRowColumns = null;
            StringBuilder sbRowUnion = null;

            try
            {
                sbRowColumns = new StringBuilder();
                sbRowUnion = new StringBuilder();
                foreach (CopyTablesColumns ctcItem in Columns)
                {
                    if (sbRowColumns.ToString().Trim().Length > 0)
                    {
                        sbRowColumns.Append(", ");
                    }

                    if (sbRowUnion.ToString().Trim().Length > 0)
                    {
                        sbRowUnion.Append("UNION ");
                    }

                    // Single quotes are doubled so the name stays a valid T-SQL literal, for
                    // example O'Brien becomes 'O''Brien'. A null name becomes an empty literal ''.
                    string sQuotedName = (ctcItem.ColumnName == null) ? null : ctcItem.ColumnName.Replace("'", "''");
                    sbRowColumns.Append($"'{sQuotedName}'");
                    // Each row ends in CRLF, and later rows are prefixed with "UNION ", so two
                    // columns A and B give "SELECT 'A' ...\r\nUNION SELECT 'B' ...\r\n".
                    sbRowUnion.Append($"SELECT '{sQuotedName}' AS [COLUMN_NAME], @dbCollation AS [COLLATION_NAME]\r\n");
                }

                // An empty list still yields usable SQL: "''" as the name list and a single row
                // with an empty column name.
                lsReturn = new string[]
                    {
                        (sbRowColumns.ToString().Length == 0) ? "''" : sbRowColumns.ToString(),
                        (sbRowUnion.ToString().Length == 0) ? "SELECT '' AS [COLUMN_NAME], @dbCollation AS [COLLATION_NAME]" : sbRowUnion.ToString(),
                    };
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (sbRowColumns != null)
                {
                    GC.ReRegisterForFinalize(sbRowColumns);
                }

                if (sbRowUnion != null)
                {
                    GC.ReRegisterForFinalize(sbRowUnion);
                }
            }

            return lsReturn;
        }

        /// <summary>
        /// Builds a CREATE TABLE statement in one of two modes. When IsTableExisting is true, it
        /// targets the temporary table #MM_ followed by the schema and table name, omits computed
        /// columns and resolves special types. When it is false, it recreates [schema].[table] with
        /// computed columns as AS (...) expressions. DataTypes must be given when IsTableExisting
        /// is true and any column has a user-defined type.
        /// </summary>
        public static string GetCreateTableScript(List<CopyTablesColumns> Columns, bool IsTableExisting, List<DataType> DataTypes = null)
        {
            bool bIsFirstItem = true;
            bool bExists = false;
            StringBuilder sbTable = null;

            try
            {
                sbTable = new StringBuilder();

                foreach (CopyTablesColumns ctcItem in Columns)
                {
                    // Only the first pass finds the builder empty, so the first column in the list
                    // supplies the table name even when it is computed and skipped.
                    if (sbTable.ToString().Trim().Length == 0)
                    {
                        if (IsTableExisting)
                        {
                            // Schema and table are joined with no separator, so dbo and Orders
                            // give #MM_dboOrders; bExists then stays true for the rest of the
                            // loop.
                            sbTable.AppendFormat("CREATE TABLE {0}(\r\n", $"#MM_{ctcItem.TableSchema}{ctcItem.TableName}");
                            bExists = true;
                        }
                        else
                        {
                            sbTable.AppendFormat("CREATE TABLE {0}(\r\n", $"[{ctcItem.TableSchema}].[{ctcItem.TableName}]");

                        }
                    }


                    // Computed columns are written only for the permanent table; in temporary mode
                    // they are skipped entirely and take no comma.
                    if (!ctcItem.IsComputed || (!bExists && ctcItem.IsComputed))
                    {
                        // bIsFirstItem, rather than the builder's length, decides the comma,
                        // because the builder already holds the CREATE header before the first
                        // column.
                        if (sbTable.ToString().Trim().Length > 0 && !bIsFirstItem)
                        {
                            sbTable.Append(",\r\n");
                        }

                        sbTable.AppendFormat("\t[{0}] ", ctcItem.ColumnName);

                        if (!ctcItem.IsComputed)
                        {
                            if (bExists && ctcItem.IsColumnDataTypeUserDefined)
                            {

                                // The column gets one type text for each entry in DataTypes whose
                                // DataTypeID matches this column's DataTypeID.
                                List<DataType> lDataType = DataTypes.FindAll((DataType dtItem) => dtItem.DataTypeID == ctcItem.DataTypeID);

                                foreach (DataType dtItem in lDataType)
                                {
                                    // A base type with a length or precision gets parentheses.
                                    // Code 's' uses the character length, for example
                                    // [nvarchar](50); any other code uses precision and scale, for
                                    // example [decimal](18, 2).
                                    if (!string.IsNullOrEmpty(dtItem.BaseCharacterMaxLenght) || !string.IsNullOrEmpty(dtItem.BaseNumericPrecision))
                                    {
                                        sbTable.AppendFormat("[{0}]({1})", 
                                                            dtItem.BasedDataType, 
                                                            (ctcItem.CopyDataType == 's') ?
                                                            dtItem.BaseCharacterMaxLenght :
                                                            $"{dtItem.BaseNumericPrecision}, {dtItem.BaseNumericScale}");
                                    }
                                    else
                                    {
                                        sbTable.AppendFormat("[{0}]", dtItem.BasedDataType);
                                    }
                                }
                            }
                            else if (bExists && ctcItem.IsColumnDataTypeAssemblyTypeNonMicrosoft)
                            {
                                // In temporary mode, a column whose assembly type is flagged
                                // non-Microsoft is declared as [sys].[VARBINARY](MAX).
                                sbTable.AppendFormat("[{0}].[{1}]({2})", "sys", "VARBINARY", "MAX");
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(ctcItem.DataTypeLength))
                                {
                                    // Otherwise the source schema and type are used as is, for
                                    // example [sys].[varchar](100), or [sys].[int] when the length
                                    // is empty.
                                    sbTable.AppendFormat("[{0}].[{1}]({2})", ctcItem.DataTypeSchemaName, ctcItem.DataTypeName, ctcItem.DataTypeLength);
                                }
                                else
                                {
                                    sbTable.AppendFormat("[{0}].[{1}]", ctcItem.DataTypeSchemaName, ctcItem.DataTypeName);
                                }
                            }

                            // Identity columns never get a DEFAULT clause, and a default made only
                            // of whitespace is also dropped.
                            if (!string.IsNullOrEmpty(ctcItem.DefaultValue) && !ctcItem.IsIdentity)
                            {
                                if (ctcItem.DefaultValue.Trim().Length > 0)
                                {
                                    sbTable.AppendFormat(" DEFAULT {0}", ctcItem.DefaultValue);
                                }
                            }

                            if (ctcItem.IsIdentity)
                            {
                                // The identity is always declared with seed 1 and increment 1.
                                // Rows keep their source values because GetInsertTableScript turns
                                // on IDENTITY_INSERT.
                                sbTable.Append(" IDENTITY(1, 1)");
                            }


                            // A new permanent table uses ColumnCollationScript, which also skips
                            // user-defined types. The temporary table applies any collation except
                            // on XML columns, and DataTypeName must be set there when a collation
                            // is present.
                            if (!bExists)
                            {
                                sbTable.Append($"{ctcItem.ColumnCollationScript}");
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(ctcItem.ColumnCollation) && ctcItem.DataTypeName.ToUpper().Trim() != "XML")
                                {
                                    sbTable.AppendFormat(" COLLATE {0} ", ctcItem.ColumnCollation);
                                }
                            }

                            // The clause order per column is type, DEFAULT, IDENTITY, COLLATE,
                            // then NULL or NOT NULL. For example, an identity int key gives
                            // "\t[Id] [sys].[int] IDENTITY(1, 1) NOT NULL".
                            if (ctcItem.IsNullable)
                            {
                                sbTable.Append(" NULL");
                            }
                            else
                            {
                                sbTable.Append(" NOT NULL");
                            }
                        }
                        else
                        {
                            sbTable.AppendFormat(" AS ({0})", ctcItem.ComputedColumnDefinition);
                        }
                        bIsFirstItem = false;
                    }
                }

                // The closing parenthesis is always appended, so an empty column list yields just
                // "\r\n);".
                sbTable.Append("\r\n);");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (sbTable == null)
                {
                    sbTable = new StringBuilder();
                }

                GC.ReRegisterForFinalize(bExists);
            }

           return  sbTable.ToString();
        }

        public static string GetInsertTableScript(List<CopyTablesColumns> Columns, bool IsTableExisting)
        {
            string sReturn = null;
            StringBuilder sbTableInsert = null;
            StringBuilder sbParametersInsert = null;
            bool bHasIdentity = false;
            string sIdentityInsertStart = null;
            string sIdentityInsertEnd = null;
            bool bIsFirstItem = true;

            try
            {
                sbTableInsert = new StringBuilder();
                sbParametersInsert = new StringBuilder();
                // This checks every column, computed ones included, so any identity column in the
                // list causes the SET IDENTITY_INSERT wrapping.
                bHasIdentity = Columns.Exists(item => item.IsIdentity);

                foreach (CopyTablesColumns ctcItem in Columns)
                {
                    if (sbTableInsert.ToString().Trim().Length == 0)
                    {
                        if (IsTableExisting)
                        {
                            if (bHasIdentity)
                            {
                                // Both ON and OFF statements are built from the first column's
                                // table name, the same one used for the INSERT target.
                                sIdentityInsertStart = string.Format(" SET IDENTITY_INSERT {0} {1};\r\n\r\n", $"#MM_{ctcItem.TableSchema}{ctcItem.TableName}", "ON");
                                sIdentityInsertEnd = string.Format(" SET IDENTITY_INSERT {0} {1};\r\n\r\n", $"#MM_{ctcItem.TableSchema}{ctcItem.TableName}", "OFF");
                            }

                            sbTableInsert.AppendFormat("INSERT INTO {0}(", $"#MM_{ctcItem.TableSchema}{ctcItem.TableName}");
                        }
                        else
                        {
                            if (bHasIdentity)
                            {
                                sIdentityInsertStart = string.Format(" SET IDENTITY_INSERT {0} {1};\r\n\r\n", $"[{ctcItem.TableSchema}].[{ctcItem.TableName}]", "ON");
                                sIdentityInsertEnd = string.Format(" SET IDENTITY_INSERT {0} {1};\r\n\r\n", $"[{ctcItem.TableSchema}].[{ctcItem.TableName}]", "OFF");
                            }

                            sbTableInsert.AppendFormat("INSERT INTO {0}(", $"[{ctcItem.TableSchema}].[{ctcItem.TableName}]");
                        }
                    }

                    if (!ctcItem.IsComputed)
                    {
                        if (sbTableInsert.ToString().Trim().Length > 0 && !bIsFirstItem)
                        {
                            sbTableInsert.Append(", ");
                        }

                        // Column names get a trailing space and are joined with ", ", which is why
                        // the text is trimmed before ")" is appended below.
                        sbTableInsert.AppendFormat("[{0}] ", ctcItem.ColumnName);

                        if (sbParametersInsert.ToString().Trim().Length > 0)
                        {
                            sbParametersInsert.Append(", ");
                        }

                        // A column named "First Name" is bound as @MM_First_Name.
                        sbParametersInsert.AppendFormat("@MM_{0} ", ctcItem.ColumnName.Replace(" ", "_"));

                        bIsFirstItem = false;
                    }
                }

                // Two columns, Id (identity) and First Name, on [dbo].[T] give " SET
                // IDENTITY_INSERT [dbo].[T] ON;" then "INSERT INTO [dbo].[T]([Id] , [First
                // Name])\r\n VALUES (@MM_Id , @MM_First_Name);" then the OFF statement.
                if (!bHasIdentity)
                {
                    sReturn = sbTableInsert.ToString().Trim() + ")\r\n VALUES (" + sbParametersInsert.ToString().Trim() + ");";
                }
                else
                {
                    sReturn = sIdentityInsertStart + sbTableInsert.ToString().Trim() + ")\r\n VALUES (" + sbParametersInsert.ToString().Trim() + ");\r\n\r\n" + sIdentityInsertEnd;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (sbTableInsert != null)
                {
                    GC.ReRegisterForFinalize(sbTableInsert);
                }

                if (sbParametersInsert != null)
                {
                    GC.ReRegisterForFinalize(sbParametersInsert);
                }

                if (sIdentityInsertStart != null)
                {
                    GC.ReRegisterForFinalize(sIdentityInsertStart);
                }

                if (sIdentityInsertEnd != null)
                {
                    GC.ReRegisterForFinalize(sIdentityInsertEnd);
                }

                GC.ReRegisterForFinalize(bHasIdentity);
            }

            return sReturn;
        }

        /// <summary>
        /// Reads the column list that Save wrote for a schema and table. It returns null when the
        /// directory does not exist and an empty list when the file does not exist. Only the
        /// JsonProperty members are restored; all JsonIgnore properties keep their starting values.
        /// </summary>
        public static List<CopyTablesColumns> Load(string DestinationPath, string TableSchema, string TableName)
        {
            List<CopyTablesColumns> lColumns = null;
            string sFile = null;

            try
            {
                // An empty or null path falls back to Constants.TemporaryPath, the same fallback
                // Save uses, so the two stay paired.
                if (string.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (System.IO.Directory.Exists(DestinationPath))
                {
                    sFile = System.IO.Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
                    if (System.IO.File.Exists(sFile))
                    {
                        // sFile is reused here: it first holds the path and then the file's JSON
                        // text.
                        sFile = System.IO.File.ReadAllText(sFile);
                        lColumns = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CopyTablesColumns>>(sFile);
                    }
                    else
                    {
                        lColumns = new List<CopyTablesColumns>();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(sFile))
                {
                    GC.ReRegisterForFinalize(sFile);
                }
            }

            return lColumns;
        }

        /// <summary>
        /// Writes the list as a JSON array to the schema- and table-named file, creating the
        /// directory if needed and overwriting any existing file. The ignored properties are not
        /// written, so Load cannot restore them.
        /// </summary>
        public static void Save(List<CopyTablesColumns> List, string DestinationPath, string TableSchema, string TableName)
        {
            string sFile = null;
            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (!System.IO.Directory.Exists(DestinationPath))
                {
                    System.IO.Directory.CreateDirectory(DestinationPath);
                }

                sFile = System.IO.Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
                System.IO.File.WriteAllText(sFile, ToJson(List));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(sFile))
                {
                    GC.ReRegisterForFinalize(sFile);
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs the select script given to the constructor against the stored connection and maps
        /// the rows into new instances through DbController, which is disposed in every case.
        /// Instances built with the parameterless constructor have no script or connection string
        /// for this.
        /// </summary>
        public List<CopyTablesColumns> ToList(string TableSchema, string TableName)
        {
            List<CopyTablesColumns> lTVCItems = null;
            DbController dbController = null;

            try
            {
                dbController = new DbController(_connectionString);
                // Quotes in the names are doubled before they are placed into the script, so
                // schema O'Hara becomes O''Hara inside a quoted literal. A null name formats as an
                // empty string.
                lTVCItems = dbController.ToList<CopyTablesColumns>(string.Format(_selectScript, TableSchema?.Replace("'", "''"), TableName?.Replace("'", "''")));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbController != null)
                {
                    dbController.Dispose();
                }
            }

            return lTVCItems;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Maps a column to its SELECT expression by its copy code. 'b', 'n' and 's' select the
        /// column as is; 'd' converts it to DATETIME2; 'y' and any other code convert it to
        /// VARBINARY(MAX). The converted forms keep the original name through an AS alias.
        /// </summary>
        private static string GetSelectColumn(string ColumnName, char CopyDataType)
        {
            int iResult = -1;
            string sReturn = null;

            try
            {
                switch (CopyDataType)
                {
                    case 'b':
                    case 'n':
                        {
                            sReturn = $"[{ColumnName}]";
                            break;
                        }
                    case 'd':
                        {
                            sReturn = $"CONVERT(DATETIME2, [{ColumnName}]) AS [{ColumnName}]";
                            break;
                        }
                    case 's':
                        {
                            sReturn = $"[{ColumnName}]";
                            break;
                        }
                    case 'y':
                    default:
                        {
                            sReturn = $"CONVERT(VARBINARY(MAX), [{ColumnName}]) AS [{ColumnName}]";
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                GC.ReRegisterForFinalize(iResult);
            }

            return sReturn;
        }

        /// <summary>
        /// Converts the list to an array and serialises it with Newtonsoft.Json; only members
        /// marked with JsonProperty are written.
        /// </summary>
        private static string ToJson(List<CopyTablesColumns> List)
        {
            string sReturn = null;

            try
            {
                sReturn = ToJson(List.ToArray());
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return sReturn;
        }

        private static string ToJson(CopyTablesColumns[] List)
        {
            string sReturn = null;

            try
            {
                sReturn = Newtonsoft.Json.JsonConvert.SerializeObject(List);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return sReturn;
        }

        #endregion

    }
}
