/*
 * Keeps an indexed pool of boolean values that is saved to and loaded from CopyBooleanValues.json
 * in a folder. Add returns the position of a value, appending it only when no equal value is
 * present. Get returns the value at a position, so callers can record a position rather than the
 * value. Save and Load use the same fixed file name and fall back to Constants.TemporaryPath when
 * the path is null or empty.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace MireRex.SSMSTools2016.SaveFiles.Data
{

    [JsonObject("CopyBooleanValues")]
    public class CopyBooleanValues : IDisposable
    {

        #region Class definition           

        private bool _isDisposed = false;
        private List<bool> _values = null;
        /// <summary>
        /// Fixed name, shared within the assembly; one pool file per folder.
        /// </summary>
        internal static readonly string _defaultFileName = "CopyBooleanValues.json";

        /// <summary>
        /// Starts empty, so Add and Get work before any Load.
        /// </summary>
        public CopyBooleanValues() { this.Values = new List<bool>(); }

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
        /// Serialized under the key v as a JSON array of true and false values.
        /// </summary>
        [JsonProperty("v")]
        public List<bool> Values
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
        /// bool compares by value, so through Add alone the list holds at most two entries, in
        /// first-seen order. Example: Add(false) gives 0, Add(true) gives 1, and any later
        /// Add(false) gives 0 again.
        /// </summary>
        public int Add(bool Value)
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
        /// Reads by index. A position Add never returned, such as 2 when only two entries exist,
        /// makes the indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public bool Get(int Position)
        {

            bool _result = false;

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
        /// A missing folder gives null and a missing file gives a new empty pool; otherwise the
        /// parsed file is returned.
        /// </summary>
        public static CopyBooleanValues Load(string DestinationPath)
        {

            CopyBooleanValues _result = null;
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
                        _result = Newtonsoft.Json.JsonConvert.DeserializeObject<CopyBooleanValues>(File.ReadAllText(_tmpDestinationFilePath));
                    }
                    else
                    {
                        _result = new CopyBooleanValues();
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
        /// Creates the folder if needed and overwrites the existing file with the current list.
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
