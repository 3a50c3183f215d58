/*
 * Maps result rows describing table columns or parameters onto typed objects, and adds UI flags
 * that decide which remove buttons are enabled. The static constructor scans the public properties
 * once and collects each DbFieldAttribute into the shared SELECT_FIELDS list, tagging each with
 * its property name; IDbDefault.SelectFields exposes that list. An instance built with a
 * connection string and a select script fills the script's placeholders in ToList and passes the
 * text to DbController.ToList<CRUDColumns>. Properties marked IgnoreDbField hold UI state; the
 * button getters derive from ParameterID, IsKey and IsReadOutputTypeView, and their setters
 * discard any value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using MireRex.SSMSTools2012.DataAccess;

namespace MireRex.SSMSTools2012.UI.Data
{
    public class CRUDColumns : IDisposable, IDbDefault
    {
        #region Static Fields
        /// <summary>
        /// Static, so every instance shares one list; assigning it anywhere replaces it for all
        /// instances.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Runs once, before the type is first used; any exception is rethrown, which leaves the
        /// type unusable for the rest of the process.
        /// </summary>
        static CRUDColumns()
        {
            try
            {
                if (SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                List<PropertyInfo> attributes = new List<PropertyInfo>();
                // GetProperties returns public properties only, so the explicitly implemented
                // IDbDefault.SelectFields is not scanned. Reflection does not guarantee that
                // properties come back in declaration order.
                attributes.AddRange(typeof(CRUDColumns).GetProperties());

                if (attributes.Count > 0)
                {
                    foreach (PropertyInfo item in attributes)
                    {
                        object[] dbAttributes = item.GetCustomAttributes(true);

                        if (dbAttributes != null)
                        {
                            foreach (object o in dbAttributes)
                            {
                                // The exact-type comparison skips IgnoreDbField and any other
                                // attribute, including any class derived from DbFieldAttribute.
                                if (o.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)o);
                                    // Links the result column to its property, e.g. "PARAMETER_ID"
                                    // to ParameterID, by stamping the name on the attribute just
                                    // added.
                                    SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = item.Name;
                                }
                            }
                        }
                        GC.ReRegisterForFinalize(attributes);
                    }
                }

                GC.ReRegisterForFinalize(attributes);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public CRUDColumns()
        {
        }

        /// <summary>
        /// Only this constructor sets the connection string and script that ToList needs; the
        /// parameterless one leaves both null.
        /// </summary>
        public CRUDColumns(string ConnectionString, string SelectScript)
        {
            _connectionString = ConnectionString;
            _selectScript = SelectScript;
        }
        #endregion Constructors

        #region Long Properties
        long _parameterID = 0;
        [DbField("PARAMETER_ID", DataType = SqlDbType.Int, IsNullable = false, DefaultValue = 0)]
        public long ParameterID
        {
            get { return _parameterID; }
            set { _parameterID = value; }
        }

        long _ordinalPosition = 0;
        [DbField("ORDINAL_POSITION", DataType = SqlDbType.Int, IsNullable = false, DefaultValue = 0)]
        public long OrdinalPosition
        {
            get { return _ordinalPosition; }
            set { _ordinalPosition = value; }
        }
        #endregion Long Properties

        #region String Properties
        string _parameterName = null;
        [DbField("PARAMETER_NAME", DataType = SqlDbType.NVarChar, IsNullable = true, DefaultValue = "")]
        public string ParameterName
        {
            get { return _parameterName; }
            set { _parameterName = value; }
        }

        string _columnName = null;
        [DbField("COLUMN_NAME", DataType = SqlDbType.NVarChar, IsNullable = true, DefaultValue = "")]
        public string ColumnName
        {
            get { return _columnName; }
            set { _columnName = value; }
        }

        string _dataType = null;
        [DbField("DATA_TYPE", DataType = SqlDbType.NVarChar, IsNullable = true, DefaultValue = "")]
        public string DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }

        string _dataTypeLength = null;
        [DbField("DATA_TYPE_LENGTH", DataType = SqlDbType.NVarChar, IsNullable = true, DefaultValue = "")]
        public string DataTypeLength
        {
            get { return _dataTypeLength; }
            set { _dataTypeLength = value; }
        }


        string _columnDefault = null;
        [DbField("COLUMN_DEFAULT", DataType = SqlDbType.NVarChar, IsNullable = true, DefaultValue = "NULL")]
        public string ColumnDefault
        {
            get { return _columnDefault; }
            // Also sets ColumnDefaultUsed: null or "" gives false, and any other text, including
            // "NULL", gives true.
            set
            {
                _columnDefault = value;
                if (!string.IsNullOrEmpty(_columnDefault))
                {
                    ColumnDefaultUsed = true;
                }
                else
                {
                    ColumnDefaultUsed = false;
                }
            }
        }
        #endregion String Properties

        #region Bool Properties
        bool _isNullable = false;
        [DbField("IS_NULLABLE", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsNullable
        {
            get { return _isNullable; }
            set { _isNullable = value; }
        }

        bool _isKey = false;
        [DbField("IS_KEY", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsKey
        {
            get { return _isKey; }
            set { _isKey = value; }
        }

        bool _isIdentity = false;
        [DbField("IS_IDENTITY", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsIdentity
        {
            get { return _isIdentity; }
            set { _isIdentity = value; }
        }

        bool _isComputed = false;
        [DbField("IS_COMPUTED", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsComputed
        {
            get { return _isComputed; }
            set { _isComputed = value; }
        }

        /// <summary>
        /// Its setter is public, so assigning it directly can leave it out of step with
        /// ColumnDefault until ColumnDefault is set again.
        /// </summary>
        bool _columnDefaultUsed = false;
        [IgnoreDbField]
        public bool ColumnDefaultUsed
        {
            get { return _columnDefaultUsed; }
            set { _columnDefaultUsed = value; }
        }

        [IgnoreDbField]
        public bool IsCreateRemoveButtonEnabled
        {
            get
            {
                // True only for a negative ParameterID: -1 gives true, while 0 or 5 give false.
                // The empty setter ignores assigned values.
                return ParameterID > -1 ? false : true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Set by callers. It only affects IsReadRemoveButtonEnabled, and Clone does not copy it.
        /// </summary>
        bool _isReadOutputTypeView = false;
        [IgnoreDbField]
        public bool IsReadOutputTypeView
        {
            get { return _isReadOutputTypeView; }
            set { _isReadOutputTypeView = value; }
        }

        [IgnoreDbField]
        public bool IsReadRemoveButtonEnabled
        {
            get
            {
                bool result = true;

                // False when the column is a key or the read output is a view; otherwise the
                // button stays enabled.
                if (IsKey || IsReadOutputTypeView)
                {
                    result = false;
                }

                return result;
            }
            set
            {
            }
        }

        [IgnoreDbField]
        public bool IsUpdateRemoveButtonEnabled
        {
            get
            {
                // Same rule as IsCreateRemoveButtonEnabled: enabled only when ParameterID is below
                // zero.
                return ParameterID > -1 ? false : true;
            }
            set
            {
            }
        }

        [IgnoreDbField]
        public bool IsDeleteRemoveButtonEnabled
        {
            get
            {
                // Key columns cannot be removed from the delete list; every other column can.
                return IsKey ? false : true;
            }
            set
            {
            }
        }
        #endregion Bool Properties

        #region Dispose

        bool _isDisposed = false;
        [IgnoreDbField]
        public bool IsDisposed
        {
            // The setter is private, but Clone can still copy the flag because it runs inside this
            // class.
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }

        /// <summary>
        /// The IsDisposed check makes repeated calls do nothing. The fields are not cleared, so the
        /// properties stay readable after disposal.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                if (_parameterName != null) GC.ReRegisterForFinalize(_parameterName);
                if (_dataType != null) GC.ReRegisterForFinalize(_dataType);
                if (_dataTypeLength != null) GC.ReRegisterForFinalize(_dataTypeLength);
                GC.ReRegisterForFinalize(_isNullable);
                GC.ReRegisterForFinalize(_isKey);
                GC.ReRegisterForFinalize(_isIdentity);
                GC.ReRegisterForFinalize(_isComputed);
                GC.ReRegisterForFinalize(_columnDefaultUsed);
                if (_columnDefault != null) GC.ReRegisterForFinalize(_columnDefault);
                GC.ReRegisterForFinalize(_ordinalPosition);
                if (_selectScript != null) GC.ReRegisterForFinalize(_selectScript);
                if (_connectionString != null) GC.ReRegisterForFinalize(_connectionString);
                GC.ReRegisterForFinalize(_isReadOutputTypeView);

                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }

        #endregion Dispose

        #region Public Methods

        /// <summary>
        /// Assigned only by the two-argument constructor and read only by ToList.
        /// </summary>
        string _selectScript;
        string _connectionString;

        /// <summary>
        /// Opens a new controller per call and always disposes it in finally, even when the query
        /// fails. Example: schema "dbo", table "Orders" fill {0} and {1}. Values are inserted as
        /// text with single quotes doubled, not as SQL parameters.
        /// </summary>
        public List<CRUDColumns> ToList(string TableSchema, string TableName)
        {
            List<CRUDColumns> result = null;
            DbController dbController = null;

            try
            {
                dbController = new DbController(_connectionString);
                // The script must contain {0} for the schema and {1} for the table. A null name
                // formats as empty text, and a table named Order's becomes Order''s. A null script
                // makes string.Format throw after the controller exists, and the finally block
                // still disposes it.
                result = dbController.ToList<CRUDColumns>(string.Format(_selectScript, TableSchema?.Replace("'", "''"), TableName?.Replace("'", "''")));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbController != null) dbController.Dispose();
            }

            return result;
        }


        /// <summary>
        /// IsReadOutputTypeView, the connection string and select script are not copied, so the
        /// clone cannot call ToList.
        /// </summary>
        public CRUDColumns Clone()
        {
            CRUDColumns result = null;
            try
            {
                // Initializer assignments run in the listed order, so ColumnDefault first sets
                // ColumnDefaultUsed and then the copied ColumnDefaultUsed overwrites it, keeping
                // the source's value. A clone of a disposed object also reports IsDisposed.
                result = new CRUDColumns()
                {
                    ColumnDefault = this.ColumnDefault,
                    ColumnDefaultUsed = this.ColumnDefaultUsed,
                    DataType = this.DataType,
                    DataTypeLength = this.DataTypeLength,
                    IsComputed = this.IsComputed,
                    IsDisposed = this.IsDisposed,
                    IsIdentity = this.IsIdentity,
                    IsKey = this.IsKey,
                    IsNullable = this.IsNullable,
                    OrdinalPosition = this.OrdinalPosition,
                    ParameterID = this.ParameterID,
                    ParameterName = this.ParameterName,
                    ColumnName = this.ColumnName
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }
        #endregion Public Methods

        #region IDbDefault Members

        /// <summary>
        /// This is an explicit interface implementation, so it is reachable only through an
        /// IDbDefault reference. Both accessors go straight to the static list.
        /// </summary>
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
    }
}
