/*
 * Keeps a list of distinct strings that callers refer to by position, and stores it as
 * CopyStringValues.json under a folder. Add gives back the position of an equal string already in
 * the list or appends the string and returns the new last position; Get turns a position back into
 * the string. Save and Load share the file name and use Constants.TemporaryPath when no folder is
 * passed. The JSON is an object with one "v" array.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.IO;

namespace MireRex.SSMSTools2016.SaveFiles.Data
{
    [JsonObject("CopyStringValues")]
    public class CopyStringValues : IDisposable
    {
        #region Variables

        internal static readonly String _defaultFileName = "CopyStringValues.json";

        private bool _isDisposed = false;
        private List<String> _values = null;

        #endregion Variables

        #region Constructor/Destructor

        public CopyStringValues()
        {
            // An empty list from the start lets Add and Get work on a new instance without setup.
            Values = new List<String>();
        }

        #endregion Constructor/Destructor

        #region Properties

        [JsonIgnore]
        public bool IsDisposed
        {
            get { return _isDisposed; }

            private set { _isDisposed = value; }
        }

        [JsonProperty("v")]
        public List<String> Values
        {
            get { return _values; }

            set { _values = value; }
        }

        #endregion Properties

        #region Functions

        /// <summary>
        /// Uses ordinal, case-sensitive equality: with values ["a", "B"], Add("B") returns 1, while
        /// Add("b") appends and returns 2.
        /// </summary>
        public Int32 Add(String Value)
        {
            Int32 _position = -1;

            try
            {
                _position = _values.FindIndex(item => item.Equals(Value));

                if (_position == -1)
                {
                    _values.Add(Value);

                    _position = _values.Count - 1;
                }
            }
            catch (Exception _ex)
            {
                throw _ex;
            }

            return _position;
        }

        /// <summary>
        /// Positions run from 0 to Count - 1; anything else raises ArgumentOutOfRangeException,
        /// which is rethrown.
        /// </summary>
        public String Get(Int32 Position)
        {
            String _value = null;

            try
            {
                _value = _values[Position];
            }
            catch (Exception _ex)
            {
                throw _ex;
            }

            return _value;
        }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                if (_values != null) { GC.ReRegisterForFinalize(_values); }

                GC.ReRegisterForFinalize(this);

                IsDisposed = true;
            }
        }

        /// <summary>
        /// Returns null when the folder does not exist, a new empty instance when the file is
        /// absent, and the deserialized instance otherwise.
        /// </summary>
        public static CopyStringValues Load(string DestinationPath)
        {
            String _fileName = null;
            CopyStringValues _instance = null;

            try
            {
                if (string.IsNullOrEmpty(DestinationPath)) { DestinationPath = Constants.TemporaryPath; }

                if (Directory.Exists(DestinationPath))
                {
                    _fileName = Path.Combine(DestinationPath, _defaultFileName);

                    if (File.Exists(_fileName))
                    {
                        _instance = JsonConvert.DeserializeObject<CopyStringValues>(File.ReadAllText(_fileName));
                    }
                    else
                    {
                        _instance = new CopyStringValues();
                    }
                }
            }
            catch (Exception _ex)
            {
                throw _ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(_fileName)) { GC.ReRegisterForFinalize(_fileName); }
            }

            return _instance;
        }

        /// <summary>
        /// Creates the folder if needed and overwrites CopyStringValues.json with the current list.
        /// </summary>
        public void Save(string DestinationPath)
        {
            String _fileName = null;

            try
            {
                if (string.IsNullOrEmpty(DestinationPath)) { DestinationPath = Constants.TemporaryPath; }

                if (!Directory.Exists(DestinationPath)) { Directory.CreateDirectory(DestinationPath); }

                _fileName = Path.Combine(DestinationPath, _defaultFileName);

                File.WriteAllText(_fileName,
                                  ToJson());
            }
            catch (Exception _ex)
            {
                throw _ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(_fileName)) { GC.ReRegisterForFinalize(_fileName); }
            }
        }

        private string ToJson()
        {
            String _json = null;

            try
            {
                _json = JsonConvert.SerializeObject(this);
            }
            catch (Exception _ex)
            {
                throw _ex;
            }

            return _json;
        }

        #endregion Functions
    }
}
