/*
 * Describes one SQL Server table column, fills it from a metadata query, stores lists of columns
 * as JSON, and turns such lists into T-SQL for copying a table's data. The static constructor
 * records each DbFieldAttribute once, with its property name, in SELECT_FIELDS, and the database
 * layer maps result rows through it. Save writes a list to a per-table JSON file and Load reads it
 * back, but only properties not marked JsonIgnore are written; TableSchema, TableName,
 * DataTypeName and CopyDataType come back at their defaults. The static script builders read the
 * list in order and emit a SELECT column list, collation-discovery fragments, a CREATE TABLE and a
 * parameterized INSERT, aimed at either the named table or a #MM_ temporary table.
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
    /// <summary>
    /// Each instance is one column. A DbFieldAttribute property takes the query result column it
    /// names, and an IgnoreDbField property keeps its field default unless code or JSON sets it.
    /// </summary>
    [JsonObject("CopyTablesColumns")]
    public class CopyTablesColumns : IDisposable, IDbDefault
    {
        /// <summary>
        /// Filled by the static constructor and shared by every instance. Assigning through
        /// IDbDefault.SelectFields replaces it for all later mappings as well.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;
        /// <summary>
        /// Formatted with schema, then table, so dbo and Orders give dbo.Orders.Columns.json. Load
        /// and Save both use this pattern, which is how each finds the other's file.
        /// </summary>
        private const string _defaultFileName = "{0}.{1}.Columns.json";

        /// <summary>
        /// Runs once, before the type is first used. Reflection does not promise any order from
        /// GetProperties, so the order of SELECT_FIELDS is whatever the runtime returns.
        /// </summary>
        static CopyTablesColumns()
        {
            List<PropertyInfo> props = null;
            try 
            {
                if (SELECT_FIELDS == null)
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                props = new List<PropertyInfo>();
                props.AddRange(typeof(CopyTablesColumns).GetProperties());
                if (props.Count > 0)
                {
                    foreach (PropertyInfo pi in props)
                    {
                        object[] objAttrs = pi.GetCustomAttributes(true);
                        if (objAttrs != null)
                        {
                            foreach (object objAttr in objAttrs)
                            {
                                // This is an exact type comparison, so a property that carries
                                // only IgnoreDbField adds no entry here.
                                if (objAttr.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)objAttr);
                                    // Stores which property the attribute sits on, so a row's
                                    // named column can be written into that property.
                                    SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = pi.Name;
                                }
                            }
                        }
                        GC.ReRegisterForFinalize(props);
                    }
                }
                GC.ReRegisterForFinalize(props);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private bool _isDisposed = false;
        private string _selectScript = null;
        private string _connectionString = null;
        /// <summary>
        /// The ID fields start at -1. The class never assigns -1 itself, so an ID still at -1 has
        /// not been set from the query or JSON.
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
        /// 'y' is the default copy type. GetSelectColumn treats it, like any letter it does not
        /// list, as a VARBINARY(MAX) conversion.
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

        /// <summary>
        /// Json.NET uses this constructor in Load. An instance built this way has no connection
        /// string or select script, so ToList has nothing to run.
        /// </summary>
        public CopyTablesColumns()
        {
        }

        /// <summary>
        /// Only this constructor supplies what ToList needs. The instance's own column properties
        /// keep their defaults.
        /// </summary>
        public CopyTablesColumns(string ConnectionString, string SelectScript)
        {
            _connectionString = ConnectionString;
            _selectScript = SelectScript;
        }

        #region Properties

        [IgnoreDbField()]
        [JsonIgnore]
        public bool IsDisposed
        {
            get { return this._isDisposed; }
            private set { this._isDisposed = value; }
        }

        /// <summary>
        /// The setter replaces the shared static list, not a per-instance copy.
        /// </summary>
        [IgnoreDbField()]
        [JsonIgnore()]
        List<DbFieldAttribute> IDbDefault.SelectFields
        {
            get { return SELECT_FIELDS; }
            set { SELECT_FIELDS = value; }
        }

        [IgnoreDbField()]
        [JsonProperty("sid")]
        public long SchemaID
        {
            get { return this._schemaID; }
            set { this._schemaID = value; }
        }

        /// <summary>
        /// Read from the query but not saved to JSON, so a list from Load has a null schema. Both
        /// script builders take the target table name from the first column's TableSchema and
        /// TableName.
        /// </summary>
        [DbFieldAttribute("TABLE_SCHEMA", IsNullable = false, DataType = SqlDbType.VarChar)]
        [JsonIgnore()]
        public string TableSchema
        {
            get { return this._tableSchema; }
            set { this._tableSchema = value; }
        }

        [IgnoreDbField()]
        [JsonProperty("tid")]
        public long TableID
        {
            get { return this._tableID; }
            set { this._tableID = value; }
        }

        [DbFieldAttribute("TABLE_NAME", IsNullable = false, DataType = SqlDbType.VarChar)]
        [JsonIgnore()]
        public string TableName
        {
            get { return this._tableName; }
            set { this._tableName = value; }
        }

        [DbFieldAttribute("COLUMN_ID", IsNullable = false, DataType = SqlDbType.Int)]
        [JsonProperty("cid")]
        public long ColumnID
        {
            get { return this._columnID; }
            set { this._columnID = value; }
        }

        [DbFieldAttribute("COLUMN_NAME", IsNullable = false, DataType = SqlDbType.VarChar)]
        [JsonProperty("cn")]
        public string ColumnName
        {
            get { return this._columnName; }
            set { this._columnName = value; }
        }

        [IgnoreDbField()]
        [JsonProperty("dtsid")]
        public long DataTypeSchemaID
        {
            get { return this._dataTypeSchemaID; }
            set { this._dataTypeSchemaID = value; }
        }

        [DbFieldAttribute("DATA_TYPE_SCHEMA", IsNullable = false, DataType = SqlDbType.VarChar)]
        [JsonIgnore()]
        public string DataTypeSchemaName
        {
            get { return this._dataTypeSchemaName; }
            set { this._dataTypeSchemaName = value; }
        }

        [IgnoreDbField()]
        [JsonProperty("dtid")]
        public long DataTypeID
        {
            get { return this._dataTypeID; }
            set { this._dataTypeID = value; }
        }

        /// <summary>
        /// In GetSelectColumn this letter picks the SELECT conversion. In GetCreateTableScript, 's'
        /// picks a user-defined type's base character length, and any other letter picks precision
        /// and scale. It is neither read from the query nor saved, so it stays 'y' unless a caller
        /// sets it.
        /// </summary>
        [IgnoreDbField()]
        [JsonIgnore()]
        public char CopyDataType
        {
            get { return this._copyDataType; }
            set { this._copyDataType = value; }
        }

        [DbFieldAttribute("DATA_TYPE", IsNullable = false, DataType = SqlDbType.VarChar)]
        [JsonIgnore()]
        public string DataTypeName
        {
            get { return this._dataTypeName; }
            set { this._dataTypeName = value; }
        }

        /// <summary>
        /// GetCreateTableScript appends this value in parentheses after the type name. An empty or
        /// null value writes the type with no length.
        /// </summary>
        [DbFieldAttribute("DATA_TYPE_LENGTH", IsNullable = true, DataType = SqlDbType.VarChar, DefaultValue = "")]
        [JsonProperty("dtl")]
        public string DataTypeLength
        {
            get { return this._dataTypeLength; }
            set { this._dataTypeLength = value; }
        }

        [DbFieldAttribute("IS_NULLABLE", IsNullable = true, DataType = SqlDbType.Bit, DefaultValue = false)]
        [JsonProperty("in")]
        public bool IsNullable
        {
            get { return this._isNullable; }
            set { this._isNullable = value; }
        }

        [DbFieldAttribute("IS_KEY", IsNullable = true, DataType = SqlDbType.Bit, DefaultValue = false)]
        [JsonProperty("ik")]
        public bool IsKey
        {
            get { return this._isKey; }
            set { this._isKey = value; }
        }

        [DbFieldAttribute("IS_IDENTITY", IsNullable = true, DataType = SqlDbType.Bit, DefaultValue = false)]
        [JsonProperty("iid")]
        public bool IsIdentity
        {
            get { return this._isIdentity; }
            set { this._isIdentity = value; }
        }

        [DbFieldAttribute("IS_COMPUTED", IsNullable = true, DataType = SqlDbType.Bit, DefaultValue = false)]
        [JsonProperty("ic")]
        public bool IsComputed
        {
            get { return this._isComputed; }
            set { this._isComputed = value; }
        }

        [DbFieldAttribute("COLUMN_DEFAULT", IsNullable = true, DataType = SqlDbType.VarChar, DefaultValue = "")]
        [JsonProperty("dv")]
        public string DefaultValue
        {
            get { return this._defaultValue; }
            set { this._defaultValue = value; }
        }

        /// <summary>
        /// The script builders never read this value; they emit columns in list order.
        /// </summary>
        [DbFieldAttribute("ORDINAL_POSITION", IsNullable = true, DataType = SqlDbType.Int, DefaultValue = 0)]
        [JsonProperty("op")]
        public long OrdinalPosition
        {
            get { return this._ordinalPosition; }
            set { this._ordinalPosition = value; }
        }

        [DbFieldAttribute("COMPUTED_COLUMN_DEFINITION", IsNullable = true, DataType = SqlDbType.VarChar, DefaultValue = "")]
        [JsonProperty("ccd")]
        public string ComputedColumnDefinition
        {
            get { return this._computedColumnDefinition; }
            set { this._computedColumnDefinition = value; }
        }

        /// <summary>
        /// Not filled by the query and not saved. It feeds ColumnCollationScript and the
        /// temporary-table branch of GetCreateTableScript.
        /// </summary>
        [IgnoreDbField()]
        [JsonIgnore()]
        public string ColumnCollation
        {
            get { return this._columnCollation; }
            set { this._columnCollation = value; }
        }

        /// <summary>
        /// Returns " COLLATE name" only when a collation is set, the type is not XML and the type
        /// is not user-defined. For example, Latin1_General_CI_AS on a varchar gives " COLLATE
        /// Latin1_General_CI_AS". Otherwise it returns an empty string, never null.
        /// </summary>
        [IgnoreDbField()]
        [JsonIgnore()]
        public string ColumnCollationScript
        {
            get
            {
                string result = null;
                // DataTypeName is evaluated only once a collation is present, so it must be
                // non-null for any column that has a collation.
                if (!String.IsNullOrEmpty(_columnCollation) && DataTypeName.ToUpper().Trim() != "XML" && !IsColumnDataTypeUserDefined)
                    result = " COLLATE " + _columnCollation;
                else
                    result = "";
                return result;
            }
            // Assignments have no effect; the value is always computed from the current fields.
            set
            {
            }
        }

        [IgnoreDbField()]
        [JsonIgnore()]
        public bool IsColumnDataTypeUserDefined
        {
            get { return this._isColumnDataTypeUserDefined; }
            set { this._isColumnDataTypeUserDefined = value; }
        }

        [IgnoreDbField()]
        [JsonIgnore()]
        public bool IsColumnDataTypeAssemblyTypeNonMicrosoft
        {
            get { return this._isColumnDataTypeAssemblyTypeNonMicrosoft; }
            set { this._isColumnDataTypeAssemblyTypeNonMicrosoft = value; }
        }

        #endregion

        /// <summary>
        /// The body runs only on the first call, because IsDisposed is set at its end. No field is
        /// cleared, so the properties can still be read after disposal.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                GC.ReRegisterForFinalize(this._schemaID);
                if (this._tableSchema != null)
                    GC.ReRegisterForFinalize(this._tableSchema);
                GC.ReRegisterForFinalize(this._tableID);
                if (this._tableName != null)
                    GC.ReRegisterForFinalize(this._tableName);
                GC.ReRegisterForFinalize(this._columnID);
                if (this._columnName != null)
                    GC.ReRegisterForFinalize(this._columnName);
                GC.ReRegisterForFinalize(this._dataTypeID);
                GC.ReRegisterForFinalize(this._copyDataType);
                if (this._dataTypeName != null)
                    GC.ReRegisterForFinalize(this._dataTypeName);
                if (this._dataTypeLength != null)
                    GC.ReRegisterForFinalize(this._dataTypeLength);
                GC.ReRegisterForFinalize(this._isNullable);
                GC.ReRegisterForFinalize(this._isKey);
                GC.ReRegisterForFinalize(this._isIdentity);
                GC.ReRegisterForFinalize(this._isComputed);
                if (this._defaultValue != null)
                    GC.ReRegisterForFinalize(this._defaultValue);
                GC.ReRegisterForFinalize(this._ordinalPosition);
                if (this._computedColumnDefinition != null)
                    GC.ReRegisterForFinalize(this._computedColumnDefinition);
                if (this._selectScript != null)
                    GC.ReRegisterForFinalize(this._selectScript);
                if (this._connectionString != null)
                    GC.ReRegisterForFinalize(this._connectionString);
                if (this._columnCollation != null)
                    GC.ReRegisterForFinalize(this._columnCollation);
                GC.ReRegisterForFinalize(this._dataTypeSchemaID);
                if (this._dataTypeSchemaName != null)
                    GC.ReRegisterForFinalize(this._dataTypeSchemaName);
                GC.ReRegisterForFinalize(this._isColumnDataTypeUserDefined);
                GC.ReRegisterForFinalize(this._isColumnDataTypeAssemblyTypeNonMicrosoft);
                GC.ReRegisterForFinalize(this);
                this.IsDisposed = true;
            }
        }

        /// <summary>
        /// Joins each column's SELECT expression with commas, in list order. For example, Id copied
        /// as 'n' and Photo as 'y' give [Id],CONVERT(VARBINARY(MAX), [Photo]) AS [Photo]. An empty
        /// list returns an empty string, and a null list throws from the foreach.
        /// </summary>
        public static string GetColumnList(List<CopyTablesColumns> Columns)
        {
            StringBuilder result = null;
            try
            {
                result = new StringBuilder();
                foreach (CopyTablesColumns ctc in Columns)
                {
                    // Every expression is non-blank, so this length check puts a comma before
                    // every expression except the first.
                    if ((result.ToString().Trim().Length) > 0)
                        result.Append(",");
                    result.Append(GetSelectColumn(ctc.ColumnName, ctc.CopyDataType));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (result == null)
                    result = new StringBuilder();
            }
            return result.ToString();
        }

        public static string[] GetCollationDiscoveryColumnScript(List<CopyTablesColumns> Columns)
        {
            string[] result = null;
            StringBuilder sbColumnNames = null;
            StringBuilder sbTableValues = null;
            try
            {
                sbColumnNames = new StringBuilder();
                sbTableValues = new StringBuilder();
                foreach (CopyTablesColumns ctc in Columns)
                {
                    // Doubling single quotes keeps each name inside its T-SQL string literal, and
                    // a null name becomes an empty literal.
                    string quotedColumnName = (ctc.ColumnName ?? "").Replace("'", "''");
                    if (sbColumnNames.ToString().Trim().Length > 0)
                        sbColumnNames.Append(", ");
                    if (sbTableValues.ToString().Trim().Length > 0)
                        sbTableValues.Append("UNION ");
                    sbColumnNames.AppendFormat("'{0}'", quotedColumnName);
                    sbTableValues.AppendFormat("SELECT '{0}' AS [COLUMN_NAME], @dbCollation AS [COLLATION_NAME]\r\n", quotedColumnName);
                }
                // With no columns, both parts fall back to an empty literal, so a script that
                // embeds them still has a list and a SELECT.
                result = new string[] { sbColumnNames.ToString().Length == 0 ? "''" : sbColumnNames.ToString(),
                    sbTableValues.ToString().Length == 0 ? "SELECT '' AS [COLUMN_NAME], @dbCollation AS [COLLATION_NAME]" : sbTableValues.ToString() };
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (sbColumnNames != null)
                    GC.ReRegisterForFinalize(sbColumnNames);
                if (sbTableValues != null)
                    GC.ReRegisterForFinalize(sbTableValues);
            }
            return result;
        }

        /// <summary>
        /// The first column's schema and table name the table. When IsTableExisting is true, the
        /// target is the temporary table #MM_ plus schema plus table with no separator, so dbo and
        /// Orders give #MM_dboOrders. In that mode computed columns are left out, user-defined
        /// types are replaced by their base types, and types from non-Microsoft assemblies become
        /// VARBINARY(MAX). When it is false, the script targets [schema].[table] and keeps the
        /// source types. An empty list yields only the closing parenthesis.
        /// </summary>
        public static string GetCreateTableScript(List<CopyTablesColumns> Columns, bool IsTableExisting, List<DataType> DataTypes = null)
        {
            bool isFirstRecord = true;
            bool isFirstUDDTRecord = false;
            StringBuilder sb = null;
            try
            {
                sb = new StringBuilder();
                foreach (CopyTablesColumns ctc in Columns)
                {
                    // The header is written on the first column only. After that the builder is
                    // never blank.
                    if ((sb.ToString().Trim().Length) == 0)
                    {
                        if (IsTableExisting)
                        {
                            sb.AppendFormat("CREATE TABLE {0}(\r\n", "#MM_" + ctc.TableSchema + ctc.TableName);
                            // This flag is set only here, on the first column, and stays true for
                            // the rest of the loop, so it marks a temporary-table build.
                            isFirstUDDTRecord = true;
                        }
                        else
                            sb.AppendFormat("CREATE TABLE {0}(\r\n", string.Format("[{0}].[{1}]", ctc.TableSchema, ctc.TableName));
                    }
                    // This reduces to: skip a computed column only in a temporary-table build.
                    if ((!ctc.IsComputed) || ((!isFirstUDDTRecord) && (ctc.IsComputed)))
                    {
                        // The header already makes the builder non-empty, so isFirstRecord is what
                        // keeps the comma off the first column.
                        if (sb.ToString().Trim().Length > 0 && !isFirstRecord)
                            sb.Append(",\r\n");

                        sb.AppendFormat("\t[{0}] ", ctc.ColumnName);

                        if (!ctc.IsComputed)
                        {
                            if (isFirstUDDTRecord && ctc.IsColumnDataTypeUserDefined)
                            {

                                // Appends the base type of every DataTypes entry whose DataTypeID
                                // equals the column's. A null DataTypes throws here once a
                                // user-defined column is reached in a temporary-table build.
                                foreach (DataType dt in DataTypes.FindAll(item => item.DataTypeID == ctc.DataTypeID))
                                {
                                    if (!String.IsNullOrEmpty(dt.BaseCharacterMaxLenght) || !String.IsNullOrEmpty(dt.BaseNumericPrecision))
                                    {
                                        // For example, a base nvarchar with max length 50 and copy
                                        // type 's' gives [nvarchar](50). A base decimal with
                                        // precision 18 and scale 2, under any other copy type,
                                        // gives [decimal](18, 2).
                                        sb.AppendFormat("[{0}]({1})", dt.BasedDataType, ctc.CopyDataType == 's' ?
                                            dt.BaseCharacterMaxLenght : dt.BaseNumericPrecision + ", " + dt.BaseNumericScale);
                                    }
                                    else
                                    {
                                        sb.AppendFormat("[{0}]", dt.BasedDataType);
                                    }
                                }
                            }
                            else
                            {
                                if (isFirstUDDTRecord && ctc.IsColumnDataTypeAssemblyTypeNonMicrosoft)
                                {
                                    // The column is written as [sys].[VARBINARY](MAX) in place of
                                    // the assembly type.
                                    sb.AppendFormat("[{0}].[{1}]({2})", "sys", "VARBINARY", "MAX");
                                }
                                else
                                {
                                    // For example, schema sys, name varchar and length 50 give
                                    // [sys].[varchar](50). With no length the same column gives
                                    // [sys].[varchar].
                                    if (!String.IsNullOrEmpty(ctc.DataTypeLength))
                                        sb.AppendFormat("[{0}].[{1}]({2})", ctc.DataTypeSchemaName, ctc.DataTypeName, ctc.DataTypeLength);
                                    else
                                        sb.AppendFormat("[{0}].[{1}]", ctc.DataTypeSchemaName, ctc.DataTypeName);
                                }
                            }

                            // An identity column gets no DEFAULT, and neither does a
                            // whitespace-only default. The default text goes into the script as it
                            // stands, unquoted.
                            if (!String.IsNullOrEmpty(ctc.DefaultValue) && !ctc.IsIdentity)
                            {
                                if (ctc.DefaultValue.Trim().Length > 0)
                                {
                                    sb.AppendFormat(" DEFAULT {0}", ctc.DefaultValue);
                                }
                            }
                            // The seed and increment are always 1, 1, whatever the source column
                            // used.
                            if (ctc.IsIdentity)
                                sb.Append(" IDENTITY(1, 1)");

                            // The real table uses ColumnCollationScript, which skips XML and
                            // user-defined types. The temporary table checks only for XML, because
                            // its user-defined columns already carry base types.
                            if (!isFirstUDDTRecord)
                                sb.Append(ctc.ColumnCollationScript);
                            else
                            {
                                if (!String.IsNullOrEmpty(ctc.ColumnCollation) && ctc.DataTypeName.ToUpper().Trim() != "XML")
                                    sb.AppendFormat(" COLLATE {0} ", ctc.ColumnCollation);
                            }

                            if (ctc.IsNullable)
                                sb.Append(" NULL");
                            else
                                sb.Append(" NOT NULL");
                        }
                        else
                        {
                            // This is reached only for a real-table build, since a temporary-table
                            // build skipped computed columns.
                            sb.AppendFormat(" AS ({0})", ctc.ComputedColumnDefinition);
                        }
                        isFirstRecord = false;
                    }
                }
                // The closing parenthesis is appended even for an empty list.
                sb.Append("\r\n);");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (sb == null)
                    sb = new StringBuilder();
                GC.ReRegisterForFinalize(isFirstUDDTRecord);
            }
            return sb.ToString();
        }

        public static string GetInsertTableScript(List<CopyTablesColumns> Columns, bool IsTableExisting)
        {
            string result = null;
            StringBuilder sbInto = null;
            StringBuilder sbParams = null;
            bool hasIdentityColumn = false;
            string setIdentityInsertStart = null;
            string setIdentityInsertStop = null;
            bool isFirstRecord = true;
            try
            {
                sbInto = new StringBuilder();
                sbParams = new StringBuilder();
                // This check covers all columns, so a single identity column anywhere causes the
                // IDENTITY_INSERT wrapping.
                hasIdentityColumn = Columns.Exists(item => item.IsIdentity == true);
                foreach (CopyTablesColumns ctc in Columns)
                {
                    if ((sbInto.ToString().Trim().Length) == 0)
                    {
                        if (IsTableExisting)
                        {
                            if (hasIdentityColumn)
                            {
                                setIdentityInsertStart =
                                    string.Format(" SET IDENTITY_INSERT {0} {1};\r\n\r\n", "#MM_" + ctc.TableSchema + ctc.TableName, "ON");
                                setIdentityInsertStop =
                                    string.Format(" SET IDENTITY_INSERT {0} {1};\r\n\r\n", "#MM_" + ctc.TableSchema + ctc.TableName, "OFF");
                            }
                            // The #MM_ name is built the same way as in GetCreateTableScript. The
                            // two must match so the INSERT reaches the table that script created.
                            sbInto.AppendFormat("INSERT INTO {0}(", "#MM_" + ctc.TableSchema + ctc.TableName);
                        }
                        else
                        {
                            if (hasIdentityColumn)
                            {
                                setIdentityInsertStart =
                                    string.Format(" SET IDENTITY_INSERT {0} {1};\r\n\r\n", string.Format("[{0}].[{1}]", ctc.TableSchema, ctc.TableName), "ON");
                                setIdentityInsertStop =
                                    string.Format(" SET IDENTITY_INSERT {0} {1};\r\n\r\n", string.Format("[{0}].[{1}]", ctc.TableSchema, ctc.TableName), "OFF");
                            }
                            sbInto.AppendFormat("INSERT INTO {0}(", string.Format("[{0}].[{1}]", ctc.TableSchema, ctc.TableName));
                        }
                    }
                    if (!ctc.IsComputed)
                    {
                        // The header already fills sbInto, so isFirstRecord guards its comma.
                        // sbParams starts empty, so its own length check is enough.
                        if (sbInto.ToString().Trim().Length > 0 && !isFirstRecord)
                            sbInto.Append(", ");
                        sbInto.AppendFormat("[{0}] ", ctc.ColumnName);
                        if (sbParams.ToString().Trim().Length > 0)
                            sbParams.Append(", ");
                        // Only spaces are replaced: Order Date becomes @MM_Order_Date. Callers
                        // binding values must apply the same rule.
                        sbParams.AppendFormat("@MM_{0} ", ctc.ColumnName.Replace(" ", "_"));
                        isFirstRecord = false;
                    }
                }
                // Both strings are trimmed before the closing text is added. With an identity
                // column the result is the ON statement, the INSERT, and then the OFF statement,
                // each followed by a blank line.
                if (!hasIdentityColumn)
                    result = sbInto.ToString().Trim() + ")\r\n VALUES (" + sbParams.ToString().Trim() + ");";
                else
                    result = setIdentityInsertStart + sbInto.ToString().Trim() + ")\r\n VALUES (" + sbParams.ToString().Trim() + ");\r\n\r\n" + setIdentityInsertStop;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (sbInto != null)
                    GC.ReRegisterForFinalize(sbInto);
                if (sbParams != null)
                    GC.ReRegisterForFinalize(sbParams);
                if (setIdentityInsertStart != null)
                    GC.ReRegisterForFinalize(setIdentityInsertStart);
                if (setIdentityInsertStop != null)
                    GC.ReRegisterForFinalize(setIdentityInsertStop);
                GC.ReRegisterForFinalize(hasIdentityColumn);
            }
            return result;
        }

        /// <summary>
        /// An empty path falls back to Constants.TemporaryPath. A missing directory returns null, a
        /// missing file returns an empty list, and otherwise the JSON is deserialized. JsonIgnore
        /// properties come back at their field defaults.
        /// </summary>
        public static List<CopyTablesColumns> Load(string DestinationPath, string TableSchema, string TableName)
        {
            List<CopyTablesColumns> result = null;
            string fileContent = null;
            try
            {
                if (String.IsNullOrEmpty(DestinationPath))
                    DestinationPath = Constants.TemporaryPath;
                if (Directory.Exists(DestinationPath))
                {
                    // fileContent holds the file path first and is then overwritten with the
                    // file's text.
                    fileContent = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
                    if (File.Exists(fileContent))
                    {
                        fileContent = File.ReadAllText(fileContent);
                        result = JsonConvert.DeserializeObject<List<CopyTablesColumns>>(fileContent);
                    }
                    else
                        result = new List<CopyTablesColumns>();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!String.IsNullOrEmpty(fileContent))
                    GC.ReRegisterForFinalize(fileContent);
            }
            return result;
        }

        /// <summary>
        /// An empty path falls back to Constants.TemporaryPath, and the directory is created if
        /// missing. An existing file for the same schema and table is overwritten. A null list
        /// throws in ToJson.
        /// </summary>
        public static void Save(List<CopyTablesColumns> List, string DestinationPath, string TableSchema, string TableName)
        {
            string filePath = null;
            try
            {
                if (String.IsNullOrEmpty(DestinationPath))
                    DestinationPath = Constants.TemporaryPath;
                if (!Directory.Exists(DestinationPath))
                    Directory.CreateDirectory(DestinationPath);

                filePath = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
                File.WriteAllText(filePath, ToJson(List));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!String.IsNullOrEmpty(filePath))
                    GC.ReRegisterForFinalize(filePath);
            }
        }

        /// <summary>
        /// Requires the constructor that sets the connection string and the select script. The
        /// schema and table name, single quotes doubled, are formatted into the script as {0} and
        /// {1}, and the rows are mapped through SELECT_FIELDS.
        /// </summary>
        public List<CopyTablesColumns> ToList(string TableSchema, string TableName)
        {
            List<CopyTablesColumns> result = null;
            DbController dbCtrl = null;
            try
            {
                dbCtrl = new DbController(this._connectionString);
                result = dbCtrl.ToList<CopyTablesColumns>(string.Format(this._selectScript, TableSchema?.Replace("'", "''"), TableName?.Replace("'", "''")), new object[0]);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The controller is disposed whether the query succeeds or throws.
                if (dbCtrl != null)
                    dbCtrl.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Copy types 'b', 'n' and 's' select the column unchanged. 'd' gives CONVERT(DATETIME2,
        /// [Created]) AS [Created], with the alias keeping the original name. 'y' and any unlisted
        /// letter convert to VARBINARY(MAX).
        /// </summary>
        private static string GetSelectColumn(string ColumnName, char CopyDataType)
        {
            int colnCopyType = -1;
            string result = null;
            try
            {
                switch (CopyDataType)
                {
                    case 'b':
                    case 'n':
                    case 's':
                        result = String.Format("[{0}]", ColumnName);
                        break;
                    case 'd':
                        result = String.Format("CONVERT(DATETIME2, [{0}]) AS [{0}]", ColumnName);
                        break;
                    case 'y':
                    default:
                        result = String.Format("CONVERT(VARBINARY(MAX), [{0}]) AS [{0}]", ColumnName);
                        break;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                GC.ReRegisterForFinalize(colnCopyType);
            }
            return result;
        }

        /// <summary>
        /// Converts the list to an array and serializes that, so the JSON is a plain array of
        /// column objects.
        /// </summary>
        private static string ToJson(List<CopyTablesColumns> List)
        {
            string result = null;
            try
            {
                result = ToJson(List.ToArray());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Json.NET's default settings are used, with no indentation, and the short JsonProperty
        /// names such as cid and cn are written as the keys.
        /// </summary>
        private static string ToJson(CopyTablesColumns[] List)
        {
            string result = null;
            try
            {
                result = JsonConvert.SerializeObject(List);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

    }
}
