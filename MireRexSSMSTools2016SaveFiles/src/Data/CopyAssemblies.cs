/*
 * Holds one assembly row (id, name, binary content) and moves lists of such rows between a SQL
 * query and a JSON file. The static constructor builds SELECT_FIELDS once from the
 * DbFieldAttribute marks on the properties, and every instance exposes that same list through
 * IDbDefault. ToList runs the select script on the connection given to the two-argument
 * constructor and maps rows to new instances. Save writes a list as a JSON array to
 * CopyAssemblies.json and Load reads it back, so both must be given the same folder or both left
 * empty.
 */
using MireRex.SSMSTools2016.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace MireRex.SSMSTools2016.SaveFiles.Data
{

    [JsonObject("CopyAssemblies")]
    public class CopyAssemblies : IDisposable, IDbDefault
    {

        #region Class definition 

        /// <summary>
        /// Shared by all instances; filled once by the static constructor and replaceable through
        /// IDbDefault.SelectFields.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;

        /// <summary>
        /// Walks every public property and, for each attribute whose runtime type is exactly
        /// DbFieldAttribute, adds it and records the owning property's name. A subclass of
        /// DbFieldAttribute would fail the type check and be skipped. Properties without the mark,
        /// such as IsDisposed, add nothing, so the list ends with three entries: ASSEMBLY_ID,
        /// ASSEMBLY_NAME and BINARY_CONTENT.
        /// </summary>
        static CopyAssemblies()
        {

            try
            {


                if (SELECT_FIELDS == null)
                {

                    SELECT_FIELDS = new List<DbFieldAttribute>();

                }

                List<System.Reflection.PropertyInfo> _propertyInfos = null;

                try
                {

                    _propertyInfos = new List<System.Reflection.PropertyInfo>();
                    _propertyInfos.AddRange(typeof(CopyAssemblies).GetProperties());


                    if (_propertyInfos.Count > 0)
                    {

                        foreach (System.Reflection.PropertyInfo _propertyInfo in _propertyInfos)
                        {
                            object[] _attributes = _propertyInfo.GetCustomAttributes(true);

                            if (_attributes != null)
                            {

                                foreach (object _attribute in _attributes)
                                {

                                    if (_attribute.GetType() == typeof(DbFieldAttribute))
                                    {

                                        SELECT_FIELDS.Add((DbFieldAttribute)_attribute);
                                        // PropertyName is not given where the attribute is
                                        // applied, so it is filled here from the reflected
                                        // property; the ASSEMBLY_ID mark gets AssemblyID.
                                        SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = _propertyInfo.Name;

                                    }

                                }

                            }

                            GC.ReRegisterForFinalize(_propertyInfos);

                        }

                    }

                    GC.ReRegisterForFinalize(_propertyInfos);

                }
                catch (Exception _exception)
                {
                    throw _exception;
                }
            }
            catch (Exception _exception)
            {
                throw _exception;
            }

        }

        private bool _isDisposed = false;
        private string _selectScript = null;
        private string _connectionString = null;

        public CopyAssemblies() { }

        /// <summary>
        /// Stores the connection string and select script that ToList uses. The parameterless form
        /// leaves both null and is the one used when JSON is read back.
        /// </summary>
        public CopyAssemblies(string ConnectionString, string SelectScript)
        {

            this._connectionString = ConnectionString;
            this._selectScript = SelectScript;

        }


        [IgnoreDbField]
        [JsonIgnore]
        public bool IsDisposed
        {
            get
            {
                return this._isDisposed;
            }

            private set
            {
                this._isDisposed = value;
            }

        }

        /// <summary>
        /// Explicit implementation over the static field, so setting it through any instance
        /// replaces the list for the whole class.
        /// </summary>
        [IgnoreDbField]
        [JsonIgnore]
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


        private long _assemblyID = -1;
        private string _assemblyName = null;
        private byte[] _binaryContent = null;

        /// <summary>
        /// The short JSON keys (aid, an, bc) are the on-disk names. Renaming one leaves that
        /// property unset when an existing CopyAssemblies.json is loaded.
        /// </summary>
        [JsonProperty("aid")]
        [DbFieldAttribute("ASSEMBLY_ID", IsNullable = false, DataType = SqlDbType.Int)]
        public long AssemblyID
        {

            get
            {
                return this._assemblyID;
            }

            set
            {
                this._assemblyID = value;
            }

        }

        [JsonProperty("an")]
        [DbFieldAttribute("ASSEMBLY_NAME", IsNullable = false, DataType = SqlDbType.VarChar)]
        public string AssemblyName
        {

            get
            {
                return this._assemblyName;
            }

            set
            {
                this._assemblyName = value;
            }

        }

        /// <summary>
        /// Json.NET writes byte arrays as base64 strings, so the JSON file holds the full assembly
        /// content inline.
        /// </summary>
        [JsonProperty("bc")]
        [DbFieldAttribute("BINARY_CONTENT", IsNullable = false, DataType = SqlDbType.VarBinary)]
        public byte[] BinaryContent
        {

            get
            {
                return this._binaryContent;
            }

            set
            {
                this._binaryContent = value;
            }

        }

        #endregion

        #region Dispose
        public void Dispose()
        {
            if (!this.IsDisposed)
            {
                GC.ReRegisterForFinalize(this._assemblyID);
                if (this._assemblyName != null) { GC.ReRegisterForFinalize(this._assemblyName); }
                if (this._binaryContent != null) { GC.ReRegisterForFinalize(this._binaryContent); }

                GC.ReRegisterForFinalize(this);
                this.IsDisposed = true;
            }
        }

        #endregion

        #region Save, Load and ToJson

        /// <summary>
        /// Fixed name, so a folder holds at most one saved assembly list and each Save replaces it.
        /// </summary>
        private const string _defaultFileName = "CopyAssemblies.json";

        /// <summary>
        /// A null or empty path falls back to Constants.TemporaryPath. If the folder is missing the
        /// result is null, not an empty list; if the folder exists but the file does not, an empty
        /// list is returned.
        /// </summary>
        public static List<CopyAssemblies> Load(string DestinationPath)
        {

            List<CopyAssemblies> _result = null;
            string _tmpFilePath = null;

            try
            {

                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (Directory.Exists(DestinationPath) == true)
                {

                    _tmpFilePath = Path.Combine(DestinationPath, _defaultFileName);

                    if (File.Exists(_tmpFilePath) == true)
                    {

                        // The path variable is reused to hold the file's text before it is parsed.
                        _tmpFilePath = File.ReadAllText(_tmpFilePath);
                        _result = JsonConvert.DeserializeObject<List<CopyAssemblies>>(_tmpFilePath);                       

                    }
                    else
                    {
                        _result = new List<CopyAssemblies>();
                    }


                }
            }
            catch (Exception _exception)
            {
                throw _exception;
            }
            finally
            {
                if (!String.IsNullOrEmpty(_tmpFilePath)) { GC.ReRegisterForFinalize(_tmpFilePath); }
            }

            return _result;

        }

        /// <summary>
        /// Creates the folder when missing and overwrites any earlier file in it. A null list
        /// throws at ToArray inside ToJson, and the exception reaches the caller.
        /// </summary>
        public static void Save(List<CopyAssemblies> List, string DestinationPath)
        {

            string _tmpDestinationFilePath = null;

            try
            {

                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (Directory.Exists(DestinationPath) == false)
                {
                    Directory.CreateDirectory(DestinationPath);
                }

                _tmpDestinationFilePath = Path.Combine(DestinationPath, _defaultFileName);

                
                File.WriteAllText(_tmpDestinationFilePath, CopyAssemblies.ToJson(List));

            }
            catch (Exception _exception)
            {
                throw _exception;
            }
            finally
            {

                if (!String.IsNullOrEmpty(_tmpDestinationFilePath)) { GC.ReRegisterForFinalize(_tmpDestinationFilePath); }

            }

        }

        /// <summary>
        /// Converts to an array first. Json.NET writes a list and an array alike as a JSON array,
        /// which Load parses back into a list.
        /// </summary>
        private static string ToJson(List<CopyAssemblies> List)
        {

            string _result = null;

            try
            {

                _result = ToJson(List.ToArray());

            }
            catch (Exception _exception)
            {
                throw _exception;
            }

            return _result;

        }

        private static string ToJson(CopyAssemblies[] List)
        {

            string _result = null;

            try
            {

                _result = JsonConvert.SerializeObject(List);

            }
            catch (Exception _exception)
            {
                throw _exception;
            }

            return _result;

        }

        /// <summary>
        /// Opens a DbController on the stored connection string, runs the stored script unchanged
        /// and returns the mapped rows. The controller is disposed in finally whether the query
        /// succeeds or throws.
        /// </summary>
        public List<CopyAssemblies> ToList()
        {

            List<CopyAssemblies> _result = null;
            DataAccess.DbController _dbController = null;

            try
            {

                _dbController = new DataAccess.DbController(this._connectionString);
                _result = _dbController.ToList<CopyAssemblies>(this._selectScript);                

            }
            catch (Exception _exception)
            {
                throw _exception;
            }
            finally
            {
                if (_dbController != null) { _dbController.Dispose(); }
            }

            return _result;

        }

        #endregion

    }
}
