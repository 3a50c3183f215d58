/*
 * Keeps a de-duplicated list of DateTime values and saves it as one JSON object in
 * CopyDateTimeValues.json. Add returns the position of a value, appending the value only if it is
 * absent, and Get reads a value back by that position, so callers can store small integer indexes
 * instead of dates. Load and Save follow the same folder rules as the other copy classes. An empty
 * path falls back to Constants.TemporaryPath and Save creates the folder. Load returns null if the
 * folder is missing and a new empty instance if the file is.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace MireRex.SSMSTools2012.SaveFiles.Data
{
    [JsonObject("CopyDateTimeValues")]
    public class CopyDateTimeValues : IDisposable
    {
        /// <summary>
        /// Internal, so other classes in the assembly can build the same path.
        /// </summary>
        internal static readonly string _defaultFileName = "CopyDateTimeValues.json";

        #region Variables

        private bool _isDisposed = false;
        private List<DateTime> _values = null;

        #endregion

        public CopyDateTimeValues()
        {
            // Starting with an empty list lets Add work on a fresh instance without any setup.
            Values = new List<DateTime>();
        }

        #region Properties

        [JsonIgnore]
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

        /// <summary>
        /// Written to JSON under the short name "v". The setter replaces the very list that Add and
        /// Get index into, so positions handed out earlier refer to the new list.
        /// </summary>
        [JsonProperty("v")]
        public List<DateTime> Values
        {
            get
            {
                return _values;
            }
            set
            {
                _values = value;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Example: with Values [d1], Add(d2) appends and returns 1, and Add(d1) returns 0 without
        /// adding. DateTime.Equals compares ticks only, so two values that differ only in Kind
        /// count as the same.
        /// </summary>
        public int Add(DateTime Value)
        {
            int vResult = -1;
            try
            {
                vResult = _values.FindIndex(item => item.Equals(Value));
                if (vResult == -1)
                {
                    _values.Add(Value);
                    vResult = _values.Count - 1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return vResult;
        }

        public DateTime Get(int Position)
        {
            DateTime vResult = Convert.ToDateTime("1900-01-01 00:00:00");
            try
            {
                // An index below zero or past the end makes the List indexer throw
                // ArgumentOutOfRangeException, which is rethrown to the caller.
                vResult = _values[Position];
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return vResult;
        }

        public void Dispose()
        {
            if (IsDisposed == false)
            {
                if (_values != null)
                {
                    GC.ReRegisterForFinalize(_values);
                }

                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }

        public static CopyDateTimeValues Load(string DestinationPath)
        {
            string vDummy = null;
            CopyDateTimeValues vResult = null;
            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (Directory.Exists(DestinationPath))
                {
                    vDummy = Path.Combine(DestinationPath, _defaultFileName);
                    if (File.Exists(vDummy))
                    {

                        // The whole object is read back, and its "v" array fills Values.
                        vResult = JsonConvert.DeserializeObject<CopyDateTimeValues>(File.ReadAllText(vDummy));
                    }
                    else
                    {
                        vResult = new CopyDateTimeValues();
                    }
                }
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

            return vResult;
        }

        public void Save(string DestinationPath)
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

                File.WriteAllText(vDummy, ToJson());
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

        private string ToJson()
        {
            string vResult = null;
            try
            {
                // Serializes this instance to an object such as {"v":[...]}. IsDisposed is left
                // out because of its JsonIgnore.
                vResult = JsonConvert.SerializeObject(this);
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
