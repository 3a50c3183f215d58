/*
 * Keeps a list of records that pair a data type name and schema with an assembly name and class,
 * read from a database query and persisted to one JSON file. The static constructor scans the
 * class's own public properties once and collects their DbFieldAttribute markers into
 * SELECT_FIELDS, which IDbDefault.SelectFields exposes to the data layer. ToList needs the
 * constructor that takes a connection string and a select script. Load and Save are static and
 * work on whole lists: Save writes a list to the directory and Load reads it back. Only the
 * properties marked JsonProperty travel through that file.
 */
using MireRex.SSMSTools2016.Components;
using MireRex.SSMSTools2016.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;

namespace MireRex.SSMSTools2016.SaveFiles.Data
{
    /// <summary>
    /// One record per data type and assembly pairing; a property can be filled by the query, saved
    /// to JSON, or both, depending on its attributes.
    /// </summary>
    [JsonObject("CopyDataTypeAssembly")]
    public class CopyDataTypeAssembly : IDisposable, IDbDefault
    {
        #region " Constants "

        /// <summary>
        /// The name is fixed, so every Save to a given directory overwrites the same file and Load
        /// reads only that file.
        /// </summary>
        private const string _defaultFileName = @"CopyDataTypeAssembly.json";

        #endregion

        #region " Fields "

        private bool _isDisposed = false;
        private string _selectScript = null;
        private string _connectionString = null;

        /// <summary>
        /// The three IDs start at -1 and are marked IgnoreDbField, so a query result leaves them at
        /// -1 unless a caller assigns them; they are still written to JSON.
        /// </summary>
        private long _dataTypeID = -1;
        private string _dataTypeName = null;

        private long _dataTypeSchemaID = -1;
        private string _dataTypeSchemaName = null;

        private long _assemblyID = -1;
        private string _assemblyName = null;
        private string _assemblyClass = null;

        #endregion

        #region " Static "

        /// <summary>
        /// This is one list shared by every instance, and it is public and reassignable; setting
        /// IDbDefault.SelectFields on any instance replaces it for all of them.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;

