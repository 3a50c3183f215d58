/*
 * Holds a list of distinct DateTime values that callers refer to by index, and persists that list
 * to a single JSON file. Add returns a stable position for a value, Get turns that position back
 * into the value, and Save and Load write and read the whole list under the key "v".
 */
using MireRex.SSMSTools2016.Components;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace MireRex.SSMSTools2016.SaveFiles.Data
{
    [JsonObject("CopyDateTimeValues")]
    public class CopyDateTimeValues : IDisposable
    {
        #region " Constants "

        /// <summary>
        /// The file name is internal, so other classes in the assembly can build the same path.
        /// Every instance in a directory shares this one file.
        /// </summary>
        internal static readonly string _defaultFileName = @"CopyDateTimeValues.json";

        #endregion

        #region " Fields "

        private bool _isDisposed = false;

        /// <summary>
        /// The constructor always assigns an empty list, so Add and Get work on a new instance; the
        /// public setter can still replace the list wholesale.
        /// </summary>
        private List<DateTime> _values = null;

        #endregion

        #region " .Ctor "

        public CopyDateTimeValues()
        {
            Values = new List<DateTime>();
        }

        #endregion

        #region " Methods "

        /// <summary>
        /// Returns the index of an equal value if one is present, and otherwise appends the value.
        /// For example, with two values stored, adding the second one again returns 1, while adding
        /// a new value returns 2. Indexes stay valid because values are never removed here.
        /// </summary>
        public int Add(DateTime Value)
        {
            int iRet = -1;
            try
            {
                // DateTime.Equals compares ticks only, so two values that differ only in Kind
                // count as duplicates.
                iRet = _values.FindIndex(item => item.Equals(Value));
                if (iRet == -1)
                {
                    _values.Add(Value);
                    iRet = _values.Count - 1;
                }
            }
            catch (Exception E)
            {
                throw E;
            }

            return iRet;
        }

        /// <summary>
        /// An index outside 0..Count-1 throws ArgumentOutOfRangeException from the list indexer.
        /// </summary>
        public DateTime Get(int Position)
        {
            DateTime dRet = Convert.ToDateTime("1900-01-01 00:00:00");
            try
            {
                dRet = _values[Position];
            }
            catch (Exception E)
            {
                throw E;
            }

            return dRet;
        }

        /// <summary>
        /// A null or empty path falls back to Constants.TemporaryPath. If the directory is missing
        /// the method returns null, if the file is missing it returns a new empty instance, and
        /// otherwise it returns the deserialized object.
        /// </summary>
        public static CopyDateTimeValues Load(string DestinationPath)
        {
            string jsonFilePath = null;
            CopyDateTimeValues jsonString = null;
            try
            {
                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (Directory.Exists(DestinationPath))
                {
                    jsonFilePath = Path.Combine(DestinationPath, _defaultFileName);
                    if (File.Exists(jsonFilePath))
                    {
                        jsonString = JsonConvert.DeserializeObject<CopyDateTimeValues>(File.ReadAllText(jsonFilePath));
                    }
                    else
                    {
                        jsonString = new CopyDateTimeValues();
                    }
                }
            }
            catch (Exception E)
            {
                throw E;
            }
            finally
            {
                if (!String.IsNullOrEmpty(jsonFilePath))
                    GC.ReRegisterForFinalize(jsonFilePath);
            }

            return jsonString;
        }
        /// <summary>
        /// Creates the directory if needed and overwrites this type's file with the current list.
        /// </summary>
        public void Save(string DestinationPath)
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

                File.WriteAllText(filePath, ToJson());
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

        private string ToJson()
        {
            string sRet = null;
            try
            {
                // Serializes the whole object; IsDisposed is JsonIgnore, so only the "v" array of
                // dates is written.
                sRet = JsonConvert.SerializeObject(this);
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

        #region " IDisposable Support "

        public void Dispose()
        {
            if (!IsDisposed)
            {
                if (_values != null)
                    GC.ReRegisterForFinalize(_values);

                GC.ReRegisterForFinalize(this);

                IsDisposed = true;
            }
        }

        #endregion
    }
}
