/*
 * Keeps a list of distinct strings in which each string's position serves as its key, and stores
 * the list as CopyStringValues.json. Add returns the position of a string and appends the string
 * only when it is not already present. Get reads a string back by that position, so positions stay
 * stable while the list only grows through Add. Load and Save use the same file name in one
 * folder, and a null or empty folder means Constants.TemporaryPath.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace MireRex.SSMSTools2012.SaveFiles.Data
{
    [JsonObject("CopyStringValues")]
    public class CopyStringValues : IDisposable
    {
        #region Constructors
        internal static readonly string _defaultFileName = "CopyStringValues.json";
        /// <summary>
        /// The list is created here, so Add and Get work on a new instance that was never loaded.
        /// </summary>
        public CopyStringValues()
        {
            this.Values = new List<string>();
        }
        #endregion
        #region Members
        private bool _isDisposed = false;
        private List<string> _values = null;
        #endregion
        #region Properties
        [JsonIgnore]
        public bool IsDisposed
        {
            get { return this._isDisposed; }
            private set { this._isDisposed = value; }
        }
        [JsonProperty("v")]
        public List<string> Values
        {
            get { return this._values; }
            set { this._values = value; }
        }
        #endregion
        #region Methods
        /// <summary>
        /// The search is linear and uses string equality, which is ordinal and case-sensitive, so
        /// "abc" and "ABC" get separate positions. With ["a", "b"], Add("b") returns 1 and leaves
        /// the list as it is, while Add("c") appends "c" and returns 2.
        /// </summary>
        public int Add(string Value)
        {
            int _result = -1;

            try
            {
                _result = this._values.FindIndex(item => item.Equals(Value));
                if (_result == -1)
                {
                    this._values.Add(Value);
                    _result = this._values.Count -1;
                }
            }
            catch (Exception ex)
            {
                throw;
            }

            return _result;
        }
        /// <summary>
        /// The position should be one that Add returned. A value outside 0 to Count-1 makes the
        /// list indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public string Get(int Position)
        {
            string _result = null;

            try
            {
                _result = this._values[Position];
            }
            catch (Exception Ex)
            {
                throw;
            }

            return _result;
        }
        public void Dispose()
        {
            // The flag makes every call after the first do nothing.
            if (!(this.IsDisposed))
            {
                if (this._values != null) { GC.ReRegisterForFinalize(this._values); }
                GC.ReRegisterForFinalize(this);
                this.IsDisposed = true;
            }
        }

        /// <summary>
        /// Returns null when the folder is missing, and a new empty instance when only the file is
        /// missing.
        /// </summary>
        public static CopyStringValues Load(String DestinationPath)
        {
            String _fileName = null;
            CopyStringValues _result = null;

            try
            {
                if (String.IsNullOrEmpty(DestinationPath)) { DestinationPath = Constants.TemporaryPath; }
                if (Directory.Exists(DestinationPath))
                {
                    _fileName = Path.Combine(DestinationPath, CopyStringValues._defaultFileName);
                    if (File.Exists(_fileName))
                    {
                        _result = JsonConvert.DeserializeObject<CopyStringValues>(File.ReadAllText(_fileName));
                    }
                    else
                    {
                        _result = new CopyStringValues();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ;
            }
            finally { if (!(String.IsNullOrEmpty(_fileName))) { GC.ReRegisterForFinalize(_fileName); } }

            return _result;
        }

        /// <summary>
        /// Creates the folder when it is missing and overwrites the file. The JSON holds the single
        /// key "v" with the array, because IsDisposed is ignored.
        /// </summary>
        public void Save(String DestinationPath)
        {
            String _fileName = null;

            try
            {
                if (String.IsNullOrEmpty(DestinationPath)) { DestinationPath = Constants.TemporaryPath; }
                if (!(Directory.Exists(DestinationPath)))
                {
                    Directory.CreateDirectory(DestinationPath);
                }

                _fileName = Path.Combine(DestinationPath, CopyStringValues._defaultFileName);
                File.WriteAllText(_fileName, this.ToJson());
            }
            catch (Exception ex)
            {
                throw ;
            }
            finally { if (!(String.IsNullOrEmpty(_fileName))) { GC.ReRegisterForFinalize(_fileName); } }
        }

        private String ToJson()
        {
            String _result = null;

            try
            {
                _result = JsonConvert.SerializeObject(this);
            }
            catch (Exception Ex)
            {
                throw;
            }

            return _result;
        }
        #endregion
    }
}
