using System;
using System.Collections.Generic;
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
    /// Holds the state of one CRUD generation for a table: its columns and the database's types
    /// read from the server, the CRUD types chosen, and writes one CREATE PROCEDURE script per
    /// chosen type. Values reach the procedures as parameters; names are quoted with brackets.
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
        private String _typesScript = null;

        private List<CRUDColumns> _columnsList = null;
        private List<DataType> _typeList = null;

        private Boolean _createSelected = true;
        private Boolean _readSelected = true;
        private Boolean _updateSelected = true;
        private Boolean _deleteSelected = true;

        #endregion

        #region CONSTRUCTOR

        public frmCRUDCreationMVVM(CRUDConfiguration CRUDConfiguration, DefaultHeader DefaultHeader, String ConnectionString, String SchemaName, String TableName, String CRUDColumnsScript, String TypesScript)
        {
            _crudConfiguration = CRUDConfiguration;
            _defaultHeader = DefaultHeader;
            _connectionString = ConnectionString;
            _schemaName = SchemaName;
            _tableName = TableName;
            _crudColumnsScript = CRUDColumnsScript;
            _typesScript = TypesScript;
        }

        #endregion

        #region PROPERTIES

        public List<CRUDColumns> ColumnsList
        {
            get { return _columnsList; }
            set { _columnsList = value; }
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
        /// Reads the table's columns and the database's types. The CRUDColumns script takes the
        /// names inside N'...', so their quotes are doubled.
        /// </summary>
        public void LoadLists()
        {
            try
            {
                _columnsList = new CRUDColumns(_connectionString, _crudColumnsScript).ToList(_schemaName.Replace("'", "''"), _tableName.Replace("'", "''"));
                _typeList = new DataType(_connectionString, _typesScript).ToList();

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
        /// file each, and returns their paths. Every script is made before any file is written, so
        /// a type that cannot be made leaves no file behind.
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
                        fileName = String.Format("{0}.{1}.{2}.sql", _schemaName, GetProcedureName(type), CRUDObjectType.Procedure);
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

        /// <summary>
        /// The header and the CREATE PROCEDURE script: Create inserts the columns that take a
        /// value (not identity, computed or rowversion), nullable ones defaulting to NULL; Read,
        /// Update and Delete work on the row of the primary key given.
        /// </summary>
        private String GetScript(CRUDType Type)
        {
            StringBuilder script = new StringBuilder(_defaultHeader.CompleteHeader);
            String table = QuoteName(_schemaName) + "." + QuoteName(_tableName);
            List<CRUDColumns> keys = _columnsList.FindAll(item => item.IsKey);
            List<CRUDColumns> values = _columnsList.FindAll(item => !item.IsIdentity && !item.IsComputed && item.DataType != "TIMESTAMP");
            List<CRUDColumns> parameters = null;
            String where = "\r\n    WHERE " + String.Join(" AND ", keys.Select(item => QuoteName(item.ColumnName) + " = " + item.ParameterName)) + ";\r\n";

            if (Type != CRUDType.Create && keys.Count == 0)
            {
                throw new Exception(String.Format("The table {0} has no primary key, which {1} needs.", table, Type));
            }
            if (Type == CRUDType.Update)
            {
                values = values.FindAll(item => !item.IsKey);
            }
            if ((Type == CRUDType.Create || Type == CRUDType.Update) && values.Count == 0)
            {
                throw new Exception(String.Format("The table {0} has no column to {1}.", table, Type));
            }

            switch (Type)
            {
                case CRUDType.Create:
                    parameters = values;
                    break;
                case CRUDType.Update:
                    parameters = keys.Union(values).OrderBy(item => item.OrdinalPosition).ToList();
                    break;
                default:
                    parameters = keys;
                    break;
            }

            script.AppendFormat("CREATE PROCEDURE {0}.{1}\r\n", QuoteName(_schemaName), QuoteName(GetProcedureName(Type)));
            script.Append(String.Join(",\r\n", parameters.Select(item => "    " + item.ParameterName + " " + GetDataType(item) + (Type == CRUDType.Create && item.IsNullable ? " = NULL" : ""))));
            script.Append("\r\nAS\r\nBEGIN\r\n    SET NOCOUNT ON;\r\n\r\n");

            switch (Type)
            {
                case CRUDType.Create:
                    script.AppendFormat("    INSERT INTO {0} ({1})\r\n    VALUES ({2});\r\n", table, String.Join(", ", values.Select(item => QuoteName(item.ColumnName))), String.Join(", ", values.Select(item => item.ParameterName)));
                    break;
                case CRUDType.Read:
                    script.AppendFormat("    SELECT {0}\r\n    FROM {1}{2}", String.Join(", ", _columnsList.Select(item => QuoteName(item.ColumnName))), table, where);
                    break;
                case CRUDType.Update:
                    script.AppendFormat("    UPDATE {0}\r\n    SET {1}{2}", table, String.Join(", ", values.Select(item => QuoteName(item.ColumnName) + " = " + item.ParameterName)), where);
                    break;
                default:
                    script.AppendFormat("    DELETE FROM {0}{1}", table, where);
                    break;
            }

            script.Append("END\r\n");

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