        /// <summary>
        /// Runs once, before the type is first used. For each public property, every
        /// DbFieldAttribute found is added to SELECT_FIELDS and tagged with that property's name;
        /// with the attributes below that gives four entries: DataTypeName, DataTypeSchemaName,
        /// AssemblyName and AssemblyClass, in the order reflection returns them.
        /// </summary>
        static CopyDataTypeAssembly()
        {
            List<PropertyInfo> tmpProperties = null;

            try
            {
                if (SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                tmpProperties = new List<PropertyInfo>();
                tmpProperties.AddRange(typeof(CopyDataTypeAssembly).GetProperties());

                if (tmpProperties.Count > 0)
                {
                    foreach (PropertyInfo pi in tmpProperties)
                    {
                        Object[] attributes = pi.GetCustomAttributes(true);
                        if (attributes != null)
                        {
                            foreach (Object pa in attributes)
                            {
                                // The exact type comparison means an attribute derived from
                                // DbFieldAttribute would not be collected.
                                if (pa.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)pa);
                                    SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = pi.Name;
                                }
                            }
                        }

                        GC.ReRegisterForFinalize(tmpProperties);
                    }
                }

                GC.ReRegisterForFinalize(tmpProperties);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// A null or empty path falls back to Constants.TemporaryPath. The result depends on what
        /// exists: if the directory is missing the method returns null, if the file is missing it
        /// returns an empty list, and otherwise it returns the deserialized list.
        /// </summary>
        public static List<CopyDataTypeAssembly> Load(string DestinationPath)
        {
            List<CopyDataTypeAssembly> lRet = null;
            string jsonString = null;
            try
            {
                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (Directory.Exists(DestinationPath))
                {
                    // jsonString first holds the file path and is then overwritten with the file's
                    // contents.
                    jsonString = Path.Combine(DestinationPath, _defaultFileName);
                    if (File.Exists(jsonString))
                    {
                        jsonString = File.ReadAllText(jsonString);

                        // The file carries only dtid, dtsid, aid and ac, so DataTypeName,
                        // DataTypeSchemaName and AssemblyName come back null after a load.
                        lRet = JsonConvert.DeserializeObject<List<CopyDataTypeAssembly>>(jsonString);
                    }
                    else
                    {
                        lRet = new List<CopyDataTypeAssembly>();
                    }
                }
            }
            catch (Exception E)
            {
                throw E;
            }
            finally
            {
                if (!String.IsNullOrEmpty(jsonString))
                    GC.ReRegisterForFinalize(jsonString);
            }

            return lRet;
        }

        /// <summary>
        /// Creates the directory when it is missing and overwrites any existing file. A null list
        /// throws inside ToJson.
        /// </summary>
        public static void Save(List<CopyDataTypeAssembly> List, string DestinationPath)
        {
            string filePath = null;
            try
            {
                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (!Directory.Exists(DestinationPath))
                {
                    Directory.CreateDirectory(DestinationPath);
                }

                filePath = Path.Combine(DestinationPath, _defaultFileName);

                File.WriteAllText(filePath, ToJson(List));
            }
            catch (Exception E)
            {
                throw E;
            }
            finally
            {
                if (!String.IsNullOrEmpty(filePath))
                    GC.ReRegisterForFinalize(filePath);
            }
        }

        #endregion

        #region " .Ctor "

        public CopyDataTypeAssembly()
        {
        }

        /// <summary>
        /// The two values are only stored here and are first used by ToList; an instance built with
        /// the parameterless constructor passes null for both.
        /// </summary>
        public CopyDataTypeAssembly(string ConnectionString, string SelectScript)
        {
            _connectionString = ConnectionString;
            _selectScript = SelectScript;
        }

        #endregion

        #region " Methods "

        /// <summary>
        /// Runs the stored script unchanged through a new DbController and returns the mapped list.
        /// The controller is disposed in finally, so the connection is released even when the query
        /// throws.
        /// </summary>
        public List<CopyDataTypeAssembly> ToList()
        {
            List<CopyDataTypeAssembly> lRet = null;
            DbController ctrlDB = null;

            try
            {
                ctrlDB = new DbController(_connectionString);

                lRet = ctrlDB.ToList<CopyDataTypeAssembly>(_selectScript);
            }
            catch (Exception E)
            {
                throw E;
            }
            finally
            {
                if (ctrlDB != null)
                {
                    ctrlDB.Dispose();
                }
            }

            return lRet;
        }

        /// <summary>
        /// Converts the list to an array first; Json.NET writes both as the same JSON array.
        /// </summary>
        private static string ToJson(List<CopyDataTypeAssembly> List)
        {
            string sRet = null;
            try
            {
                sRet = ToJson(List.ToArray());
            }
            catch (Exception E)
            {
                throw E;
            }

            return sRet;
        }

        private static string ToJson(CopyDataTypeAssembly[] List)
        {
            string sRet = null;
            try
            {
                sRet = JsonConvert.SerializeObject(List);
            }
            catch (Exception E)
            {
                throw E;
            }

            return sRet;
        }

        #endregion

        #region " Properties "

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

        /// <summary>
        /// This property and the other two name properties are filled from the query but are never
        /// saved (JsonIgnore), so they exist only on objects returned by ToList.
        /// </summary>
        [JsonIgnore]
        [DbField("DATA_TYPE_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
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
        [DbField("DATA_TYPE_SCHEMA", DataType = SqlDbType.VarChar, IsNullable = false)]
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
        [DbField("ASSEMBLY_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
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
        /// This is the only property that is both read from the query and written to the file,
        /// under the key "ac".
        /// </summary>
        [JsonProperty("ac")]
        [DbField("ASSEMBLY_CLASS", DataType = SqlDbType.VarChar, IsNullable = false)]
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

        #region " IDisposable Support "

        /// <summary>
        /// Runs its body once; after IsDisposed is set, further calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                GC.ReRegisterForFinalize(_dataTypeID);
                if (_dataTypeName != null)
                    GC.ReRegisterForFinalize(_dataTypeName);

                GC.ReRegisterForFinalize(_assemblyID);
                if (_assemblyName != null)
                    GC.ReRegisterForFinalize(_assemblyName);
                if (_assemblyClass != null)
                    GC.ReRegisterForFinalize(_assemblyClass);

                GC.ReRegisterForFinalize(_dataTypeSchemaID);
                if (_dataTypeSchemaName != null)
                    GC.ReRegisterForFinalize(_dataTypeSchemaName);

                GC.ReRegisterForFinalize(this);

                IsDisposed = true;
            }
        }
        #endregion
    }
}
