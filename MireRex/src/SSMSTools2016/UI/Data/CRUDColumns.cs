/*
 * Holds one column's metadata, with properties tied to result columns by DbField attributes and
 * button flags computed from ParameterID, IsKey and IsReadOutputTypeView. A static constructor
 * scans the class's public properties once and records each DbFieldAttribute, tagged with its
 * property name, in the static SELECT_FIELDS list that every instance exposes through IDbDefault.
 * ToList formats the stored select script with a schema and table name, runs it through a
 * DbController and returns the rows as instances of this class. Clone copies most column data into
 * a fresh instance, and Dispose runs its cleanup once per instance.
 */
using MireRex.SSMSTools2016.DataAccess;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace MireRex.SSMSTools2016.UI.Data
{
    public class CRUDColumns : IDisposable, IDbDefault
    {
        /// <summary>
        /// Shared by every instance and filled once by the static constructor; the
        /// IDbDefault.SelectFields setter replaces it for all instances at once.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;

        static CRUDColumns()
        {
            List<System.Reflection.PropertyInfo> Properties = null;

            try
            {
                if (SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                Properties = new List<System.Reflection.PropertyInfo>();
                // GetProperties() with no flags returns only public properties, so the explicitly
                // implemented SelectFields is never scanned; reflection does not guarantee
                // property order, so the order of SELECT_FIELDS is whatever it yields.
                Properties.AddRange(typeof(CRUDColumns).GetProperties());

                if (Properties.Count > 0)
                {
                    foreach (System.Reflection.PropertyInfo P in Properties)
                    {
                        object[] Attributes = P.GetCustomAttributes(true);

                        if (Attributes != null)
                        {
                            foreach (object Attribute in Attributes)
                            {
                                // Exact type comparison: an attribute whose type derives from
                                // DbFieldAttribute would be skipped, and IgnoreDbField markers
                                // never match. With the properties shown this collects 11 entries,
                                // ParameterID through OrdinalPosition.
                                if (Attribute.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add(Attribute as DbFieldAttribute);
                                    // Tags the entry just added with its property name, e.g. the
                                    // PARAMETER_ID attribute gets "ParameterID", so each entry
                                    // pairs a column name with its property.
                                    SELECT_FIELDS[(SELECT_FIELDS.Count - 1)].PropertyName = P.Name;
                                }
                            }
                        }
                        GC.ReRegisterForFinalize(Properties);
                    }
                }
                GC.ReRegisterForFinalize(Properties);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        bool _isDisposed = false;
        /// <summary>
        /// Zero by default, so IsCreateRemoveButtonEnabled and IsUpdateRemoveButtonEnabled both
        /// start false.
        /// </summary>
        long _parameterID = Convert.ToInt64(0);
        string _parameterName = null;
        string _columnName = null;
        string _dataType = null;
        string _dataTypeLength = null;
        bool _isNullable = false;
        bool _isKey = false;
        bool _isIdentity = false;
        bool _isComputed = false;
        bool _columnDefaultUsed = false;
        string _columnDefault = null;
        long _ordinalPosition = Convert.ToInt64(0);

        string _selectScript = null;
        string _connectionString = null;

        /// <summary>
        /// Read only by IsReadRemoveButtonEnabled; it carries IgnoreDbField and Clone does not copy
        /// it.
        /// </summary>
        bool _isReadOutputTypeView = false;

        public CRUDColumns()
        {
        }

        /// <summary>
        /// Both values are kept for ToList; Clone does not carry them over, so a clone has them
        /// null just as with the parameterless constructor.
        /// </summary>
        public CRUDColumns(string ConnectionString, string SelectScript)
        {
            _connectionString = ConnectionString;
            _selectScript = SelectScript;
        }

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

        [DbField("PARAMETER_ID", DataType = SqlDbType.Int, IsNullable = false, DefaultValue = 0)]
        public long ParameterID
        {
            get
            {
                return _parameterID;
            }

            set
            {
                _parameterID = value;
            }
        }

        [IgnoreDbField]
        List<DbFieldAttribute> IDbDefault.SelectFields { get { return SELECT_FIELDS; } set { SELECT_FIELDS = value; } }

        [DbField("PARAMETER_NAME", DataType = SqlDbType.NVarChar, IsNullable = true, DefaultValue = "")]
        public string ParameterName
        {
            get
            {
                return _parameterName;
            }

            set
            {
                _parameterName = value;
            }
        }

        [DbField("COLUMN_NAME", DataType = SqlDbType.NVarChar, IsNullable = true, DefaultValue = "")]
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

        [DbField("DATA_TYPE", DataType = SqlDbType.NVarChar, IsNullable = true, DefaultValue = "")]
        public string DataType
        {
            get
            {
                return _dataType;
            }

            set
            {
                _dataType = value;
            }
        }

        [DbField("DATA_TYPE_LENGTH", DataType = SqlDbType.NVarChar, IsNullable = true, DefaultValue = "")]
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

        [DbField("IS_NULLABLE", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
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

        [DbField("IS_KEY", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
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

        [DbField("IS_IDENTITY", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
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

        [DbField("IS_COMPUTED", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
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

        [IgnoreDbField]
        public bool ColumnDefaultUsed
        {
            get
            {
                return _columnDefaultUsed;
            }

            set
            {
                _columnDefaultUsed = value;
            }
        }

        [DbField("COLUMN_DEFAULT", DataType = SqlDbType.NVarChar, IsNullable = true, DefaultValue = "NULL")]
        public string ColumnDefault
        {
            get
            {
                return _columnDefault;
            }

            set
            {
                _columnDefault = value;
                // Keeps ColumnDefaultUsed in step with the text: "(0)" sets it true, while null or
                // "" set it false. A later direct assignment to ColumnDefaultUsed can still
                // override this.
                if (!string.IsNullOrEmpty(_columnDefault))
                {
                    this.ColumnDefaultUsed = true;
                }
                else
                {
                    this.ColumnDefaultUsed = false;
                }
            }
        }

        [DbField("ORDINAL_POSITION", DataType = SqlDbType.Int, IsNullable = false, DefaultValue = 0)]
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

        [IgnoreDbField]
        public bool IsCreateRemoveButtonEnabled
        {
            get
            {
                // Derived only from ParameterID: -1 or any lower value gives true, 0 or a positive
                // ID gives false.
                return (this.ParameterID <= -1L);
            }

            // Assignments are discarded; the getter always recomputes from ParameterID.
            set
            {
                /* Computed yes */
            }
        }

        [IgnoreDbField]
        public bool IsReadRemoveButtonEnabled
        {
            get
            {
                bool isReadRemoveButtonEnabled = true;

                // Either flag disables it; e.g. IsKey false with IsReadOutputTypeView true yields
                // false, and only both false yields true.
                if (this.IsKey || this.IsReadOutputTypeView)
                {
                    isReadRemoveButtonEnabled = false;
                }

                return isReadRemoveButtonEnabled;
            }

            set
            {
                /* Computed yes */
            }
        }

        [IgnoreDbField]
        public bool IsReadOutputTypeView
        {
            get
            {
                return _isReadOutputTypeView;
            }

            set
            {
                _isReadOutputTypeView = value;
            }
        }

        [IgnoreDbField]
        public bool IsUpdateRemoveButtonEnabled
        {
            get
            {
                // Same rule as IsCreateRemoveButtonEnabled: true only for a ParameterID of -1 or
                // below.
                return (this.ParameterID <= -1L);
            }

            set
            {
                /* Computed yes */
            }
        }

        [IgnoreDbField]
        public bool IsDeleteRemoveButtonEnabled
        {
            get
            {
                // False for key columns and true for all others, ignoring ParameterID and the view
                // flag.
                return !this.IsKey;
            }

            set
            {
                /* Computed yes */
            }
        }

        public void Dispose()
        {
            /* Process only if not already disposed */
            if (!this.IsDisposed)
            {
                // GC.ReRegisterForFinalize throws ArgumentNullException for null, hence the checks
                // on each reference field; the bool and long fields are boxed and never null.
                if (_parameterName != null)
                {
                    GC.ReRegisterForFinalize(_parameterName);
                }
                if (_dataType != null)
                {
                    GC.ReRegisterForFinalize(_dataType);
                }
                if (_dataTypeLength != null)
                {
                    GC.ReRegisterForFinalize(_dataTypeLength);
                }
                GC.ReRegisterForFinalize(_isNullable);
                GC.ReRegisterForFinalize(_isKey);
                GC.ReRegisterForFinalize(_isIdentity);
                GC.ReRegisterForFinalize(_isComputed);
                GC.ReRegisterForFinalize(_columnDefaultUsed);
                if (_columnDefault != null)
                {
                    GC.ReRegisterForFinalize(_columnDefault);
                }
                GC.ReRegisterForFinalize(_ordinalPosition);

                if (_selectScript != null)
                {
                    GC.ReRegisterForFinalize(_selectScript);
                }

                if (_connectionString != null)
                {
                    GC.ReRegisterForFinalize(_connectionString);
                }

                GC.ReRegisterForFinalize(_isReadOutputTypeView);

                GC.ReRegisterForFinalize(this);

                // Set last, so if a call above throws, the instance stays undisposed and a later
                // Dispose repeats the whole sequence.
                this.IsDisposed = true;
            }
        }


        /// <summary>
        /// Uses the connection string and script given to the two-argument constructor; with the
        /// parameterless constructor both are null. The script is a format string where {0} is the
        /// schema and {1} the table name, inserted as text with single quotes doubled.
        /// </summary>
        public List<CRUDColumns> ToList(string TableSchema, string TableName)
        {
            List<CRUDColumns> Columns = null;
            DbController Db = null;

            try
            {
                Db = new DbController(_connectionString);

                // A null schema or table becomes an empty string before escaping, so Replace never
                // sees null; a null script makes string.Format throw ArgumentNullException.
                Columns = Db.ToList<CRUDColumns>(string.Format(_selectScript, (TableSchema ?? string.Empty).Replace("'", "''"), (TableName ?? string.Empty).Replace("'", "''")), new object[] { });

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Db stays null if its constructor threw, so only a created controller is
                // disposed, whether the query succeeded or not.
                if (Db != null)
                {
                    Db.Dispose();
                }
            }

            return Columns;
        }


        /// <summary>
        /// Copies twelve property values into an instance built with the parameterless constructor;
        /// ParameterID, IsReadOutputTypeView, the connection string and the script are not copied,
        /// so the clone has ParameterID 0 and IsReadOutputTypeView false.
        /// </summary>
        public CRUDColumns Clone()
        {
            CRUDColumns Column = null;

            try
            {
                // Initializer order matters: ColumnDefault's setter first derives
                // ColumnDefaultUsed, then the explicit ColumnDefaultUsed assignment overwrites it
                // with the source's value. IsDisposed is copied too, so a clone of a disposed
                // instance reports disposed and its Dispose does nothing.
                Column = new CRUDColumns()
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
                    ParameterName = this.ParameterName,
                    ColumnName = this.ColumnName
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Column;
        }
    }
}
