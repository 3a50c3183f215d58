/*
 * Holds one row that describes a data type, its schema and the assembly class behind it. The row
 * is read from a database and kept on disk as part of a JSON list. A static constructor scans the
 * public properties once and records every DbFieldAttribute in the shared SELECT_FIELDS list, each
 * stamped with the name of the property it decorates; the same list is handed out through
 * IDbDefault.SelectFields. ToList runs the stored select script through DbController, using the
 * connection string given to the two-argument constructor. Load and Save move a whole list to and
 * from CopyDataTypeAssembly.json in a folder, falling back to Constants.TemporaryPath when no
 * folder is given.
 */
using MireRex.SSMSTools2012.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace MireRex.SSMSTools2012.SaveFiles.Data
{
    /// <summary>
    /// CopyDataTypeAssembly : Configuration to deploy the assemblies available in database.
    /// </summary>
    [JsonObject("CopyDataTypeAssembly")]
    public class CopyDataTypeAssembly : IDisposable, IDbDefault
    {
        /// <summary>
        /// Runs once per type before first use. Only attributes whose runtime type is exactly
        /// DbFieldAttribute are kept, so IgnoreDbField markers and any subclass of DbFieldAttribute
        /// are left out. Here that yields four entries, for DataTypeName, DataTypeSchemaName,
        /// AssemblyName and AssemblyClass, in whatever order reflection returns the properties.
        /// </summary>
        static CopyDataTypeAssembly()
        {
            SELECT_FIELDS = null;
            List<PropertyInfo> vProperties = null;
            try
            {
                if (SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                vProperties = new List<PropertyInfo>();
                vProperties.AddRange(typeof(CopyDataTypeAssembly).GetProperties());
                if (vProperties.Count > 0)
                {
                    foreach (PropertyInfo vPropertyInfo in vProperties)
                    {
                        var vCustomAttributes = vPropertyInfo.GetCustomAttributes(true);
                        if (vCustomAttributes != null)
                        {
                            foreach (object oCustomAttribute in vCustomAttributes)
                            {
                                if (oCustomAttribute.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)oCustomAttribute);

                                    // The attribute carries only the column name, so the property
                                    // name is written onto the entry just appended to tie the
                                    // column back to the property it came from.
                                    SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = vPropertyInfo.Name;

                                }
                            }
                        }
                        GC.ReRegisterForFinalize(vProperties);
                    }
                }
                GC.ReRegisterForFinalize(vProperties);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Shared by every instance of the class; assigning it through IDbDefault.SelectFields
        /// replaces it for the whole class, not for one object.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS;

        #region Variables

        private bool _isDisposed = false;

        private string _selectScript = null;
        private string _connectionString = null;

        private const string _defaultFileName = "CopyDataTypeAssembly.json";

        /// <summary>
        /// The three ID fields start at -1 until they are set, and they travel through the JSON
        /// file. The matching name fields are marked JsonIgnore, so after Load they come back null.
        /// </summary>
        private long _dataTypeID = -1;
        private string _dataTypeName = null;

        private long _dataTypeSchemaID = -1;
        private string _dataTypeSchemaName = null;

        private long _assemblyID = -1;
        private string _assemblyName = null;
        private string _assemblyClass = null;

        #endregion

        public CopyDataTypeAssembly()
        {

        }

        /// <summary>
        /// Only instances built here can use ToList. The parameterless constructor, which Json.NET
        /// uses during Load, leaves the connection string and the script null.
        /// </summary>
        public CopyDataTypeAssembly(string ConnectionString, string SelectScript)
        {
            _connectionString = ConnectionString;
            _selectScript = SelectScript;
        }

        #region Declarations

        /// <summary>
        /// This JsonIgnore applies across the region directive to IsDisposed, so the flag is not
        /// written to the file.
        /// </summary>
        [JsonIgnore]
        #region Properties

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

        #endregion

        #endregion

        #region IDbDefault

        /// <summary>
        /// Implemented explicitly, so the member is not public on the class and Json.NET does not
        /// write it. Both get and set go straight to the static SELECT_FIELDS.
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


        #endregion


        #region Properties

        [JsonProperty("dtid")]
        [IgnoreDbField]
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
        [JsonIgnore]
        [DbField("DATA_TYPE_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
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

        [JsonProperty("dtsid")]
        [IgnoreDbField]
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

        [JsonProperty("aid")]
        [IgnoreDbField]
        public long AssemblyID
        {
            get
            {
                return _assemblyID;
            }
            set
            {
                _assemblyID = value;
            }
        }
        [JsonIgnore]
        [DbField("ASSEMBLY_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
        public string AssemblyName
        {
            get
            {
                return _assemblyName;
            }
            set
            {
                _assemblyName = value;
            }
        }

        /// <summary>
        /// The only member that is both kept in the JSON file (as "ac") and mapped to a database
        /// column.
        /// </summary>
        [JsonProperty("ac")]
        [DbField("ASSEMBLY_CLASS", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
        public string AssemblyClass
        {
            get
            {
                return _assemblyClass;
            }
            set
            {
                _assemblyClass = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Release the objects and free memory.
        /// </summary>
        public void Dispose()
        {
            // The body runs only once: IsDisposed is set to true at the end, so later calls return
            // at once.
            if (IsDisposed == false)
            {
                GC.ReRegisterForFinalize(_dataTypeID);

                if (_dataTypeName != null)
                {
                    GC.ReRegisterForFinalize(_dataTypeName);
                }

                GC.ReRegisterForFinalize(_assemblyID);
                if (_assemblyName != null)
                {
                    GC.ReRegisterForFinalize(_assemblyName);
                }

                if (_assemblyClass != null)
                {
                    GC.ReRegisterForFinalize(_assemblyClass);
                }

                GC.ReRegisterForFinalize(_dataTypeSchemaID);
                if (_dataTypeSchemaName != null)
                {
                    GC.ReRegisterForFinalize(_dataTypeSchemaName);
                }

                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Returns null when the folder does not exist, an empty list when the folder exists but
        /// holds no CopyDataTypeAssembly.json, and the deserialized list otherwise. Example:
        /// Load(null) reads Path.Combine(Constants.TemporaryPath, "CopyDataTypeAssembly.json").
        /// </summary>
        public static List<CopyDataTypeAssembly> Load(string DestinationPath)
        {
            List<CopyDataTypeAssembly> vResult = null;
            string vFileName = null;
            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (Directory.Exists(DestinationPath))
                {
                    vFileName = Path.Combine(DestinationPath, _defaultFileName);
                    if (File.Exists(vFileName))
                    {
                        // From here on, vFileName holds the file's text rather than its path.
                        vFileName = File.ReadAllText(vFileName);
                        vResult = JsonConvert.DeserializeObject<List<CopyDataTypeAssembly>>(vFileName);
                    }
                    else
                    {
                        vResult = new List<CopyDataTypeAssembly>();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(vFileName))
                {
                    GC.ReRegisterForFinalize(vFileName);
                }
            }

            return vResult;
        }

        /// <summary>
        /// Creates the folder when it is missing, then overwrites any existing file with the whole
        /// list as one JSON array.
        /// </summary>
        public static void Save(List<CopyDataTypeAssembly> List, string DestinationPath)
        {
            string vDummy = null;
            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }
                if (!Directory.Exists(DestinationPath))
                {
                    Directory.CreateDirectory(DestinationPath);
                }

                vDummy = Path.Combine(DestinationPath, _defaultFileName);

                // A null list fails inside ToJson at List.ToArray, and that exception reaches the
                // caller.
                File.WriteAllText(vDummy, ToJson(List));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(vDummy))
                {
                    GC.ReRegisterForFinalize(vDummy);
                }
            }
        }

        /// <summary>
        /// Method to load object list from database.
        /// </summary>
        /// <returns>List<CopyDataTypeAssembly></returns>
        public List<CopyDataTypeAssembly> ToList()
        {
            List<CopyDataTypeAssembly> vResult = null;
            DbController vConn = null;
            try
            {
                // A fresh DbController is made for each call and disposed in finally, even when
                // the query throws. The rows come back typed as CopyDataTypeAssembly.
                vConn = new DbController(_connectionString);
                vResult = vConn.ToList<CopyDataTypeAssembly>(_selectScript);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (vConn != null)
                {
                    vConn.Dispose();
                }
            }
            return vResult;
        }

        /// <summary>
        /// Parse List of CopyDataTypeAssembly
        /// </summary>
        /// <param name="List">List of CopyDataTypeAssembly.</param>
        /// <returns>Object in JSON format : string</returns>
        private static string ToJson(List<CopyDataTypeAssembly> List)
        {
            string vResult = null;
            try
            {
                // Goes through the array overload, so the output is a JSON array of objects that
                // use the short JsonProperty names.
                vResult = ToJson(List.ToArray());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return vResult;
        }

        /// <summary>
        ///  Parse Array of CopyDataTypeAssembly
        /// </summary>
        /// <param name="List">Array of CopyDataTypeAssembly.</param>
        /// <returns>Object in JSON format : string</returns>
        private static string ToJson(CopyDataTypeAssembly[] List)
        {
            string vResult = null;
            try
            {
                vResult = JsonConvert.SerializeObject(List);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return vResult;
        }
        #endregion
    }
}
