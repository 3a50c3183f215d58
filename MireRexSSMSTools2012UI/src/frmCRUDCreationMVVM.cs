using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using MireRex.SSMSTools2012.SaveFiles;
using MireRex.SSMSTools2012.SaveFiles.Data;
using MireRex.SSMSTools2012.UI.Data;
using MireRex.SSMSTools2012.UI.Support;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Holds the state of one CRUD generation for a table: its columns, the database's schemas and
    /// types read from the server, the CRUD types chosen with one parameter list each, the object
    /// type of Read and the schema of the routines, and writes one script per chosen type. Values
    /// reach the routines as parameters; names are quoted with brackets.
    /// </summary>
    public class frmCRUDCreationMVVM
    {
        #region LOCAL VARIABLES

        private CRUDConfiguration _crudConfiguration = null;
        private DefaultHeader _defaultHeader = null;
        private String _connectionString = null;
        private String _schemaName = null;
        private String _tableName = null;
        private String _crudColumnsScript = null;
        private String _schemasScript = null;
        private String _typesScript = null;

        private List<CRUDColumns> _columnsList = null;
        private List<DataType> _typeList = null;
        private List<String> _schemaList = null;
        private String _targetSchema = null;
        private CRUDObjectType _readObjectType = CRUDObjectType.Procedure;

        private ObservableCollection<CRUDColumns> _createList = null;
        private ObservableCollection<CRUDColumns> _readList = null;
        private ObservableCollection<CRUDColumns> _updateList = null;
        private ObservableCollection<CRUDColumns> _deleteList = null;

        private Boolean _createSelected = true;
        private Boolean _readSelected = true;
        private Boolean _updateSelected = true;
        private Boolean _deleteSelected = true;

        #endregion

        #region CONSTRUCTOR

        public frmCRUDCreationMVVM(CRUDConfiguration CRUDConfiguration, DefaultHeader DefaultHeader, String ConnectionString, String SchemaName, String TableName, String CRUDColumnsScript, String SchemasScript, String TypesScript)
        {
            _crudConfiguration = CRUDConfiguration;
            _defaultHeader = DefaultHeader;
            _connectionString = ConnectionString;
            _schemaName = SchemaName;
            _tableName = TableName;
            _crudColumnsScript = CRUDColumnsScript;
            _schemasScript = SchemasScript;
            _typesScript = TypesScript;
            _targetSchema = SchemaName;
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Setting the columns makes each CRUD type's parameter list anew from clones of them.
        /// </summary>
        public List<CRUDColumns> ColumnsList
        {
            get { return _columnsList; }
            set
            {
                _columnsList = value;
                _createList = NewParameterList(CRUDType.Create);
                _readList = NewParameterList(CRUDType.Read);
                _updateList = NewParameterList(CRUDType.Update);
                _deleteList = NewParameterList(CRUDType.Delete);
            }
        }

        public ObservableCollection<CRUDColumns> CreateList
        {
            get { return _createList; }
        }

        public ObservableCollection<CRUDColumns> ReadList
        {
            get { return _readList; }
        }

        public ObservableCollection<CRUDColumns> UpdateList
        {
            get { return _updateList; }
        }

        public ObservableCollection<CRUDColumns> DeleteList
        {
            get { return _deleteList; }
        }

        /// <summary>
        /// The schemas the routines can be made in: the table's own first, then those of the
        /// database that are not Microsoft's.
        /// </summary>
        public List<String> SchemaList
        {
            get { return _schemaList; }
        }

        public String TargetSchema
        {
            get { return _targetSchema; }
            set { _targetSchema = value; }
        }

        /// <summary>
        /// A view takes no parameters, so the rows of Read's list follow whether it is one.
        /// </summary>
        public CRUDObjectType ReadObjectType
        {
            get { return _readObjectType; }
            set
            {
                _readObjectType = value;
                foreach (CRUDColumns item in _readList)
                {
                    item.IsReadOutputTypeView = (value == CRUDObjectType.View);
                }
            }
        }

        /// <summary>
        /// The database's types; a column of a user type is declared with the type's schema.
        /// </summary>
        public List<DataType> TypeList
        {
            get { return _typeList; }
            set { _typeList = value; }
        }

        public Boolean CreateSelected
        {
            get { return _createSelected; }
            set { _createSelected = value; }
        }

        public Boolean ReadSelected
        {
            get { return _readSelected; }
            set { _readSelected = value; }
        }

        public Boolean UpdateSelected
        {
            get { return _updateSelected; }
            set { _updateSelected = value; }
        }

        public Boolean DeleteSelected
        {
            get { return _deleteSelected; }
            set { _deleteSelected = value; }
        }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Reads the table's columns and the database's schemas and types. The CRUDColumns script
        /// takes the names inside N'...', so their quotes are doubled.
        /// </summary>
        public void LoadLists()
        {
            try
            {
                ColumnsList = new CRUDColumns(_connectionString, _crudColumnsScript).ToList(_schemaName.Replace("'", "''"), _tableName.Replace("'", "''"));
                _typeList = new DataType(_connectionString, _typesScript).ToList();
                _schemaList = new List<String> { _schemaName };
                _schemaList.AddRange(new Schema(_connectionString, _schemasScript).ToList().FindAll(item => !item.IsMicrosoftSchema && item.SchemaName != _schemaName).Select(item => item.SchemaName));

                if (_columnsList.Count == 0)
                {
                    throw new Exception(String.Format("The table {0}.{1} was not found.", QuoteName(_schemaName), QuoteName(_tableName)));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes the script of each chosen CRUD type into the program's temporary folder, one
        /// file each named by the routine's schema, name and object type, and returns their
        /// paths. Every script is made before any file is written, so a type that cannot be made
        /// leaves no file behind.
        /// </summary>
        public String[] GenerateFiles()
        {
            List<String> fileList = new List<String>();
            List<String> scriptList = new List<String>();
            String fileName = null;

            try
            {
                foreach (CRUDType type in Enum.GetValues(typeof(CRUDType)))
                {
                    if (IsSelected(type))
                    {
                        fileName = String.Format("{0}.{1}.{2}.sql", _targetSchema, GetProcedureName(type), GetObjectType(type));
                        foreach (char invalidChar in Path.GetInvalidFileNameChars())
                        {
                            fileName = fileName.Replace(invalidChar, '_');
                        }

                        fileList.Add(Path.Combine(Constants.TemporaryPath, fileName));
                        scriptList.Add(GetScript(type));
                    }
                }

                Directory.CreateDirectory(Constants.TemporaryPath);
                for (int index = 0; index < fileList.Count; index++)
                {
                    File.WriteAllText(fileList[index], scriptList[index]);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return fileList.ToArray();
        }

        #endregion

        #region INTERNAL METHODS

        /// <summary>
        /// The name the CRUD configuration gives to the procedure: {0} is the schema, {1} the table.
        /// </summary>
        internal String GetProcedureName(CRUDType Type)
        {
            String pattern = null;

            switch (Type)
            {
                case CRUDType.Create:
                    pattern = _crudConfiguration.CreateName;
                    break;
                case CRUDType.Read:
                    pattern = _crudConfiguration.ReadName;
                    break;
                case CRUDType.Update:
                    pattern = _crudConfiguration.UpdateName;
                    break;
                default:
                    pattern = _crudConfiguration.DeleteName;
                    break;
            }

            return String.Format(pattern, _schemaName, _tableName);
        }

        #endregion

        #region PRIVATE METHODS

        private Boolean IsSelected(CRUDType Type)
        {
            switch (Type)
            {
                case CRUDType.Create:
                    return _createSelected;
                case CRUDType.Read:
                    return _readSelected;
                case CRUDType.Update:
                    return _updateSelected;
                default:
                    return _deleteSelected;
            }
        }

        private CRUDObjectType GetObjectType(CRUDType Type)
        {
            return (Type == CRUDType.Read) ? _readObjectType : CRUDObjectType.Procedure;
        }

        private ObservableCollection<CRUDColumns> GetParameterList(CRUDType Type)
        {
            switch (Type)
            {
                case CRUDType.Create:
                    return _createList;
                case CRUDType.Read:
                    return _readList;
                case CRUDType.Update:
                    return _updateList;
                default:
                    return _deleteList;
            }
        }

        /// <summary>
        /// Clones of the columns of a CRUD type's list: Create those that take a value (not
        /// identity, computed or rowversion), Update the keys and those, Read every column (its
        /// output), Delete the keys.
        /// </summary>
        private ObservableCollection<CRUDColumns> NewParameterList(CRUDType Type)
        {
            Predicate<CRUDColumns> takesValue = item => !item.IsIdentity && !item.IsComputed && item.DataType != "TIMESTAMP";
            List<CRUDColumns> parameters = null;

            switch (Type)
            {
                case CRUDType.Create:
                    parameters = _columnsList.FindAll(takesValue);
                    break;
                case CRUDType.Update:
                    parameters = _columnsList.FindAll(item => item.IsKey || takesValue(item));
                    break;
                case CRUDType.Read:
                    parameters = _columnsList;
                    break;
                default:
                    parameters = _columnsList.FindAll(item => item.IsKey);
                    break;
            }

            return new ObservableCollection<CRUDColumns>(parameters.Select(item => item.Clone()));
        }

        /// <summary>
        /// The header and the script of the routine, made from what stays in the type's list:
        /// Create inserts its columns, nullable ones defaulting to NULL; Update sets its columns
        /// that are not keys; Read selects its columns, taking its keys as parameters; Read, Update
        /// and Delete work on the row of the keys given. Read is a view (no parameters, every row),
        /// an inline table function or a procedure.
        /// </summary>
        private String GetScript(CRUDType Type)
        {
            StringBuilder script = new StringBuilder(_defaultHeader.CompleteHeader);
            String table = QuoteName(_schemaName) + "." + QuoteName(_tableName);
            String routine = QuoteName(_targetSchema) + "." + QuoteName(GetProcedureName(Type));
            CRUDObjectType objectType = GetObjectType(Type);
            List<CRUDColumns> list = GetParameterList(Type).ToList();
            List<CRUDColumns> parameters = (objectType == CRUDObjectType.View) ? new List<CRUDColumns>() : (Type == CRUDType.Read) ? list.FindAll(item => item.IsKey) : list;
            List<CRUDColumns> keys = parameters.FindAll(item => item.IsKey);
            List<CRUDColumns> values = (Type == CRUDType.Create) ? parameters : parameters.FindAll(item => !item.IsKey);
            String where = (keys.Count == 0) ? ";\r\n" : "\r\n    WHERE " + String.Join(" AND ", keys.Select(item => QuoteName(item.ColumnName) + " = " + item.ParameterName)) + ";\r\n";
            String parameterList = String.Join(",\r\n", parameters.Select(item => "    " + item.ParameterName + " " + GetDataType(item) + (Type == CRUDType.Create && item.IsNullable ? " = NULL" : "")));

            if (Type != CRUDType.Create && objectType != CRUDObjectType.View && keys.Count == 0)
            {
                throw new Exception(String.Format("The table {0} has no primary key, which {1} needs.", table, Type));
            }
            if ((Type == CRUDType.Create || Type == CRUDType.Update) && values.Count == 0)
            {
                throw new Exception(String.Format("The table {0} has no column to {1}.", table, Type));
            }

            switch (objectType)
            {
                case CRUDObjectType.View:
                    script.AppendFormat("CREATE VIEW {0}\r\nAS\r\n", routine);
                    break;
                case CRUDObjectType.Function:
                    script.AppendFormat("CREATE FUNCTION {0}\r\n(\r\n{1}\r\n)\r\nRETURNS TABLE\r\nAS\r\nRETURN\r\n", routine, parameterList);
                    break;
                default:
                    script.AppendFormat("CREATE PROCEDURE {0}\r\n{1}\r\nAS\r\nBEGIN\r\n    SET NOCOUNT ON;\r\n\r\n", routine, parameterList);
                    break;
            }

            switch (Type)
            {
                case CRUDType.Create:
                    script.AppendFormat("    INSERT INTO {0} ({1})\r\n    VALUES ({2});\r\n", table, String.Join(", ", values.Select(item => QuoteName(item.ColumnName))), String.Join(", ", values.Select(item => item.ParameterName)));
                    break;
                case CRUDType.Read:
                    script.AppendFormat("    SELECT {0}\r\n    FROM {1}{2}", String.Join(", ", list.Select(item => QuoteName(item.ColumnName))), table, where);
                    break;
                case CRUDType.Update:
                    script.AppendFormat("    UPDATE {0}\r\n    SET {1}{2}", table, String.Join(", ", values.Select(item => QuoteName(item.ColumnName) + " = " + item.ParameterName)), where);
                    break;
                default:
                    script.AppendFormat("    DELETE FROM {0}{1}", table, where);
                    break;
            }

            if (objectType == CRUDObjectType.Procedure)
            {
                script.Append("END\r\n");
            }

            return script.ToString();
        }

        /// <summary>
        /// A user type is declared by schema and name; a system type by its name and the length,
        /// precision or scale that the CRUDColumns script gives.
        /// </summary>
        private String GetDataType(CRUDColumns Column)
        {
            DataType userType = (_typeList == null) ? null : _typeList.Find(item => item.IsUserDefinedType && item.DataTypeName == Column.DataType);

            if (userType != null)
            {
                return QuoteName(userType.DataTypeSchema) + "." + QuoteName(userType.DataTypeName);
            }

            return String.IsNullOrEmpty(Column.DataTypeLength) ? Column.DataType : Column.DataType + "(" + Column.DataTypeLength + ")";
        }

        private static String QuoteName(String Name)
        {
            return "[" + Name.Replace("]", "]]") + "]";
        }

        #endregion
    }
}
