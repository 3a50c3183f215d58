/*
 * Keeps an indexed pool of byte arrays that is saved to and loaded from CopyBinaryValues.json in a
 * folder. Add returns the position of a value, appending it only when that same array is not
 * already present. Get reads a value back by that position, so callers can hold small integer
 * positions in place of the arrays. Save and Load share the fixed file name and fall back to
 * Constants.TemporaryPath for a null or empty path.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace MireRex.SSMSTools2016.SaveFiles.Data
{

    [JsonObject("CopyBinaryValues")]
    public class CopyBinaryValues : IDisposable
    {

        #region Class definition           

        private bool _isDisposed = false;
        private List<byte[]> _values = null;
        /// <summary>
        /// Visible across the assembly; the fixed name means one pool file per folder.
        /// </summary>
        internal static readonly string _defaultFileName = "CopyBinaryValues.json";

        /// <summary>
        /// Starts with an empty list, so Add and Get work without a prior Load.
        /// </summary>
        public CopyBinaryValues() { this.Values = new List<byte[]>(); }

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
        /// Serialized under the key v; Json.NET writes each array as a base64 string.
        /// </summary>
        [JsonProperty("v")]
        public List<byte[]> Values
        {

            get
            {
                return this._values;
            }

            set
            {
                this._values = value;
            }

        }

        #endregion

        #region Functionality

        /// <summary>
        /// byte[] uses reference equality, so only the same array instance is found. Example:
        /// Add(a) gives 0, Add(b) gives 1 and Add(a) again gives 0, but a new array holding the
        /// same bytes as a is appended and gives 2.
        /// </summary>
        public int Add(byte[] Value)
        {

            int _result = -1;

            try
            {

                _result = this._values.FindIndex(item => item.Equals(Value));

                if (_result == -1)
                {
                    this._values.Add(Value);
                    _result = this._values.Count - 1;
                }

            }
            catch (Exception _exception)
            {
                throw _exception;
            }

            return _result;

        }

        #endregion

        #region Helper methods
        /// <summary>
        /// Position is an index returned by Add. An index outside the list makes the List indexer
        /// throw ArgumentOutOfRangeException, which is rethrown.
        /// </summary>
        public byte[] Get(int Position)
        {

            byte[] _result = null;

            try
            {

                _result = this._values[Position];

            }
            catch (Exception _exception)
            {
                throw _exception;
            }

            return _result;

        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            if (!this.IsDisposed)
            {
                if (this._values != null) { GC.ReRegisterForFinalize(this._values); }
                GC.ReRegisterForFinalize(this);
                this.IsDisposed = true;
            }
        }

        #endregion

        #region Save, Load and ToJson

        /// <summary>
        /// Returns null if the folder does not exist and a new empty pool if the file is missing;
        /// otherwise it returns the parsed file.
        /// </summary>
        public static CopyBinaryValues Load(string DestinationPath)
        {

            CopyBinaryValues _result = null;
            string _tmpDestinationFilePath = null;

            try
            {

                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (Directory.Exists(DestinationPath) == true)
                {

                    _tmpDestinationFilePath = Path.Combine(DestinationPath, _defaultFileName);


                    if (File.Exists(_tmpDestinationFilePath) == true)
                    {
                        _result = Newtonsoft.Json.JsonConvert.DeserializeObject<CopyBinaryValues>(File.ReadAllText(_tmpDestinationFilePath));
                    }
                    else
                    {
                        _result = new CopyBinaryValues();
                    }


                }
            }
            catch (Exception _exception)
            {
                throw _exception;
            }
            finally
            {
                if (!String.IsNullOrEmpty(_tmpDestinationFilePath)) { GC.ReRegisterForFinalize(_tmpDestinationFilePath); }
            }

            return _result;

        }

        /// <summary>
        /// Creates the folder when missing and overwrites any earlier pool file with the whole
        /// current list.
        /// </summary>
        public void Save(string DestinationPath)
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

                File.WriteAllText(_tmpDestinationFilePath, this.ToJson());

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

        private string ToJson()
        {

            string _result = null;

            try
            {

                _result = JsonConvert.SerializeObject(this);

            }
            catch (Exception _exception)
            {
                throw _exception;
            }

            return _result;

        }

        #endregion

    }
}
